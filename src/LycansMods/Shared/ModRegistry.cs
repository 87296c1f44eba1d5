/*
 * Records each mod's feature by GUID and logs it, sends log messages to one BepInEx source, and
 * keeps non-stable mods off unless the dev variable is set.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;

namespace LycansMods.Shared;

public static class ModRegistry
{
    public static Dictionary<string, string> Mods => HookPipeline.Kept<Dictionary<string, string>>("lycans.mods.registry1");

    public static void Register(string guid, string feature)
    {
        // Registering a GUID again replaces its feature.
        Mods[guid] = feature;
        Log.Info($"[ModRegistry] {guid} : {feature}");
    }
}

public static class Log
{
    private static ManualLogSource _source;

    public static void Use(ManualLogSource source) => _source = source;
    /// <summary>
    /// Messages sent before Use is called are dropped.
    /// </summary>
    public static void Info(string message) => _source?.LogInfo(message);
    public static void Warning(string message) => _source?.LogWarning(message);
}

public static class DevMode
{
    /// <summary>
    /// A mod that is not "stable" loads only in dev mode (LYCANS_MODS_DEV=1).
    /// </summary>
    public static bool Guard(BaseUnityPlugin plugin, string name, string status)
    {
        if (status == "stable" || Environment.GetEnvironmentVariable("LYCANS_MODS_DEV") == "1") return true;
        Log.Warning($"{name} ({status}) reste désactivé hors du mode dev (LYCANS_MODS_DEV=1).");
        // Besides returning false, Guard disables the plugin component, which stops Unity from
        // calling its Update.
        plugin.enabled = false;
        return false;
    }
}
