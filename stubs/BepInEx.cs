// Stand-in for the BepInEx plug-in loader: not the loader, only the members CydaRen calls, plus
// what the example's host sets. The config file holds "[section]", then for each entry
// "## description" and "key = value", enums by name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BepInEx.Configuration;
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

    /// <summary>
    /// Set by the host before any plug-in is loaded.
    /// </summary>
    public static class Paths
    {
        public static string ConfigPath { get; set; } = "";
        public static string PluginPath { get; set; } = "";
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin plugin = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, plugin.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
    }

    /// <summary>
    /// Calls made from other threads wait in a queue until the host's main loop runs them.
    /// </summary>
    public static class ThreadingHelper
    {
        private static readonly MainThreadQueue Queue = new();

        public static ISynchronizeInvoke SynchronizingObject => Queue;

        public static void RunQueued()
        {
            while (Queue.Calls.TryDequeue(out Action call)) call();
        }

        private class MainThreadQueue : ISynchronizeInvoke
        {
            private readonly Thread _mainThread = Thread.CurrentThread;
            public readonly ConcurrentQueue<Action> Calls = new();

            public bool InvokeRequired => Thread.CurrentThread != _mainThread;

            public IAsyncResult BeginInvoke(Delegate method, object[] args)
            {
                TaskCompletionSource<object> result = new();
                Calls.Enqueue(() => result.SetResult(method.DynamicInvoke(args)));
                return result.Task;
            }

            public object EndInvoke(IAsyncResult result) => ((Task<object>)result).Result;

            public object Invoke(Delegate method, object[] args) =>
                InvokeRequired ? EndInvoke(BeginInvoke(method, args)) : method.DynamicInvoke(args);
        }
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
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        public void LogDebug(object data) => Log("Debug", data);

        public void LogError(object data) => Log("Error", data);

        /// <summary>
        /// This stub writes straight to the console, while BepInEx hands each message to its
        /// registered log listeners.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level}:{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> _entries = new();

        public ConfigFile(string configPath) => ConfigFilePath = configPath;

        public string ConfigFilePath { get; }

        /// <summary>
        /// Takes the value already in the file, else the default, and writes the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // This stub adds a new entry on every call, even for a section and key that are
            // already bound, whereas BepInEx returns the entry already bound under them.
            ConfigEntry<T> entry = new(section, key, defaultValue, configDescription);
            _entries.Add(entry);
            if (File.Exists(ConfigFilePath)) Load(entry, ReadFile());
            Save();
            return entry;
        }

        /// <summary>
        /// Throws on a value that can't be read for its entry's type.
        /// </summary>
        public void Reload()
        {
            Dictionary<(string, string), string> values = ReadFile();
            // In this stub an unreadable value throws and ends the loop, whereas BepInEx logs a
            // warning for it and keeps that entry's current value.
            foreach (ConfigEntryBase entry in _entries) Load(entry, values);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
            using StreamWriter file = new(ConfigFilePath);
            foreach (IGrouping<string, ConfigEntryBase> section in _entries.GroupBy(entry => entry.Section))
            {
                file.WriteLine($"[{section.Key}]");
                foreach (ConfigEntryBase entry in section)
                {
                    file.WriteLine();
                    file.WriteLine($"## {entry.Description.Description}");
                    file.WriteLine($"{entry.Key} = {Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture)}");
                }
                file.WriteLine();
            }
        }

        private Dictionary<(string, string), string> ReadFile()
        {
            Dictionary<(string, string), string> values = new();
            string section = "";
            foreach (string line in File.ReadAllLines(ConfigFilePath).Select(line => line.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && equals > 0)
                    values[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
            return values;
        }

        private static void Load(ConfigEntryBase entry, Dictionary<(string, string), string> values)
        {
            if (values.TryGetValue((entry.Section, entry.Key), out string text)) entry.BoxedValue = Read(text, entry.SettingType);
        }

        private static object Read(string text, Type type) =>
            type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, Type settingType, ConfigDescription description)
        {
            Section = section;
            Key = key;
            SettingType = settingType;
            Description = description;
        }

        public string Section { get; }
        public string Key { get; }
        public Type SettingType { get; }
        public ConfigDescription Description { get; }
        public abstract object BoxedValue { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
            : base(section, key, typeof(T), description) => Value = defaultValue;

        /// <summary>
        /// A plain property in this stub, whereas BepInEx's setter also clamps the value to the
        /// acceptable values and raises the setting-changed event.
        /// </summary>
        public T Value { get; set; }

        public override object BoxedValue
        {
            get => Value!;
            set => Value = (T)value;
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase? acceptableValues = null, params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
            Tags = tags;
        }

        public string Description { get; }
        public AcceptableValueBase? AcceptableValues { get; }
        public object[] Tags { get; }
    }

    public abstract class AcceptableValueBase
    {
        protected AcceptableValueBase(Type valueType) => ValueType = valueType;

        public Type ValueType { get; }
        public abstract object Clamp(object value);
        public abstract bool IsValid(object value);
        public abstract string ToDescriptionString();
    }

    public struct KeyboardShortcut
    {
        public static readonly IEnumerable<KeyCode> AllKeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
    }
}
