// Stand-in for the BepInEx mod loader: plug-in base class, settings and log.
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Only Name is kept here, whereas BepInEx's BepInPlugin also exposes the GUID and Version
        /// it is given.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => this.Name = Name;
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        public ConfigFile Config { get; } = new ConfigFile();
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    // The bound entries by "section.key"; nothing is written to disk.
    public class ConfigFile : Dictionary<string, object>
    {
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Binding the same section and key a second time replaces the entry with a new one at
            // its default, whereas BepInEx returns the entry already bound.
            var entry = new ConfigEntry<T> { Range = configDescription.AcceptableValues, Value = defaultValue };
            this[section + "." + key] = entry;
            return entry;
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, object acceptableValues = null) => AcceptableValues = acceptableValues;
        public object AcceptableValues { get; }
    }

    public class AcceptableValueRange<T>
    {
        private readonly T _min, _max;

        public AcceptableValueRange(T minValue, T maxValue)
        {
            _min = minValue;
            _max = maxValue;
        }

        public T Clamp(T value) => Comparer<T>.Default.Compare(value, _min) < 0 ? _min : Comparer<T>.Default.Compare(value, _max) > 0 ? _max : value;
    }

    public class ConfigEntry<T>
    {
        internal object Range;
        private T _value;

        public T Value
        {
            get => _value;
            set => _value = Range is AcceptableValueRange<T> range ? range.Clamp(value) : value;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public static readonly List<string> Lines = new();
        private readonly string _sourceName;

        public ManualLogSource(string sourceName) => _sourceName = sourceName;
        public void LogInfo(object data) => Write("Info", data);
        public void LogWarning(object data) => Write("Warning", data);

        private void Write(string level, object data)
        {
            Lines.Add($"[{level,-7}:{_sourceName}] {data}");
            Console.WriteLine(Lines[Lines.Count - 1]);
        }
    }
}
