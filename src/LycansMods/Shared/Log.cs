using BepInEx.Logging;

namespace LycansMods.Shared;

public static class Log
{
    private static ManualLogSource _source;

    public static void Use(ManualLogSource source) => _source = source;
    public static void Info(string message) => _source?.LogInfo(message);
    public static void Warning(string message) => _source?.LogWarning(message);
}
