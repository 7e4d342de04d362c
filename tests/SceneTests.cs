/*
 * Each test starts a fresh scene through Farm.Scene and checks what the plugin added to it. This
 * covers items and prefabs with localized names, cooking conversions, creatures' names, drops,
 * food and spawn entries, a spawn setting changed through the config file, the farmhouse location
 * with its map icon, and build pieces on the hammer. Prefabs named as left out are missing from
 * the scene, and the tests expect whatever depended on them to be skipped with a warning.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Turns a $ token into text in the language of the most recent scene.
    /// </summary>
    private static string L(string text) => Localization.instance.Localize(text);

    private static ItemDrop.ItemData.SharedData Item(string name) => ObjectDB.instance.GetItemPrefab(name).GetComponent<ItemDrop>().m_itemData.m_shared;

    [Fact]
    public void ItemsAndPlainPrefabsJoinTheSceneWithNamesInTheLanguageSetUp()
    {
        ZNetScene scene = Farm.Scene("Portuguese_Brazilian").GetComponent<ZNetScene>();
        // Expects 51 prefabs on top of the vanilla ones: 11 + 15 + 21 + 4.
        Assert.Equal(FarmHost.VanillaPrefabs.Length + 11 + 15 + 21 + 4, scene.m_prefabs.Count);
        Assert.NotNull(scene.GetPrefab("LittleSepherdRAG"));
        Assert.Equal("Mão de milho", L(Item("HandfulCorn").m_name));
        Assert.Equal("Alimente sua vaca leiteira com milho para que ela produza leite.", L(Item("HandfulCorn").m_description));

        // In the German scene these item texts come out in English, while the cow below gets a
        // German name.
        Farm.Scene("German");
        Assert.Equal("Handful Corn", L(Item("HandfulCorn").m_name));
        Assert.Equal("A delicious rabbit roast", L(Item("RabbitMeatCoocked").m_description));
    }

    [Fact]
    public void EachRawMeatCooksIn25SecondsOnBothCookingStations()
    {
        Farm.Scene();
        foreach (string station in new[] { "piece_cookingstation", "piece_cookingstation_iron" })
        {
            // Both stations must list the same three conversions in this order, each in the format
            // "from > to seconds".
            Assert.Equal(new[] { "PoultryMeat > PoultryMeatCook 25", "FarmMeat > FarmMeatCoock 25", "RabbitMeat > RabbitMeatCoocked 25" },
                ZNetScene.instance.GetPrefab(station).GetComponent<CookingStation>().m_conversion.Select(c => $"{c.m_from.gameObject.name} > {c.m_to.gameObject.name} {c.m_cookTime}"));
        }
    }

    [Fact]
    public void CreaturesHaveTheirNamesDropsAndFoodAndDontSpawn()
    {
        GameObject main = Farm.Scene("German");
        GameObject cow = ZNetScene.instance.GetPrefab("FarmCow");
        Assert.Equal("Bauernhof-Kuh", L(cow.GetComponent<Character>().m_name));
        // Each drop reads "name min-max chance": one hide always, and one or two pieces of meat.
        Assert.Equal(new[] { "HideCow 1-1 1", "FarmMeat 1-2 1" }, cow.GetComponent<CharacterDrop>().m_drops.Select(d => $"{d.m_prefab.name} {d.m_amountMin}-{d.m_amountMax} {d.m_chance}"));
        Assert.Equal(3, ZNetScene.instance.GetPrefab("FarmGoose").GetComponent<CharacterDrop>().m_drops.Single(d => d.m_prefab.name == "Feathers").m_amountMin);
        Assert.Equal("WolfMeat", ZNetScene.instance.GetPrefab("DogSepherd").GetComponent<CharacterDrop>().m_drops.Single().m_prefab.name);
        // The dog must eat the very WolfMeat ItemDrop registered in the scene.
        Assert.Contains(ZNetScene.instance.GetPrefab("WolfMeat").GetComponent<ItemDrop>(), ZNetScene.instance.GetPrefab("DogSepherd").GetComponent<MonsterAI>().m_consumeItems);
        Assert.Equal(new[] { "Dandelion", "Carrot", "Blueberries", "Mushroom", "Raspberry", "Turnip" }, cow.GetComponent<MonsterAI>().m_consumeItems.Select(i => i.gameObject.name));
        // The scene holds 11 spawn entries, all disabled by default, and the first one is capped
        // at level 1.
        Assert.Equal(11, main.GetComponent<SpawnSystem>().m_spawnLists.Count);
        Assert.All(main.GetComponent<SpawnSystem>().m_spawnLists, s => Assert.False(s.m_enabled));
        Assert.Equal(1, main.GetComponent<SpawnSystem>().m_spawnLists[0].m_maxLevel);
    }

    [Fact]
    public void ADropTheSceneLacksIsLeftOutWithAWarning()
    {
        using LogCapture log = new();
        // The scene is built without WolfMeat, so the dog's only drop is dropped and
        // CreatureManager logs a warning.
        Farm.Scene("English", "WolfMeat");
        Assert.Empty(ZNetScene.instance.GetPrefab("DogSepherd").GetComponent<CharacterDrop>().m_drops);
        Assert.Contains("[Warning:CreatureManager] DogSepherd can't drop WolfMeat", log.Text);
    }

    [Fact]
    public void TheConfigTurnsACreaturesSpawningOn()
    {
        Farm.Scene();
        string saved = File.ReadAllText(Farm.ConfigFile);
        // The text from the [FarmCow] header to the end of the file, so sections before it keep
        // their values.
        string cow = saved.Substring(saved.IndexOf("[FarmCow]"));
        try
        {
            File.WriteAllText(Farm.ConfigFile, saved.Replace(cow, cow.Replace("Can spawn = false", "Can spawn = true").Replace("Spawn chance = 0", "Spawn chance = 25")));
            // Bind on a section and key that are already bound returns the existing entry, so its
            // Value shows the reloaded setting.
            Assert.True(Farm.Eventually(() => Farm.Plugin.Config.Bind("FarmCow", "Can spawn", false).Value));
            // A scene started after the reload carries the new values: enabled, with a chance of
            // 25.
            SpawnSystem.SpawnData spawn = Farm.Scene().GetComponent<SpawnSystem>().m_spawnLists.Single(s => s.m_name == "FarmCow");
            Assert.True(spawn.m_enabled);
            Assert.Equal(25, spawn.m_spawnChance);
        }
        finally
        {
            // Restores the file and waits until the setting reads false again, so later scenes
            // have the cow disabled.
            File.WriteAllText(Farm.ConfigFile, saved);
            Assert.True(Farm.Eventually(() => !Farm.Plugin.Config.Bind("FarmCow", "Can spawn", false).Value));
        }
    }

    [Fact]
    public void TheFarmhouseJoinsTheLocationsWithItsMapIcon()
    {
        GameObject main = Farm.Scene();
        ZoneSystem.ZoneLocation farm = main.GetComponent<ZoneSystem>().m_locations.Single();
        // Tuples compare every placement field at once: Meadows only, random rotation, not snapped
        // to water.
        Assert.Equal(("FarmerSpawn", Heightmap.Biome.Meadows, Heightmap.BiomeArea.Everything, 0f, 1.2f, true, false), (farm.m_prefabName, farm.m_biome, farm.m_biomeArea, farm.m_forestTresholdMin, farm.m_forestTresholdMax, farm.m_randomRotation, farm.m_snapToWater));
        Assert.Equal((400f, 1400f, 5f, 100f, 250f, 1, true, true), (farm.m_minDistance, farm.m_maxDistance, farm.m_minAltitude, farm.m_maxAltitude, farm.m_minDistanceFromSimilar, farm.m_quantity, farm.m_unique, farm.m_iconAlways));
        Minimap.LocationSpriteData icon = main.GetComponent<Minimap>().m_locationIcons.Single();
        Assert.Equal("FarmerSpawn", icon.m_name);
        // The icon's bytes must equal the PNG in the source tree, found by a path relative to the
        // test run's working folder.
        Assert.Equal(File.ReadAllBytes("../../../../src/TheFarmer/assets/IcoTheFarmer.png"), icon.m_icon.texture.bytes);
    }

    [Fact]
    public void BuildPiecesJoinTheHammerWithTheirCategoryStationAndRequirements()
    {
        Farm.Scene("Portuguese_Brazilian");
        GameObject[] pieces = Item("Hammer").m_buildPieces.m_pieces.ToArray();
        // The hammer must list exactly these four pieces, in this order.
        Assert.Equal(new[] { "MilchCow", "RugCow", "RugSheep", "RugGoat" }, pieces.Select(p => p.name));
        Piece milchCow = pieces[0].GetComponent<Piece>();
        Assert.Equal("Vaca Leiteira", L(milchCow.m_name));
        Assert.Equal(Piece.PieceCategory.Misc, milchCow.m_category);
        Assert.Same(ZNetScene.instance.GetPrefab("piece_workbench").GetComponent<CraftingStation>(), milchCow.m_craftingStation);
        // Each requirement reads "item amount recover", in the order the pieces were set up.
        Assert.Equal(new[] { "TF_CowCage 1 True", "HandfulCorn 1 True", "Wood 25 True" }, milchCow.m_resources.Select(r => $"{r.m_resItem.gameObject.name} {r.m_amount} {r.m_recover}"));
        Assert.Equal("HideGoat 5", pieces[3].GetComponent<Piece>().m_resources.Select(r => $"{r.m_resItem.gameObject.name} {r.m_amount}").Single());
    }

    [Fact]
    public void ARequirementObjectDBLacksIsLeftOutWithAWarning()
    {
        using LogCapture log = new();
        Farm.Scene("English", "Wood");
        // Without Wood in ObjectDB, MilchCow keeps two of its three requirements, and the stub
        // PieceManager logs the skipped one.
        Assert.Equal(2, ZNetScene.instance.GetPrefab("MilchCow").GetComponent<Piece>().m_resources.Length);
        Assert.Contains("[Warning:PieceManager] MilchCow can't require Wood", log.Text);
    }
}
