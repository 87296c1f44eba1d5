using System.Collections.Generic;

namespace LycansMods.Shared;

public static class ModRegistry
{
    public static Dictionary<string, string> Mods => HookPipeline.Kept<Dictionary<string, string>>("lycans.mods.registry1");

    public static void Register(string guid, string feature)
    {
        Mods[guid] = feature;
        Log.Info($"[ModRegistry] {guid} : {feature}");
    }
}
