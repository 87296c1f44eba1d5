using System;
using BepInEx;

namespace LycansMods.Shared;

public static class DevMode
{
    /// <summary>
    /// A mod that is not "stable" loads only in dev mode (LYCANS_MODS_DEV=1).
    /// </summary>
    public static bool Guard(BaseUnityPlugin plugin, string name, string status)
    {
        if (status == "stable" || Environment.GetEnvironmentVariable("LYCANS_MODS_DEV") == "1") return true;
        Log.Warning($"{name} ({status}) reste désactivé hors du mode dev (LYCANS_MODS_DEV=1).");
        plugin.enabled = false;
        return false;
    }
}
