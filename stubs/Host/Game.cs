// Stand-in for the game's own types (Valheim's names, global namespace as in the game's assembly):
// only the members the plugin and its libraries use, holding and indexing them and nothing more.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();
    private readonly Dictionary<string, GameObject> m_namedPrefabs = new();

    private void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs) m_namedPrefabs[prefab.name] = prefab;
    }

    public GameObject GetPrefab(string name) => m_namedPrefabs.GetValueOrDefault(name);
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new();
    private readonly Dictionary<string, GameObject> m_itemByName = new();

    private void Awake()
    {
        instance = this;
        foreach (GameObject item in m_items) m_itemByName[item.name] = item;
    }

    public GameObject GetItemPrefab(string name) => m_itemByName.GetValueOrDefault(name);
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();

        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public PieceTable m_buildPieces;
        }
    }
}

public class CookingStation : MonoBehaviour
{
    public List<ItemConversion> m_conversion = new();

    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
        public float m_cookTime = 10f;
    }
}

public class CraftingStation : MonoBehaviour { }

public class Piece : MonoBehaviour
{
    public string m_name = "";
    public string m_description = "";
    public PieceCategory m_category;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];

    public enum PieceCategory { Misc }

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public bool m_recover = true;
    }
}

public class PieceTable
{
    public List<GameObject> m_pieces = new();
}

public class Character : MonoBehaviour
{
    public string m_name = "";
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new();

    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
    }
}

public class MonsterAI : MonoBehaviour
{
    public List<ItemDrop> m_consumeItems = new();
}

public class SpawnSystem : MonoBehaviour
{
    public List<SpawnData> m_spawnLists = new();

    /// <summary>
    /// Empty here, unlike the game's, which sets up the spawn system's state.
    /// </summary>
    private void Awake() { }

    public class SpawnData
    {
        public string m_name = "";
        public bool m_enabled = true;
        public GameObject m_prefab;
        public Heightmap.Biome m_biome;
        public int m_maxSpawned = 1;
        public float m_spawnInterval = 4f;
        public float m_spawnChance = 100f;
        public int m_groupSizeMin = 1;
        public int m_groupSizeMax = 1;
        public bool m_spawnAtNight = true;
        public bool m_spawnAtDay = true;
        public int m_maxLevel = 3;
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public List<ZoneLocation> m_locations = new();

    private void Awake() => instance = this;

    public class ZoneLocation
    {
        public string m_prefabName;
        public GameObject m_prefab;
        public Heightmap.Biome m_biome;
        public Heightmap.BiomeArea m_biomeArea;
        public int m_quantity;
        public bool m_unique;
        public float m_minDistanceFromSimilar;
        public bool m_iconAlways;
        public bool m_randomRotation;
        public bool m_snapToWater;
        public float m_minDistance;
        public float m_maxDistance;
        public float m_minAltitude;
        public float m_maxAltitude;
        public float m_forestTresholdMin;
        public float m_forestTresholdMax;
    }
}

public class Minimap : MonoBehaviour
{
    public List<LocationSpriteData> m_locationIcons = new();

    private void Awake() { }

    public class LocationSpriteData
    {
        public string m_name;
        public Sprite m_icon;
    }
}

public class Localization
{
    public static Localization instance { get; } = new();
    private readonly Dictionary<string, string> m_translations = new();

    /// <summary>
    /// Only clears the words here, so a key has a word only if something adds it after this call;
    /// the game's Localization loads the texts of the chosen language.
    /// </summary>
    public void SetupLanguage(string language) => m_translations.Clear();

    public void AddWord(string key, string value) => m_translations[key] = value;

    // Replaces each $key with its word in the language set up; a key with no word stays as it is.
    public string Localize(string text) => Regex.Replace(text, @"\$(\w+)", m => m_translations.GetValueOrDefault(m.Groups[1].Value, m.Value));
}

public class Heightmap
{
    [System.Flags]
    public enum Biome { None = 0, Meadows = 1 }

    [System.Flags]
    public enum BiomeArea { Edge = 1, Median = 2, Everything = 3 }
}

public class ZDOMan
{
    public static ZDOMan instance;
    public List<ZDO>[] m_objectsBySector;
}

public class ZDO
{
    public int m_prefab;
    public int GetPrefab() => m_prefab;
}
