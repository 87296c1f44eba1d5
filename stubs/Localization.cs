// Stand-in for Unity's Localization package: the selected locale and string tables.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier { public string Code; }

    public class Locale
    {
        public LocaleIdentifier Identifier;
        public Locale(string code) => Identifier.Code = code;
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry { public string Value; }

    public class StringTable : Dictionary<string, StringTableEntry>
    {
        public StringTableEntry GetEntry(string key) => ContainsKey(key) ? this[key] : null;
        public StringTableEntry AddEntry(string key, string localized) => this[key] = new StringTableEntry { Value = localized };
    }
}

namespace UnityEngine.Localization.Settings
{
    /// <summary>
    /// Here one table per name serves every locale, whereas the package's GetTable returns the
    /// table for the selected locale.
    /// </summary>
    public class LocalizedStringDatabase : Dictionary<string, StringTable> { public StringTable GetTable(string tableName) => ContainsKey(tableName) ? this[tableName] : null; }

    public static class LocalizationSettings
    {
        private static Locale _selectedLocale;
        public static event Action<Locale> SelectedLocaleChanged;
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        public static Locale SelectedLocale
        {
            get => _selectedLocale;
            set => SelectedLocaleChanged?.Invoke(_selectedLocale = value);
        }
    }
}
