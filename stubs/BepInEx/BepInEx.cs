// Stand-in for the BepInEx mod loader's plugin base, logging and config file: the config file is
// real, a .cfg text file in the working directory that Bind reads and Save writes. Not the loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), info.GUID + ".cfg"), false);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>Prints each message with its level and source to standard error.</summary>
    public class ManualLogSource
    {
        private readonly string _source;

        public ManualLogSource(string sourceName)
        {
            _source = sourceName;
        }

        public void LogInfo(object data) => Write("Info", data);
        public void LogError(object data) => Write("Error", data);
        public void LogDebug(object data) => Write("Debug", data);

        private void Write(string level, object data)
        {
            Console.Error.WriteLine($"[{level,-7}:{_source}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string Section, Key, Description;
        internal abstract string Serialized { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting Value here only stores it and leaves the file unwritten until Save is called,
        /// whereas in BepInEx, where SaveOnConfigSet is on by default, each change of Value saves
        /// the file.
        /// </summary>
        public T Value { get; set; }

        internal override string Serialized
        {
            get => Convert.ToString(Value, CultureInfo.InvariantCulture);
            set => Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            _path = configPath;
            if (File.Exists(_path))
            {
                string section = string.Empty;
                foreach (string raw in File.ReadAllLines(_path))
                {
                    string line = raw.Trim();
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                    else if (!line.StartsWith("#") && equals > 0)
                        _saved[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            if (saveOnInit) Save();
        }

        /// <summary>A value saved in the file before wins over the default; one that does not parse is dropped.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            if (_saved.TryGetValue(section + "\n" + key, out string saved))
            {
                try { entry.Serialized = saved; }
                catch (FormatException) { }
            }
            // Binding the same section and key twice adds a second entry here. BepInEx hands back
            // the entry already bound, and it also saves the file on Bind when SaveOnConfigSet is
            // on.
            _entries.Add(entry);
            return entry;
        }

        public void Save()
        {
            StringBuilder text = new StringBuilder();
            List<string> sections = new List<string>();
            foreach (ConfigEntryBase entry in _entries) if (!sections.Contains(entry.Section)) sections.Add(entry.Section);
            foreach (string section in sections)
            {
                text.Append('[').Append(section).Append("]\n");
                foreach (ConfigEntryBase entry in _entries.FindAll(e => e.Section == section))
                {
                    text.Append("\n## ").Append(entry.Description).Append('\n');
                    text.Append(entry.Key).Append(" = ").Append(entry.Serialized).Append('\n');
                }
                text.Append('\n');
            }
            File.WriteAllText(_path, text.ToString());
        }
    }
}
