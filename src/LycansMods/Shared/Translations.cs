/*
 * Keeps a shared table of per-key texts in six languages, picks one text per key for the active
 * language and writes the picks into the game's "UI Text" localization table. Add registers a key
 * and pushes at once. The first Add also hooks locale changes and GameManager spawning so the push
 * repeats on those events. The language choice and its save callback sit in AppDomain data, which
 * every assembly in the process can read, so separately built copies of this class share one
 * setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace LycansMods.Shared
{
    public static class Translations
    {
        private const string EntriesKey = "lycans.mods.translations.entries6";
        private const string InstalledKey = "lycans.mods.translations.installed6";
        private const string OverrideKey = "lycans.mods.translations.language";
        private const string SetterKey = "lycans.mods.translations.languagesetter";
        /// <summary>
        /// Order must match the parameter order of Add and Text, because Pick indexes texts by a
        /// language's position here.
        /// </summary>
        public static readonly string[] Languages = { "fr", "en", "de", "es", "tr", "it" };
        public static readonly string[] LanguageNames = { "Français", "English", "Deutsch", "Español", "Türkçe", "Italiano" };

        public static void Add(string key, string fr, string en,
                               string de = null, string es = null, string tr = null, string it = null)
        {
            // Re-adding a key replaces all of its texts; languages left out stay null and fall
            // back in Pick.
            Entries()[key] = new[] { fr, en, de, es, tr, it };
            EnsureInstalled();
            TryPush();
        }

        public static string Get(string key)
        {
            string[] texts;
            // An unknown key comes back unchanged as its own text.
            return Entries().TryGetValue(key, out texts) ? Pick(texts) : key;
        }

        public static string Text(string fr, string en,
                                  string de = null, string es = null, string tr = null, string it = null)
        {
            return Pick(new[] { fr, en, de, es, tr, it });
        }

        private static string Pick(string[] texts)
        {
            // Fallback order is the chosen language, then English at index 1, then French at index
            // 0; e.g. with Language "de" and no German text, the English text is returned.
            var index = Array.IndexOf(Languages, Language);
            var text = index >= 0 && index < texts.Length ? texts[index] : null;
            if (string.IsNullOrEmpty(text)) text = texts[1];
            return string.IsNullOrEmpty(text) ? texts[0] : text;
        }

        public static bool IsFrench() => Language == "fr";

        /// <summary>
        /// Returns "auto" when nothing was set; "auto" is not in Languages, so Language falls
        /// through to detection.
        /// </summary>
        public static string Choice
            => AppDomain.CurrentDomain.GetData(OverrideKey) as string ?? "auto";

        public static string Language
        {
            get
            {
                var choice = Choice;
                if (Array.IndexOf(Languages, choice) >= 0) return choice;
                // A French game locale wins over the system language; for any other locale the
                // system language decides, defaulting to English.
                if (GameLocale().StartsWith("fr", StringComparison.OrdinalIgnoreCase)) return "fr";

                switch (UnityEngine.Application.systemLanguage)
                {
                    case UnityEngine.SystemLanguage.German:  return "de";
                    case UnityEngine.SystemLanguage.Spanish: return "es";
                    case UnityEngine.SystemLanguage.Turkish: return "tr";
                    case UnityEngine.SystemLanguage.Italian: return "it";
                    default:                                 return "en";
                }
            }
        }

        public static void SetLanguage(string choice)
        {
            AppDomain.CurrentDomain.SetData(OverrideKey, string.IsNullOrEmpty(choice) ? "auto" : choice);
            (AppDomain.CurrentDomain.GetData(SetterKey) as Action<string>)?.Invoke(Choice);
            TryPush();
        }

        public static void PublishLanguageSetting(string initial, Action<string> save)
        {
            // Unlike SetLanguage, this stores the initial value without calling the saver back.
            AppDomain.CurrentDomain.SetData(SetterKey, save);
            AppDomain.CurrentDomain.SetData(OverrideKey, string.IsNullOrEmpty(initial) ? "auto" : initial);
            TryPush();
        }

        private static string GameLocale()
        {
            // Any failure while localization is unavailable yields an empty locale, which only
            // skips the French check.
            try { return LocalizationSettings.SelectedLocale?.Identifier.Code ?? ""; }
            catch { return ""; }
        }

        private static void EnsureInstalled()
        {
            // The flag is stored in AppDomain data, so the two handlers are attached once per
            // process even if several assemblies carry this class.
            if (AppDomain.CurrentDomain.GetData(InstalledKey) != null) return;
            AppDomain.CurrentDomain.SetData(InstalledKey, true);
            LocalizationSettings.SelectedLocaleChanged += _ => TryPush();
            On.GameManager.Spawned += (orig, self) => { orig(self); TryPush(); };
        }

        private static void TryPush()
        {
            try
            {
                var table = LocalizationSettings.StringDatabase.GetTable("UI Text");
                if (table == null) return;
                foreach (var kv in Entries())
                {
                    var text = Pick(kv.Value);
                    var entry = table.GetEntry(kv.Key);
                    // Existing entries are overwritten rather than duplicated. A missing table or
                    // an exception leaves this push undone until the next trigger.
                    if (entry != null) entry.Value = text;
                    else table.AddEntry(kv.Key, text);
                }
            }
            catch (Exception ex) { Log.Warning("[Translations] Table « UI Text » pas encore prête : " + ex.Message); }
        }

        private static Dictionary<string, string[]> Entries() => HookPipeline.Kept<Dictionary<string, string[]>>(EntriesKey);
    }
}
