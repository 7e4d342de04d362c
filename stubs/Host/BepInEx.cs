// Stand-in for BepInEx: the plugin attribute and base class, the chainloader's plugin list, paths,
// logging, the main-thread helper and a ConfigFile that writes and reads the cfg text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }
    }

    public class PluginInfo
    {
        public BaseUnityPlugin Instance { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, guid + ".cfg"));
            Bootstrap.Chainloader.PluginInfos[guid] = new PluginInfo { Instance = this };
        }
    }

    public static class Paths
    {
        /// <summary>
        /// Built from the current directory and settable here; BepInEx sets this path itself, under
        /// its own root folder.
        /// </summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    // There is no main loop here, so a call that would wait for the main thread runs at once.
    public class ThreadingHelper : ISynchronizeInvoke
    {
        public static ISynchronizeInvoke SynchronizingObject { get; } = new ThreadingHelper();
        public bool InvokeRequired => false;
        public object Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
        public IAsyncResult BeginInvoke(Delegate method, object[] args) => Task.FromResult(Invoke(method, args));
        public object EndInvoke(IAsyncResult result) => ((Task<object>)result).Result;
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();
    }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }

    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) => SourceName = sourceName;
        public void LogDebug(object data) => Log("Debug", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        private void Log(string level, object data) => Console.WriteLine($"[{level}:{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase { }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
            Tags = tags;
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
        public ConfigDescription Description { get; internal set; }
        public abstract Type SettingType { get; }
        public abstract object BoxedValue { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }
        public override Type SettingType => typeof(T);
        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    // The cfg text as BepInEx writes it: [Section], "## description", "Key = value". Values of
    // keys that are not bound yet are kept and written back.
    public class ConfigFile
    {
        private readonly object ioLock = new();
        private readonly Dictionary<(string, string), ConfigEntryBase> entries = new();
        private Dictionary<(string, string), string> values = new();

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Reload();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            lock (ioLock)
            {
                if (entries.TryGetValue((section, key), out ConfigEntryBase bound)) return (ConfigEntry<T>)bound;
                ConfigEntry<T> entry = new() { Section = section, Key = key, Description = configDescription, Value = defaultValue };
                if (values.TryGetValue((section, key), out string text)) entry.Value = (T)Read(typeof(T), text);
                entries[(section, key)] = entry;
                if (SaveOnConfigSet) Save();
                return entry;
            }
        }

        // Reads the whole file first: a line or value it can't read throws and changes no entry.
        public void Reload()
        {
            lock (ioLock)
            {
                Dictionary<(string, string), string> read = new();
                string section = "";
                foreach (string line in File.ReadAllLines(ConfigFilePath).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
                {
                    // A line that is neither a section nor a key with '=' throws here; BepInEx
                    // skips such a line.
                    string[] pair = line.Split('=', 2);
                    if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                    else if (pair.Length == 2) read[(section, pair[0].Trim())] = pair[1].Trim();
                    else throw new FormatException($"Can't read the line \"{line}\" of {ConfigFilePath}");
                }
                List<(ConfigEntryBase, object)> changes = entries.Where(e => read.ContainsKey(e.Key)).Select(e => (e.Value, Read(e.Value.SettingType, read[e.Key]))).ToList();
                foreach ((ConfigEntryBase entry, object value) in changes) entry.BoxedValue = value;
                values = read;
            }
        }

        public void Save()
        {
            lock (ioLock)
            {
                foreach (ConfigEntryBase entry in entries.Values) values[(entry.Section, entry.Key)] = Write(entry.BoxedValue);
                // Only the description is written above a key here, with no plugin header and none
                // of the setting type or default value lines that BepInEx writes.
                StringBuilder text = new();
                foreach (IGrouping<string, KeyValuePair<(string, string), string>> section in values.GroupBy(v => v.Key.Item1).OrderBy(s => s.Key))
                {
                    text.Append($"[{section.Key}]\n");
                    foreach (((string, string) key, string value) in section)
                    {
                        if (entries.TryGetValue(key, out ConfigEntryBase entry) && entry.Description != null) text.Append($"\n## {entry.Description.Description}\n");
                        text.Append($"{key.Item2} = {value}\n");
                    }
                    text.Append('\n');
                }
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
                File.WriteAllText(ConfigFilePath, text.ToString());
            }
        }

        /// <summary>
        /// Any type with a TypeDescriptor converter can be bound here; BepInEx binds only the types
        /// its TomlTypeConverter supports and throws for others.
        /// </summary>
        private static object Read(Type type, string text) => TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);

        private static string Write(object value) => value is bool ? value.ToString().ToLowerInvariant() : TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
    }
}
