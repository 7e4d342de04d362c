// Stand-in for ServerSync. The sync itself needs the game's server, which is not rebuilt here:
// ConfigSync keeps its entries and its locking entry.
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync
{
    public class ConfigSync
    {
        public readonly string Name;
        public string DisplayName;
        public string CurrentVersion;
        public string MinimumRequiredVersion;
        public ConfigEntryBase LockingConfigEntry { get; private set; }
        public readonly List<ConfigEntryBase> ConfigEntries = new();

        public ConfigSync(string name) => Name = name;

        public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) => LockingConfigEntry = lockingConfig;

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            ConfigEntries.Add(configEntry);
            return new SyncedConfigEntry<T>();
        }
    }

    public class SyncedConfigEntry<T>
    {
        public bool SynchronizedConfig = true;
    }
}
