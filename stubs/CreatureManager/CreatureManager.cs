// Replacement for the CreatureManager library, compiled into the plugin: creatures from the plugin's
// bundle join the scene with their drops and food, and get one SpawnData each from their spawn settings.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using LocalizationManager;
using UnityEngine;

namespace CreatureManager
{
    public enum SpawnTime { Day, Night, Always }

    public record struct Range(float min, float max);

    public class Drop
    {
        public Range Amount = new(1, 1);
        public float DropChance = 100;
    }

    public class DropList
    {
        internal readonly Dictionary<string, Drop> drops = new();
        public Drop this[string prefabName] => drops.TryGetValue(prefabName, out Drop drop) ? drop : drops[prefabName] = new Drop();
    }

    public class Creature
    {
        private static readonly List<Creature> creatures = new();
        private static readonly ManualLogSource logger = Logger.CreateLogSource(nameof(CreatureManager));

        public readonly GameObject Prefab;
        public Heightmap.Biome Biome = Heightmap.Biome.Meadows;
        public Range GroupSize = new(1, 1);
        /// <summary>Comma-separated names of the items the creature eats.</summary>
        public string FoodItems = "";
        public int CheckSpawnInterval = 600;
        public float SpawnChance = 100;
        public SpawnTime SpecificSpawnTime = SpawnTime.Always;
        public int Maximum = 1;
        /// <summary>Puts each spawn setting in the plugin's cfg, a section per creature.</summary>
        public bool ConfigurationEnabled;
        public bool CanSpawn = true;
        public bool CanHaveStars = true;
        public readonly DropList Drops = new();

        public Creature(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            Prefab = ItemManager.PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
            creatures.Add(this);
        }

        public LocalizeKey Localize() => new(Prefab.GetComponent<Character>().m_name = "$enemy_" + Prefab.name);

        private static ConfigFile Config => Chainloader.PluginInfos.Values.First(p => p.Instance.GetType().Assembly == Assembly.GetExecutingAssembly()).Instance.Config;

        private T Setting<T>(string key, T value) => ConfigurationEnabled ? Config.Bind(Prefab.name, key, value).Value : value;

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class AddDropsAndFood
        {
            private static void Postfix(ZNetScene __instance)
            {
                foreach (Creature creature in creatures)
                {
                    List<CharacterDrop.Drop> drops = new();
                    foreach (KeyValuePair<string, Drop> drop in creature.Drops.drops)
                    {
                        GameObject item = __instance.GetPrefab(drop.Key);
                        if (item == null)
                        {
                            logger.LogWarning($"{creature.Prefab.name} can't drop {drop.Key}: the scene has no prefab of that name");
                            continue;
                        }
                        drops.Add(new CharacterDrop.Drop { m_prefab = item, m_amountMin = (int)drop.Value.Amount.min, m_amountMax = (int)drop.Value.Amount.max, m_chance = drop.Value.DropChance / 100 });
                    }
                    creature.Prefab.GetComponent<CharacterDrop>().m_drops = drops;
                    creature.Prefab.GetComponent<MonsterAI>().m_consumeItems = creature.FoodItems.Split(',').Select(name => __instance.GetPrefab(name.Trim())?.GetComponent<ItemDrop>()).Where(item => item != null).ToList();
                }
            }
        }

        [HarmonyPatch(typeof(SpawnSystem), "Awake")]
        private static class AddSpawns
        {
            private static void Postfix(SpawnSystem __instance)
            {
                // The entries are bound with one save of the cfg at the end.
                Config.SaveOnConfigSet = false;
                foreach (Creature creature in creatures)
                {
                    SpawnTime time = creature.Setting("Spawn time", creature.SpecificSpawnTime);
                    __instance.m_spawnLists.Add(new SpawnSystem.SpawnData
                    {
                        m_name = creature.Prefab.name,
                        m_prefab = creature.Prefab,
                        m_enabled = creature.Setting("Can spawn", creature.CanSpawn),
                        m_biome = creature.Setting("Biome", creature.Biome),
                        m_groupSizeMin = creature.Setting("Minimum group size", (int)creature.GroupSize.min),
                        m_groupSizeMax = creature.Setting("Maximum group size", (int)creature.GroupSize.max),
                        m_spawnInterval = creature.Setting("Check spawn interval", creature.CheckSpawnInterval),
                        m_spawnChance = creature.Setting("Spawn chance", creature.SpawnChance),
                        m_spawnAtDay = time != SpawnTime.Night,
                        m_spawnAtNight = time != SpawnTime.Day,
                        m_maxSpawned = creature.Setting("Maximum", creature.Maximum),
                        m_maxLevel = creature.Setting("Can have stars", creature.CanHaveStars) ? 3 : 1
                    });
                }
                Config.SaveOnConfigSet = true;
                Config.Save();
            }
        }
    }
}
