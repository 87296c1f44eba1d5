/*
 * Draws a Mods button that toggles an immediate-mode panel listing each registered mod by chapter,
 * with its enable toggle, summary, fields and wiki text. Each control calls its setter only when
 * its value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LycansMods.Shared;

public sealed class ModConfigPanel : MonoBehaviour
{
    public const string OpenButton = "Mods";
    private bool _open;

    public static void EnsureInstalled()
        => HookPipeline.Once("ModConfigPanel", () => new GameObject("ModConfigPanel").AddComponent<ModConfigPanel>());

    private void OnGUI()
    {
        if (GUILayout.Button(OpenButton)) _open = !_open;
        if (!_open) return;
        string chapter = null;
        foreach (var mod in ModConfigRegistry.Mods.OrderBy(m => (string)m["chapter"]))
        {
            // Chapter starts as null, so the first mod always draws a heading, an empty one for
            // mods still in the "" chapter. OrderBy is stable, so mods that share a chapter keep
            // their registration order.
            if ((string)mod["chapter"] != chapter) GUILayout.Label(chapter = (string)mod["chapter"]);
            Field(mod);
            Label(mod, "summary");
            foreach (var field in (List<Dictionary<string, object>>)mod["fields"]) Field(field);
            Label(mod, "wiki");
        }
    }

    private static void Field(Dictionary<string, object> field)
    {
        var label = (string)field["label"];
        if ((int)field["type"] == (int)ModConfigFieldType.Bool)
        {
            var on = ((Func<bool>)field["get"])();
            if (GUILayout.Toggle(on, label) != on) ((Action<bool>)field["set"])(!on);
            return;
        }
        var value = ((Func<int>)field["get"])();
        GUILayout.Label(label);
        // The float slider value is rounded to even on ties: 3.6 gives 4 and 2.5 gives 2.
        var chosen = (int)Math.Round(GUILayout.HorizontalSlider(value, (int)field["min"], (int)field["max"]));
        if (chosen != value) ((Action<int>)field["set"])(chosen);
    }

    private static void Label(Dictionary<string, object> entry, string key)
    {
        if (entry.TryGetValue(key, out var text)) GUILayout.Label((string)text);
    }
}
