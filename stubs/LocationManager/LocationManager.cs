// Replacement for the LocationManager library, compiled into the plugin: a location from the plugin's
// bundle joins the world's locations with its settings, and its map icon joins the minimap's icons.
using System.Collections.Generic;
using System.IO;
using HarmonyLib;
using UnityEngine;

namespace LocationManager
{
    public enum ShowIcon { Never, Always }

    public enum Rotation { Fixed, Random }

    public record struct Range(float min, float max);

    public class Location
    {
        private static readonly List<Location> locations = new();

        public readonly GameObject Prefab;
        /// <summary>File name of the icon, embedded in the plugin.</summary>
        public string MapIcon;
        public ShowIcon ShowMapIcon = ShowIcon.Never;
        public Heightmap.Biome Biome = Heightmap.Biome.Meadows;
        public Heightmap.BiomeArea SpawnArea = Heightmap.BiomeArea.Everything;
        public Range ForestThreshold = new(0, 2.19f);
        public Rotation Rotation = Rotation.Random;
        public bool SnapToWater;
        public Range SpawnDistance = new(0, 10000);
        public Range SpawnAltitude = new(-1000, 1000);
        public float MinimumDistanceFromGroup;
        public int Count = 1;
        public bool Unique;

        public Location(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            Prefab = ItemManager.PrefabManager.LoadPrefab(assetBundleFileName, prefabName, folderName);
            locations.Add(this);
        }

        [HarmonyPatch(typeof(ZoneSystem), "Awake")]
        private static class AddLocations
        {
            private static void Postfix(ZoneSystem __instance)
            {
                foreach (Location location in locations)
                {
                    __instance.m_locations.Add(new ZoneSystem.ZoneLocation
                    {
                        m_prefabName = location.Prefab.name,
                        m_prefab = location.Prefab,
                        m_biome = location.Biome,
                        m_biomeArea = location.SpawnArea,
                        m_forestTresholdMin = location.ForestThreshold.min,
                        m_forestTresholdMax = location.ForestThreshold.max,
                        m_randomRotation = location.Rotation == Rotation.Random,
                        m_snapToWater = location.SnapToWater,
                        m_minDistance = location.SpawnDistance.min,
                        m_maxDistance = location.SpawnDistance.max,
                        m_minAltitude = location.SpawnAltitude.min,
                        m_maxAltitude = location.SpawnAltitude.max,
                        m_minDistanceFromSimilar = location.MinimumDistanceFromGroup,
                        m_quantity = location.Count,
                        m_unique = location.Unique,
                        m_iconAlways = location.ShowMapIcon == ShowIcon.Always
                    });
                }
            }
        }

        [HarmonyPatch(typeof(Minimap), "Awake")]
        private static class AddIcons
        {
            private static void Postfix(Minimap __instance)
            {
                foreach (Location location in locations)
                {
                    if (location.ShowMapIcon == ShowIcon.Never) continue;
                    using Stream stream = ItemManager.PrefabManager.ReadEmbeddedFile(location.MapIcon);
                    using MemoryStream bytes = new();
                    stream.CopyTo(bytes);
                    Texture2D texture = new() { name = location.MapIcon };
                    texture.LoadImage(bytes.ToArray());
                    __instance.m_locationIcons.Add(new Minimap.LocationSpriteData { m_name = location.Prefab.name, m_icon = Sprite.Create(texture) });
                }
            }
        }
    }
}
