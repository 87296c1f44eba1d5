/*
 * Builds the config pages that the panel draws. RegisterMod appends a mod dictionary with its
 * enable getter and setter, an empty chapter and an empty field list, then returns a page whose
 * fluent calls write into that same dictionary.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

/// <summary>
/// Plain dictionaries in the AppDomain, so that one panel reads every mod's page; a mod's entry is its enable field.
/// </summary>
public static class ModConfigRegistry
{
    public static List<Dictionary<string, object>> Mods => HookPipeline.Kept<List<Dictionary<string, object>>>("lycans.mods.config1");

    /// <summary>
    /// Registering the same name twice adds two entries; nothing removes duplicates.
    /// </summary>
    public static ModConfigPage RegisterMod(string name, Func<bool> getEnabled, Action<bool> setEnabled)
    {
        var mod = new Dictionary<string, object>
        {
            ["type"] = (int)ModConfigFieldType.Bool, ["label"] = name, ["get"] = getEnabled, ["set"] = setEnabled, ["chapter"] = "",
            ["fields"] = new List<Dictionary<string, object>>()
        };
        Mods.Add(mod);
        return new ModConfigPage(mod);
    }
}

public sealed class ModConfigPage
{
    private readonly Dictionary<string, object> _mod;

    internal ModConfigPage(Dictionary<string, object> mod) => _mod = mod;

    /// <summary>
    /// Chapter also sets the summary that the panel shows under the mod's toggle.
    /// </summary>
    public ModConfigPage Chapter(string id, string summary) => With("chapter", id).With("summary", summary);
    public ModConfigPage ForRole(string role) => With("role", role);
    public ModConfigPage Wiki(string text) => With("wiki", text);

    public ModConfigPage AddInt(string label, Func<int> get, Action<int> set, int min, int max, string description = null)
        => Add(ModConfigFieldType.Int, label, get, set, min, max, description);

    /// <summary>
    /// AddBool stores bounds 0 and 1, which the panel never reads for a Bool field.
    /// </summary>
    public ModConfigPage AddBool(string label, Func<bool> get, Action<bool> set, string description = null)
        => Add(ModConfigFieldType.Bool, label, get, set, 0, 1, description);

    /// <summary>
    /// A repeated call overwrites the key, so the last Chapter or Wiki call wins.
    /// </summary>
    private ModConfigPage With(string key, object value)
    {
        _mod[key] = value;
        return this;
    }

    /// <summary>
    /// Each field keeps its type as an int. The panel compares that int with
    /// ModConfigFieldType.Bool to choose between a toggle and an int slider.
    /// </summary>
    private ModConfigPage Add(ModConfigFieldType type, string label, object get, object set, int min, int max, string description)
    {
        ((List<Dictionary<string, object>>)_mod["fields"]).Add(new Dictionary<string, object>
        {
            ["type"] = (int)type, ["label"] = label, ["get"] = get, ["set"] = set, ["min"] = min, ["max"] = max, ["description"] = description
        });
        return this;
    }
}
