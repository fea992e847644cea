// Stand-in for the BepInEx mod loader: plugin attribute, base class, logger and INI config file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version is dropped here; BepInEx keeps it as Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.GetFullPath($"BepInEx/config/{info.GUID}.cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) => _name = name;

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<(string Section, string Key, ConfigEntry<string> Entry)> _entries =
            new List<(string, string, ConfigEntry<string>)>();

        public ConfigFile(string path) => ConfigFilePath = path;

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        // The plugin binds strings only.
        public ConfigEntry<string> Bind(string section, string key, string defaultValue, ConfigDescription description)
        {
            var entry = new ConfigEntry<string>(this);
            // Binding the same section and key again adds a second entry here; BepInEx returns the
            // entry already bound.
            _entries.Add((section, key, entry));
            entry.Value = Read().GetValueOrDefault((section, key), defaultValue);
            return entry;
        }

        public void Reload()
        {
            Dictionary<(string, string), string> values = Read();
            foreach ((string section, string key, ConfigEntry<string> entry) in _entries)
                if (values.TryGetValue((section, key), out string value))
                    entry.Value = value;
        }

        private Dictionary<(string, string), string> Read()
        {
            var values = new Dictionary<(string, string), string>();
            string section = "";
            foreach (string raw in File.Exists(ConfigFilePath) ? File.ReadAllLines(ConfigFilePath) : [])
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith('[') && line.EndsWith(']'))
                    section = line[1..^1].Trim();
                else if (!line.StartsWith('#') && eq > 0)
                    values[(section, line[..eq].Trim())] = line[(eq + 1)..].Trim();
            }
            return values;
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, string.Concat(_entries.Select(e => $"[{e.Section}]\n{e.Key} = {e.Entry.Value}\n\n")));
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigFile _file;
        private T _value;

        internal ConfigEntry(ConfigFile file) => _file = file;

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                if (_file.SaveOnConfigSet) _file.Save();
            }
        }
    }

    public class ConfigDescription
    {
        /// <summary>
        /// Both arguments are dropped here; BepInEx keeps them as Description and AcceptableValues.
        /// </summary>
        public ConfigDescription(string description, object acceptableValues)
        {
        }
    }

    public class AcceptableValueList<T>
    {
        /// <summary>
        /// The list is ignored here, so no value is clamped to it as BepInEx does.
        /// </summary>
        public AcceptableValueList(params T[] acceptableValues)
        {
        }
    }
}
