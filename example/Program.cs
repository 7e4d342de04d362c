// The start: loads the plugin and starts a scene as the host would, prints what the scene holds from
// the plugin, waits for a line on standard input (or its end), then shuts the plugin down.
using System;
using System.Linq;
using TheFarmer;
using UnityEngine;

// The first argument picks the language, English by default. StartPlugin runs before StartScene,
// so whatever the plugin's Awake sets up is in place when the scene's components wake. Each scene
// prefab whose name is not in FarmHost.VanillaPrefabs is printed by the first kind that fits:
// item, creature, or any prefab without a Piece. Cooking conversions, world locations, map icons
// and the hammer's build pieces are then read back from the objects that hold them.
string language = args.Length > 0 ? args[0] : "English";
TheFarmerPlugin plugin = FarmHost.StartPlugin();
GameObject main = FarmHost.StartScene(language);
// Used on the names and descriptions below; a $key with no word in the language set up prints as
// it stands.
string L(string text) => Localization.instance.Localize(text);

Console.WriteLine($"Config: {plugin.Config.ConfigFilePath}");
Console.WriteLine($"Language: {language}");
Console.WriteLine("Prefabs in the scene from the plugin:");
// Goes by name only, so a plugin prefab named like a vanilla one is not listed.
foreach (GameObject prefab in main.GetComponent<ZNetScene>().m_prefabs.Where(p => !FarmHost.VanillaPrefabs.Contains(p.name)))
{
    ItemDrop item = prefab.GetComponent<ItemDrop>();
    Character character = prefab.GetComponent<Character>();
    if (item != null) Console.WriteLine($"  item {prefab.name}: {L(item.m_itemData.m_shared.m_name)} ({L(item.m_itemData.m_shared.m_description)})");
    else if (character != null)
    {
        // m_chance is a fraction, so a chance of 0.25 prints as 25%.
        string drops = string.Join(", ", prefab.GetComponent<CharacterDrop>().m_drops.Select(d => $"{d.m_prefab.name} {d.m_amountMin}-{d.m_amountMax} at {d.m_chance * 100}%"));
        string food = string.Join(", ", prefab.GetComponent<MonsterAI>().m_consumeItems.Select(i => i.gameObject.name));
        // Single throws unless exactly one spawn entry has this prefab.
        SpawnSystem.SpawnData spawn = main.GetComponent<SpawnSystem>().m_spawnLists.Single(s => s.m_prefab == prefab);
        Console.WriteLine($"  creature {prefab.name}: {L(character.m_name)}; drops {drops}; eats {food}; spawns: {(spawn.m_enabled ? $"yes, {spawn.m_spawnChance}%" : "no")}");
    }
    else if (prefab.GetComponent<Piece>() == null) Console.WriteLine($"  prefab {prefab.name}");
}

foreach (string station in new[] { "piece_cookingstation", "piece_cookingstation_iron" })
{
    foreach (CookingStation.ItemConversion conversion in ZNetScene.instance.GetPrefab(station).GetComponent<CookingStation>().m_conversion)
        Console.WriteLine($"Cooking on {station}: {conversion.m_from.gameObject.name} -> {conversion.m_to.gameObject.name} in {conversion.m_cookTime} s");
}

foreach (ZoneSystem.ZoneLocation l in main.GetComponent<ZoneSystem>().m_locations)
{
    Console.WriteLine($"Location {l.m_prefabName}: {l.m_biome}, area {l.m_biomeArea}, forest {l.m_forestTresholdMin}-{l.m_forestTresholdMax}, random rotation {l.m_randomRotation}, " +
        $"snap to water {l.m_snapToWater}, distance {l.m_minDistance}-{l.m_maxDistance}, altitude {l.m_minAltitude}-{l.m_maxAltitude}, " +
        $"{l.m_minDistanceFromSimilar} from its group, count {l.m_quantity}, unique {l.m_unique}, icon always {l.m_iconAlways}");
}
foreach (Minimap.LocationSpriteData icon in main.GetComponent<Minimap>().m_locationIcons)
    Console.WriteLine($"Map icon of {icon.m_name}: {icon.m_icon.texture.name}, {icon.m_icon.texture.bytes.Length} bytes");

// Of the vanilla items, only the hammer gets a PieceTable from StartScene; the others have
// m_buildPieces null.
foreach (GameObject prefab in ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces)
{
    Piece piece = prefab.GetComponent<Piece>();
    string resources = string.Join(", ", piece.m_resources.Select(r => $"{r.m_resItem.gameObject.name} {r.m_amount}{(r.m_recover ? "" : " (not recovered)")}"));
    Console.WriteLine($"Hammer piece {prefab.name}: {L(piece.m_name)} ({L(piece.m_description)}), {piece.m_category}, at {piece.m_craftingStation.gameObject.name}, needs {resources}");
}

Console.WriteLine("Press Enter to quit.");
Console.ReadLine();
// Sent by hand, since nothing else here sends it; it runs OnDestroy on each component of the
// plugin's object that has one.
plugin.gameObject.SendMessage("OnDestroy");
Console.WriteLine($"Saved {plugin.Config.ConfigFilePath}");
