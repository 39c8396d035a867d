// Stand-in for ServerSync, which syncs settings with the game's server: plain, as no server is
// here. It keeps what it is handed; while the locking entry is On, the synced entries are locked.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync
{
    public class ConfigSync
    {
        private readonly List<ConfigEntryBase> _entries = new();
        private ConfigEntryBase? _lockingEntry;

        public ConfigSync(string name) => Name = name;

        public string Name { get; }
        public string? DisplayName { get; set; }
        public string? CurrentVersion { get; set; }
        public string? MinimumRequiredVersion { get; set; }
        public bool IsLocked => _lockingEntry != null && Convert.ToInt32(_lockingEntry.BoxedValue) != 0;

        public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) where T : IConvertible => _lockingEntry = lockingConfig;

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            _entries.Add(configEntry);
            return new SyncedConfigEntry<T>(configEntry);
        }
    }

    public class SyncedConfigEntry<T>
    {
        public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

        public ConfigEntry<T> SourceConfig { get; }
        public bool SynchronizedConfig { get; set; } = true;
    }
}
