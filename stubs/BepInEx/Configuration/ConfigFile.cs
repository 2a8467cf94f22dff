// Stand-in for BepInEx's ConfigFile: "[Section]" and "Key = Value" lines in a text file; Bind returns the stored value or the default, and saves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, string> _stored = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        /// <summary>
        /// saveOnInit is ignored here, and nothing is written until the first Bind; BepInEx saves a
        /// new file at once when it is set.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(configPath))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                    else if (line.Length > 0 && line[0] != '#' && line.Contains("="))
                    {
                        int eq = line.IndexOf('=');
                        _stored[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
            => Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>
        /// A second Bind of the same section and key adds a second entry; BepInEx returns the entry
        /// already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
            if (_stored.TryGetValue(section + "." + key, out string text))
            {
                try { entry.Value = (T)Parse(typeof(T), text); }
                catch (Exception) { /* an unreadable value keeps the default */ }
            }
            _entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            List<string> lines = new List<string>();
            string section = null;
            foreach (ConfigEntryBase e in _entries)
            {
                if (e.Section != section) { section = e.Section; lines.Add(""); lines.Add("[" + section + "]"); }
                lines.Add("# " + e.Description.Description);
                lines.Add(e.Key + " = " + Format(e.BoxedValue));
                _stored[e.Section + "." + e.Key] = Format(e.BoxedValue);
            }
            File.WriteAllLines(ConfigFilePath, lines);
        }

        private static string Format(object value)
        {
            return value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(value);
        }

        private static object Parse(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
