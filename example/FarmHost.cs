// Does the host's part, as BepInEx's chainloader and the game would; the start and the tests use it.
using System.Linq;
using TheFarmer;
using UnityEngine;

public static class FarmHost
{
    public static readonly string[] VanillaPrefabs = ("piece_workbench piece_cookingstation piece_cookingstation_iron Hammer Wood Feathers WolfMeat " +
        "Dandelion Carrot Blueberries Mushroom Raspberry Turnip RawMeat DeerMeat Entrails ChickenMeat HareMeat LoxMeat SerpentMeat Sausages").Split(' ');

    public static TheFarmerPlugin StartPlugin()
    {
        GameObject manager = new("BepInEx_Manager");
        TheFarmerPlugin plugin = manager.AddComponent<TheFarmerPlugin>();
        manager.SendMessage("Awake");
        return plugin;
    }

    // A scene with the vanilla prefabs but those left out, woken as the game does, in the language given.
    public static GameObject StartScene(string language = "English", params string[] leftOut)
    {
        GameObject main = new("_GameMain");
        ZNetScene scene = main.AddComponent<ZNetScene>();
        ObjectDB objectDB = main.AddComponent<ObjectDB>();
        main.AddComponent<ZoneSystem>();
        main.AddComponent<SpawnSystem>();
        main.AddComponent<Minimap>();
        foreach (string name in VanillaPrefabs.Except(leftOut))
        {
            GameObject prefab = new(name);
            scene.m_prefabs.Add(prefab);
            if (name == "piece_workbench") prefab.AddComponent<CraftingStation>();
            else if (name.StartsWith("piece_cookingstation")) prefab.AddComponent<CookingStation>();
            else
            {
                objectDB.m_items.Add(prefab);
                prefab.AddComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = name == "Hammer" ? new PieceTable() : null;
            }
        }
        main.SendMessage("Awake");
        Localization.instance.SetupLanguage(language);
        return main;
    }
}
