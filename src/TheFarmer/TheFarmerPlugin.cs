/*
 * Registers a set of farm content with the game when the plugin wakes: one map location, eleven
 * creatures, plain prefabs, items and three build pieces, each named from the thefarmer bundle in
 * the assets folder. Prefabs and items go through PrefabManager, whose Harmony prefixes inject
 * them into ZNetScene and ObjectDB. Pairs of raw and cooked meat are kept in a static dictionary
 * that a postfix on ZNetScene.Awake turns into cooking station conversions, after those prefixes
 * have run. Config entries are bound through a helper that also registers them with ServerSync,
 * and a file watcher reloads the config file when it changes on disk. Awake, including PatchAll,
 * must finish before the game's ZNetScene wakes.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;
using ServerSync;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CreatureManager;
using ItemManager;
using LocationManager;
using BepInEx.Logging;
using Logger = BepInEx.Logging.Logger;

namespace TheFarmer
{
    /// <summary>
    /// BepInEx creates this component from the GUID, name and version in the attribute and then
    /// calls Awake, where all registration happens.
    /// </summary>
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class TheFarmerPlugin : BaseUnityPlugin
    {
        internal const string ModName = "TheFarmer";
        internal const string ModVersion = "0.1.1";
        internal const string Author = "quaririx";
        /// <summary>
        /// Author and ModName are joined by a dot. The same string is the Harmony id and the
        /// ConfigSync id. BepInEx names a plugin's config file after its GUID, so it also gives the
        /// file name the watcher looks for.
        /// </summary>
        private const string ModGUID = Author + "." + ModName;
        private static string ConfigFileName = ModGUID + ".cfg";
        /// <summary>
        /// ReadConfigValues checks this absolute path before reloading. The watcher itself matches
        /// only on ConfigFileName.
        /// </summary>
        private static string ConfigFileFullPath = BepInEx.Paths.ConfigPath + Path.DirectorySeparatorChar + ConfigFileName;

        public static GameObject farmer;

        /// <summary>
        /// Maps each raw meat prefab to its cooked prefab. Awake fills it and the ZNetScene postfix
        /// reads it, looking up both sides by GameObject name. Dictionary.Add throws if the same
        /// raw prefab is added twice.
        /// </summary>
        private static Dictionary<GameObject,GameObject> carnes = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// A log source named after ModName, used for the config reload messages.
        /// </summary>
        public static readonly ManualLogSource FarmLogger = Logger.CreateLogSource(ModName);

        /// <summary>
        /// CurrentVersion and MinimumRequiredVersion are both ModVersion, so ConfigSync is given no
        /// older version to accept.
        /// </summary>
        private static readonly ConfigSync ConfigSync = new ConfigSync(ModGUID)
        {
            DisplayName = ModName, CurrentVersion = ModVersion, MinimumRequiredVersion = ModVersion
        };

        private class ConfigurationManagerAttributes
        {
            /// <summary>
            /// [UsedImplicitly] tells JetBrains analysis that Browsable is read without a visible
            /// reference in code. It defaults to false.
            /// </summary>
            [UsedImplicitly] public bool? Browsable = false;
        }

        private readonly Harmony _harmony = new(ModGUID);
        /// <summary>
        /// Assigned at the start of Awake; null! only suppresses the nullable warning until then.
        /// </summary>
        private static ConfigEntry<bool> _serverConfigLocked = null!;
        // Held so the watcher is not collected while the plugin runs.
        private FileSystemWatcher _watcher = null!;

        public void Awake()
        {

            // Bound through config(), so the entry is also added to ConfigSync as a synced setting
            // and its description gains the [Synced with Server] suffix.
            _serverConfigLocked = config("General", "Force Server Config", true, "Force Server Config");

            // Beyond the ordinary registration that config() already did, the entry is also handed
            // to ConfigSync as its locking entry.
            ConfigSync.AddLockingConfigEntry(_serverConfigLocked);

            // The object initializer sets every property right after the constructor runs. The
            // location asks for a single unique placement in the Meadows, with spawn distance 400
            // to 1400 and altitude 5 to 100.
            Location Farmer = new Location("thefarmer", "FarmerSpawn", "assets")
            {
                MapIcon = "IcoTheFarmer.png",
                ShowMapIcon = ShowIcon.Always,
                Biome = Heightmap.Biome.Meadows,
                SpawnArea = Heightmap.BiomeArea.Everything,
                ForestThreshold = new LocationManager.Range(0f, 1.2f),
                Rotation = LocationManager.Rotation.Random,
                SnapToWater = false,
                SpawnDistance = new LocationManager.Range(400f, 1400f),
                SpawnAltitude = new LocationManager.Range(5f, 100f),
                MinimumDistanceFromGroup = 250,
                Count = 1,
                Unique = true
            };

            // creatures
            Creature Sheep = new("thefarmer", "FarmSheep", "assets");
            {
                // The braces after the constructor form an ordinary block, not an object
                // initializer, so each line sets a property on the Sheep that already exists.
                // Every creature below follows the same pattern with the same spawn settings. They
                // differ only in prefab, names, food and drops.
                Sheep.Biome = Heightmap.Biome.Meadows;
                Sheep.GroupSize = new(1, 1);
                // FoodItems is one comma-separated string of item prefab names. All the animals
                // share these six, except the dog, which gets a meat list.
                Sheep.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Sheep.CheckSpawnInterval = 600;
                Sheep.SpawnChance = 0;
                Sheep.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Sheep.Maximum = 1;
                Sheep.ConfigurationEnabled = true;
                Sheep.CanSpawn = false;
                Sheep.CanHaveStars = false;

                // Localize returns an object whose language methods chain, each adding one display
                // name for the creature.
                Sheep.Localize()
                    .English("Farm Sheep")
                    .German("Schafe auf dem Bauernhof")
                    .French("Moutons de ferme")
                    .Russian("Фермерские овцы")
                    .Portuguese_Brazilian("Ovelha da fazenda");

                // Drops is indexed by item prefab name. HideSheep and FarmMeat are created as
                // Items later in this same Awake, and the names must match those prefab names
                // exactly.
                Sheep.Drops["HideSheep"].Amount = new(1, 1);
                Sheep.Drops["HideSheep"].DropChance = 100;
                Sheep.Drops["FarmMeat"].Amount = new(1, 1);
                Sheep.Drops["FarmMeat"].DropChance = 100;
            }

            Creature Cow = new("thefarmer", "FarmCow", "assets");
            {
                Cow.Biome = Heightmap.Biome.Meadows;
                Cow.GroupSize = new(1, 1);
                Cow.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Cow.CheckSpawnInterval = 600;
                Cow.SpawnChance = 0;
                Cow.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Cow.Maximum = 1;
                Cow.ConfigurationEnabled = true;
                Cow.CanSpawn = false;
                Cow.CanHaveStars = false;

                Cow.Localize()
                    .English("Farm Cow")
                    .German("Bauernhof-Kuh")
                    .French("Vache de ferme")
                    .Russian("Фермерская корова")
                    .Portuguese_Brazilian("Vaca da fazenda");

                Cow.Drops["HideCow"].Amount = new(1, 1);
                Cow.Drops["HideCow"].DropChance = 100;
                // Cow is the only creature whose FarmMeat amount is the pair (1, 2) rather than
                // (1, 1).
                Cow.Drops["FarmMeat"].Amount = new(1, 2);
                Cow.Drops["FarmMeat"].DropChance = 100;
            }

            Creature Goose = new("thefarmer", "FarmGoose", "assets");
            {
                Goose.Biome = Heightmap.Biome.Meadows;
                Goose.GroupSize = new(1, 1);
                Goose.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Goose.CheckSpawnInterval = 600;
                Goose.SpawnChance = 0;
                Goose.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Goose.Maximum = 1;
                Goose.ConfigurationEnabled = true;
                Goose.CanSpawn = false;
                Goose.CanHaveStars = false;

                Goose.Localize()
                    .English("Farm Goose")
                    .German("Bauernhof Gans")
                    .French("Oie de la ferme")
                    .Russian("Rусь на ферме")
                    .Portuguese_Brazilian("Ganso da fazenda");

                Goose.Drops["Feathers"].Amount = new(3, 3);
                Goose.Drops["Feathers"].DropChance = 100;

                // PoultryMeat is the raw half of the first pair stored in carnes, so what the
                // goose drops can be cooked through the conversion added by the postfix.
                Goose.Drops["PoultryMeat"].Amount = new(1, 1);
                Goose.Drops["PoultryMeat"].DropChance = 100;
            }

            Creature Chicken = new("thefarmer", "Chicken_v1", "assets");
            {
                Chicken.Biome = Heightmap.Biome.Meadows;
                Chicken.GroupSize = new(1, 1);
                Chicken.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Chicken.CheckSpawnInterval = 600;
                Chicken.SpawnChance = 0;
                Chicken.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Chicken.Maximum = 1;
                Chicken.ConfigurationEnabled = true;
                Chicken.CanSpawn = false;
                Chicken.CanHaveStars = false;

                Chicken.Localize()
                    .English("Farm Chicken")
                    .German("Huhn vom Bauernhof")
                    .French("Poulet Fermier")
                    .Russian("Фермерская курица")
                    .Portuguese_Brazilian("Galinha Caipira");

                Chicken.Drops["Feathers"].Amount = new(3, 3);
                Chicken.Drops["Feathers"].DropChance = 100;

                Chicken.Drops["PoultryMeat"].Amount = new(1, 1);
                Chicken.Drops["PoultryMeat"].DropChance = 100;
            }

            // Chicken_v1, Chicken_v2 and Chicken_v3 are three separate creatures with identical
            // settings and the same display name, Farm Chicken.
            Creature Chicken1 = new("thefarmer", "Chicken_v2", "assets");
            {
                Chicken1.Biome = Heightmap.Biome.Meadows;
                Chicken1.GroupSize = new(1, 1);
                Chicken1.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Chicken1.CheckSpawnInterval = 600;
                Chicken1.SpawnChance = 0;
                Chicken1.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Chicken1.Maximum = 1;
                Chicken1.ConfigurationEnabled = true;
                Chicken1.CanSpawn = false;
                Chicken1.CanHaveStars = false;

                Chicken1.Localize()
                    .English("Farm Chicken")
                    .German("Huhn vom Bauernhof")
                    .French("Poulet Fermier")
                    .Russian("Фермерская курица")
                    .Portuguese_Brazilian("Galinha Caipira");

                Chicken1.Drops["Feathers"].Amount = new(3, 3);
                Chicken1.Drops["Feathers"].DropChance = 100;

                Chicken1.Drops["PoultryMeat"].Amount = new(1, 1);
                Chicken1.Drops["PoultryMeat"].DropChance = 100;
            }

            Creature Chicken2 = new("thefarmer", "Chicken_v3", "assets");
            {
                Chicken2.Biome = Heightmap.Biome.Meadows;
                Chicken2.GroupSize = new(1, 1);
                Chicken2.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Chicken2.CheckSpawnInterval = 600;
                Chicken2.SpawnChance = 0;
                Chicken2.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Chicken2.Maximum = 1;
                Chicken2.ConfigurationEnabled = true;
                Chicken2.CanSpawn = false;
                Chicken2.CanHaveStars = false;

                Chicken2.Localize()
                    .English("Farm Chicken")
                    .German("Huhn vom Bauernhof")
                    .French("Poulet Fermier")
                    .Russian("Фермерская курица")
                    .Portuguese_Brazilian("Galinha Caipira");

                Chicken2.Drops["Feathers"].Amount = new(3, 3);
                Chicken2.Drops["Feathers"].DropChance = 100;

                Chicken2.Drops["PoultryMeat"].Amount = new(1, 1);
                Chicken2.Drops["PoultryMeat"].DropChance = 100;
            }

            Creature Rabbit = new("thefarmer", "FarmRabbit", "assets");
            {
                Rabbit.Biome = Heightmap.Biome.Meadows;
                Rabbit.GroupSize = new(1, 1);
                Rabbit.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Rabbit.CheckSpawnInterval = 600;
                Rabbit.SpawnChance = 0;
                Rabbit.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Rabbit.Maximum = 1;
                Rabbit.ConfigurationEnabled = true;
                Rabbit.CanSpawn = false;
                Rabbit.CanHaveStars = false;

                Rabbit.Localize()
                    .English("Farm Rabbit")
                    .German("Kaninchen auf dem Bauernhof")
                    .French("Lapin de ferme")
                    .Russian("Фермерский кролик")
                    .Portuguese_Brazilian("Coelho da Fazenda");

                // Rabbit and Donkey each have a single drop entry. RabbitMeat is the raw half of
                // the third carnes pair.
                Rabbit.Drops["RabbitMeat"].Amount = new(1, 1);
                Rabbit.Drops["RabbitMeat"].DropChance = 100;
            }

            Creature Goat = new("thefarmer", "FarmGoat", "assets");
            {
                Goat.Biome = Heightmap.Biome.Meadows;
                Goat.GroupSize = new(1, 1);
                Goat.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Goat.CheckSpawnInterval = 600;
                Goat.SpawnChance = 0;
                Goat.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Goat.Maximum = 1;
                Goat.ConfigurationEnabled = true;
                Goat.CanSpawn = false;
                Goat.CanHaveStars = false;

                Goat.Localize()
                    .English("Farm Goat")
                    .German("Bauernhof Ziege")
                    .French("Chèvre de ferme")
                    .Russian("Фермерская коза")
                    .Portuguese_Brazilian("Bode da Fazenda");


                Goat.Drops["FarmMeat"].Amount = new(1, 1);
                Goat.Drops["FarmMeat"].DropChance = 100;

                Goat.Drops["HideGoat"].Amount = new(1, 1);
                Goat.Drops["HideGoat"].DropChance = 100;
            }

            Creature Donkey = new("thefarmer", "FarmDonkey", "assets");
            {
                Donkey.Biome = Heightmap.Biome.Meadows;
                Donkey.GroupSize = new(1, 1);
                Donkey.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Donkey.CheckSpawnInterval = 600;
                Donkey.SpawnChance = 0;
                Donkey.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Donkey.Maximum = 1;
                Donkey.ConfigurationEnabled = true;
                Donkey.CanSpawn = false;
                Donkey.CanHaveStars = false;

                Donkey.Localize()
                    .English("Farm Donkey")
                    .German("Bauernhof Esel")
                    .French("Âne de fermee")
                    .Russian("Фермерский осел")
                    .Portuguese_Brazilian("Jegue da Fazenda");

                Donkey.Drops["FarmMeat"].Amount = new(1, 1);
                Donkey.Drops["FarmMeat"].DropChance = 100;
            }

            Creature Pig = new("thefarmer", "FarmPig", "assets");
            {
                Pig.Biome = Heightmap.Biome.Meadows;
                Pig.GroupSize = new(1, 1);
                Pig.FoodItems = "Dandelion, Carrot, Blueberries, Mushroom, Raspberry, Turnip";
                Pig.CheckSpawnInterval = 600;
                Pig.SpawnChance = 0;
                Pig.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Pig.Maximum = 1;
                Pig.ConfigurationEnabled = true;
                Pig.CanSpawn = false;
                Pig.CanHaveStars = false;

                Pig.Localize()
                    .English("Farm Pig")
                    .German("Bauernhof Schwein")
                    .French("Cochon de ferme")
                    .Russian("Фермерская свинья")
                    .Portuguese_Brazilian("Porco da Fazenda");

                Pig.Drops["FarmMeat"].Amount = new(1, 1);
                Pig.Drops["FarmMeat"].DropChance = 100;
            }

            Creature Sepherd = new("thefarmer", "DogSepherd", "assets");
            {
                Sepherd.Biome = Heightmap.Biome.Meadows;
                Sepherd.GroupSize = new(1, 1);
                // The dog is the only creature fed meat, and its list includes PoultryMeat and
                // RabbitMeat, which are added as items below.
                Sepherd.FoodItems =
                    "RawMeat, DeerMeat, Entrails, ChickenMeat, HareMeat, LoxMeat, PoultryMeat, RabbitMeat, WolfMeat, SerpentMeat, Sausages";
                Sepherd.CheckSpawnInterval = 600;
                Sepherd.SpawnChance = 0;
                Sepherd.SpecificSpawnTime = CreatureManager.SpawnTime.Always;
                Sepherd.Maximum = 1;
                Sepherd.ConfigurationEnabled = true;
                Sepherd.CanSpawn = false;
                Sepherd.CanHaveStars = false;

                Sepherd.Localize()
                    .English("Dog Sepherd")
                    .German("Hund Schäfer")
                    .French("Chien Berger")
                    .Russian("Собака овчарка")
                    .Portuguese_Brazilian("Pastor Alemão");

                Sepherd.Drops["WolfMeat"].Amount = new (1, 1);
                Sepherd.Drops["WolfMeat"].DropChance = 100;
            }

            // Section from new Items
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "TF_Chick", "assets");
            // Like the call just above, these prefabs are only queued for ZNetScene through
            // RegisterPrefab. Unlike the Items below, they are not added to ObjectDB's items. The
            // first PrefabManager call loads the assets.thefarmer bundle unless it is already
            // cached, and every later PrefabManager call in Awake reuses it.
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "Calf", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittleDonkey", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittleGoose", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittleGoat", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittlePig", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "Littlerabbit", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittleSheep", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittleSepherd", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "DS_Attack1", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "DS_Attack2", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "DS_Attack3", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "DogSepherdRAG", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "LittleSepherdRAG", "assets");
            ItemManager.PrefabManager.RegisterPrefab("thefarmer", "FarmMilk", "assets");


            // Each Item loads its prefab, queues it for both ZNetScene and ObjectDB, and sets the
            // shared name to $item_ plus the prefab name, so HandfulCorn becomes
            // $item_HandfulCorn. The English and Portuguese texts are attached to those keys.
            Item Corn = new Item("thefarmer", "HandfulCorn", "assets");
            Corn.Name.Portuguese_Brazilian("Mão de milho");
            Corn.Name.English("Handful Corn");
            Corn.Description.Portuguese_Brazilian("Alimente sua vaca leiteira com milho para que ela produza leite.");
            Corn.Description.English("Feed your Milch-Cow with corn so that she produces milk.");

            Item ChickenEgg = new Item("thefarmer", "TF_ChickenEgg", "assets");
            ChickenEgg.Name.Portuguese_Brazilian("Ovo de Galinha");
            ChickenEgg.Name.English("Chicken Egg");
            ChickenEgg.Description.Portuguese_Brazilian("Aqueça e proteja para ele chocar.");
            ChickenEgg.Description.English("Warm and protect for him to hatch.");

            Item GooseEgg = new Item("thefarmer", "TF_GooseEgg", "assets");
            GooseEgg.Name.Portuguese_Brazilian("Ovo de Ganso.");
            GooseEgg.Name.English("Goose Egg");
            GooseEgg.Description.Portuguese_Brazilian("Aqueça e proteja para ele chocar.");
            GooseEgg.Description.English("Warm and protect for him to hatch.");

            // The hide items carry only English texts. Their prefab names are the strings used in
            // the creature drops above and in the rug recipes below.
            Item HideCow = new Item("thefarmer", "HideCow", "assets");
            HideCow.Name.English("Hide Cow");
            HideCow.Description.English("Hide Cow");

            Item HideSheep = new Item("thefarmer", "HideSheep", "assets");
            HideSheep.Name.English("Hide Sheep");
            HideSheep.Description.English("Hide Sheep");

            Item HideGoat = new Item("thefarmer", "HideGoat", "assets");
            HideGoat.Name.English("Hide Goat");
            HideGoat.Description.English("Hide Goat");

            Item FarmChickenCage = new Item("thefarmer", "TF_ChickenCage", "assets");
            FarmChickenCage.Name.Portuguese_Brazilian("Galinha caipira");
            FarmChickenCage.Name.English("Farm Chicken");
            FarmChickenCage.Description.Portuguese_Brazilian("Galinha caipira");
            FarmChickenCage.Description.English("Farm Chicken");

            // TF_CowCage is the prefab name that the MilchCow recipe below requires, so renaming
            // it here means changing that recipe too.
            Item FarmCowCage = new Item("thefarmer", "TF_CowCage", "assets");
            FarmCowCage.Name.Portuguese_Brazilian("Vaca da Fazenda");
            FarmCowCage.Name.English("Farm Cow");
            FarmCowCage.Description.Portuguese_Brazilian("Vaca da Fazenda");
            FarmCowCage.Description.English("Farm Cow");

            Item FarmDogSepherdCage = new Item("thefarmer", "TF_DogSepherdCage", "assets");
            FarmDogSepherdCage.Name.Portuguese_Brazilian("Pastor Alemão");
            FarmDogSepherdCage.Name.English("Dog Sepherd");
            FarmDogSepherdCage.Description.Portuguese_Brazilian("Pastor Alemão");
            FarmDogSepherdCage.Description.English("Dog Sepherd");

            Item FarmDonkeyCage = new Item("thefarmer", "TF_DonkeyCage", "assets");
            FarmDonkeyCage.Name.Portuguese_Brazilian("Petista");
            FarmDonkeyCage.Name.English("Farm Donkey");
            FarmDonkeyCage.Description.Portuguese_Brazilian("Petista");
            FarmDonkeyCage.Description.English("Farm Donkey");

            Item FarmGoatCage = new Item("thefarmer", "TF_GoatCage", "assets");
            FarmGoatCage.Name.Portuguese_Brazilian("Bode");
            FarmGoatCage.Name.English("Farm Goat");
            FarmGoatCage.Description.Portuguese_Brazilian("Bode");
            FarmGoatCage.Description.English("Farm Goat");

            Item FarmGooseCage = new Item("thefarmer", "TF_GooseCage", "assets");
            FarmGooseCage.Name.Portuguese_Brazilian("Ganso");
            FarmGooseCage.Name.English("Farm Goose");
            FarmGooseCage.Description.Portuguese_Brazilian("Ganso");
            FarmGooseCage.Description.English("Farm Goose");

            Item FarmRabbitCage = new Item("thefarmer", "TF_RabbitCage", "assets");
            FarmRabbitCage.Name.Portuguese_Brazilian("Coelho");
            FarmRabbitCage.Name.English("Farm Rabbit");
            FarmRabbitCage.Description.Portuguese_Brazilian("Coelho");
            FarmRabbitCage.Description.English("Farm Rabbit");

            Item FarmSheepCage = new Item("thefarmer", "TF_SheepCage", "assets");
            FarmSheepCage.Name.Portuguese_Brazilian("Ovelha");
            FarmSheepCage.Name.English("Farm Sheep");
            FarmSheepCage.Description.Portuguese_Brazilian("Ovelha");
            FarmSheepCage.Description.English("Farm Sheep");

            Item FarmPigCage = new Item("thefarmer", "TF_PigCage", "assets");
            FarmPigCage.Name.Portuguese_Brazilian("Porco");
            FarmPigCage.Name.English("Farm Pig");
            FarmPigCage.Description.Portuguese_Brazilian("Porco");
            FarmPigCage.Description.English("Farm Pig");

            // The raw and cooked prefabs of each meat are created as Items so their Prefab objects
            // can be paired in carnes below.
            Item PoultryMeatBase = new Item("thefarmer", "PoultryMeat", "assets");
            PoultryMeatBase.Name.English("Poultry Meat");
            PoultryMeatBase.Description.English("Poultry Meat");

            Item PoultryMeatCook = new Item("thefarmer", "PoultryMeatCook", "assets");
            PoultryMeatCook.Name.English("Poultry Roast");
            PoultryMeatCook.Description.English("Poultry Roast");

            Item FarmMeatBase = new Item("thefarmer", "FarmMeat", "assets");
            FarmMeatBase.Name.English("Farm Meat");
            FarmMeatBase.Description.English("Farm Meat");

            Item FarmMeatCook = new Item("thefarmer", "FarmMeatCoock", "assets");
            FarmMeatCook.Name.English("Farm Meat Coock");
            FarmMeatCook.Description.English("A nice roast of meat");

            Item RabbitMeatBase = new Item("thefarmer", "RabbitMeat", "assets");
            RabbitMeatBase.Name.English("Rabbit Meat");
            RabbitMeatBase.Description.English("Rabbit Meat");

            Item RabbitMeatCook = new Item("thefarmer", "RabbitMeatCoocked", "assets");
            RabbitMeatCook.Name.English("Rabbit Meat Coocked");

            RabbitMeatCook.Description.English("A delicious rabbit roast");

            // Three pairs: PoultryMeat to PoultryMeatCook, FarmMeat to FarmMeatCoock, and
            // RabbitMeat to RabbitMeatCoocked. The postfix adds every pair to both cooking
            // stations, which makes six conversions each time it runs.
            carnes.Add(PoultryMeatBase.Prefab, PoultryMeatCook.Prefab);
            carnes.Add(FarmMeatBase.Prefab, FarmMeatCook.Prefab);
            carnes.Add(RabbitMeatBase.Prefab, RabbitMeatCook.Prefab);

            // The PieceManager prefix is needed on CraftingTable because the imported ItemManager
            // namespace declares its own CraftingTable enum. Each piece needs a Workbench and sits
            // in the Misc category.
            PieceManager.BuildPiece MilchCow = new PieceManager.BuildPiece("thefarmer", "MilchCow", "assets");
            MilchCow.Category.Add(PieceManager.BuildPieceCategory.Misc);
            MilchCow.Crafting.Set(PieceManager.CraftingTable.Workbench);
            MilchCow.Name.English("Milch-Cow");
            MilchCow.Name.Portuguese_Brazilian("Vaca Leiteira");
            MilchCow.Description.Portuguese_Brazilian("Vaca leiteira, alimente com milho para que ela produza leite");
            MilchCow.Description.English("Milch-Cow, feed corn to make milk");
            // TF_CowCage and HandfulCorn are the Items created above, so these strings must stay
            // in step with those prefab names.
            MilchCow.RequiredItems.Add("TF_CowCage", 1, true);
            MilchCow.RequiredItems.Add("HandfulCorn", 1, true);
            MilchCow.RequiredItems.Add("Wood", 25, true);

            PieceManager.BuildPiece RugCow = new PieceManager.BuildPiece("thefarmer", "RugCow", "assets");
            RugCow.Category.Add(PieceManager.BuildPieceCategory.Misc);
            RugCow.Crafting.Set(PieceManager.CraftingTable.Workbench);
            RugCow.Name.English("Farm Rug cow");
            RugCow.Name.Portuguese_Brazilian("Tapete de pele de vaca");
            RugCow.Description.Portuguese_Brazilian("Tapete de pele de vaca");
            RugCow.Description.English("Farm Rug cow");
            // Each rug takes five hides of its matching kind.
            RugCow.RequiredItems.Add("HideCow", 5, true);

            PieceManager.BuildPiece RugSheep = new PieceManager.BuildPiece("thefarmer", "RugSheep", "assets");
            RugSheep.Category.Add(PieceManager.BuildPieceCategory.Misc);
            RugSheep.Crafting.Set(PieceManager.CraftingTable.Workbench);
            RugSheep.Name.English("Farm Rug Sheep");
            RugSheep.Name.Portuguese_Brazilian("Tapete de lã de Ovelha");
            RugSheep.Description.Portuguese_Brazilian("Tapete de lã de Ovelha");
            RugSheep.Description.English("Farm Rug Sheep");
            RugSheep.RequiredItems.Add("HideSheep", 5, true);

            PieceManager.BuildPiece RugGoat = new PieceManager.BuildPiece("thefarmer", "RugGoat", "assets");
            RugGoat.Category.Add(PieceManager.BuildPieceCategory.Misc);
            RugGoat.Crafting.Set(PieceManager.CraftingTable.Workbench);
            RugGoat.Name.English("Farm Rug Goat");
            RugGoat.Name.Portuguese_Brazilian("Tapete de pele de Cabra");
            RugGoat.Description.Portuguese_Brazilian("Tapete de pele de Cabra");
            RugGoat.Description.English("Farm Rug Goatcow");
            RugGoat.RequiredItems.Add("HideGoat", 5, true);

            // The watcher and PatchAll come last. PatchAll with no arguments applies every
            // [HarmonyPatch] class in this assembly, including PrefabManager's prefixes and the
            // cooking postfix, after all registrations above are in place.
            SetupWatcher();
            _harmony.PatchAll();
        }

        private void OnDestroy()
        {
            // Writes the current config values back to the plugin's file when the component is
            // destroyed.
            Config.Save();
        }
        private void SetupWatcher()
        {
            // Watches BepInEx's config folder for files named ConfigFileName. With
            // IncludeSubdirectories set, a file of the same name in a subfolder also raises
            // events, but ReadConfigValues checks only the top-level path.
            FileSystemWatcher watcher = new FileSystemWatcher(BepInEx.Paths.ConfigPath, ConfigFileName);
            watcher.Changed += ReadConfigValues;
            watcher.Created += ReadConfigValues;
            // Renamed passes RenamedEventArgs, which derives from FileSystemEventArgs, so one
            // handler serves all three events.
            watcher.Renamed += ReadConfigValues;
            watcher.IncludeSubdirectories = true;
            // Events are dispatched through BepInEx's ThreadingHelper object instead of arriving
            // on the watcher's own threads, so Config.Reload runs where that object invokes it.
            watcher.SynchronizingObject = BepInEx.ThreadingHelper.SynchronizingObject;
            watcher.EnableRaisingEvents = true;
            _watcher = watcher;
        }

        private void ReadConfigValues(object sender, FileSystemEventArgs e)
        {
            // An event can fire while the file is not at ConfigFileFullPath, for example after a
            // rename away; in that case nothing is reloaded.
            if (!File.Exists(ConfigFileFullPath)) return;
            try
            {
                FarmLogger.LogDebug("ReadConfigValues called");
                // Reload rereads the bound entries from the file. Any exception it throws is
                // caught and reported through the two error lines below instead of propagating.
                Config.Reload();
            }
            catch
            {
                FarmLogger.LogError($"There was an issue loading your {ConfigFileName}");
                FarmLogger.LogError("Please check your config entries for spelling and format!");
            }
        }

        // Basic stuff
        ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedSetting = true)
        {
            // Appends a sync marker to the description text, so Force Server Config becomes Force
            // Server Config [Synced with Server]. The acceptable values and tags are carried over
            // unchanged.
            ConfigDescription extendedDescription =
                new(
                    description.Description +
                    (synchronizedSetting ? " [Synced with Server]" : " [Not Synced with Server]"),
                    description.AcceptableValues, description.Tags);
            // Bind creates the entry under group and name. It takes the value from the file when
            // one is present and otherwise uses the given default.
            ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);

            SyncedConfigEntry<T> syncedConfigEntry = ConfigSync.AddConfigEntry(configEntry);
            // Every entry is added to ConfigSync; synchronizedSetting only controls the
            // SynchronizedConfig flag on the synced wrapper.
            syncedConfigEntry.SynchronizedConfig = synchronizedSetting;

            return configEntry;
        }
        /// <summary>
        /// The string overload wraps the text in a ConfigDescription with no acceptable values or
        /// tags, then defers to the overload above.
        /// </summary>
        ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true) => config(group, name, value, new ConfigDescription(description), synchronizedSetting);

        // Get ZDO
        private static int GetZDO(int prefabHash)
        {
            // Counts the ZDOs whose prefab hash equals prefabHash by walking every sector list in
            // ZDOMan.instance, which must already be set. Null sector lists are skipped.
            int num = 0;
            foreach (List<ZDO> zdos in ZDOMan.instance.m_objectsBySector)
            {
                // A sector with no list contributes nothing, so skipping it keeps the inner loop
                // from dereferencing null.
                if (zdos == null)
                {
                    continue;
                }
                for (int i = 0; i < zdos.Count; i++)
                {
                    ZDO zdo = zdos[i];
                    if (zdo.GetPrefab() == prefabHash)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        // Get Prefab Count 
        private static int GetPrefabCount(int prefabHash)
        {
            // Uses the same walk and gives the same count as GetZDO. For example, sector lists
            // holding 2, none and 1 matching ZDOs return 3.
            int num = 0;
            foreach (List<ZDO> zdos in ZDOMan.instance.m_objectsBySector)
            {
                if (zdos == null)
                {
                    continue;
                }
                for (int i = 0; i < zdos.Count; i++)
                {
                    ZDO zdo = zdos[i];
                    if (zdo.GetPrefab() == prefabHash)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class TheFarmerZNetScene_AwakePost_Patch
        {
            [HarmonyPostfix]
            private static void Postfix(ZNetScene __instance)
            {
                // Returns before any lookup when the instance or its prefab list is missing or
                // empty, so the cooking stations are never looked up in that case.
                if (__instance == null || __instance.m_prefabs == null || __instance.m_prefabs.Count <= 0)
                    return;

                // get cooking staions
                CookingStation cookingStation = __instance.GetPrefab("piece_cookingstation")
                    .GetComponent<CookingStation>();
                // Both stations are fetched by prefab name from this scene. If either prefab is
                // missing, GetPrefab gives null and GetComponent throws.
                CookingStation ironCookingStation = __instance.GetPrefab("piece_cookingstation_iron")
                    .GetComponent<CookingStation>();

                // The postfix runs after the original Awake and after PrefabManager's prefix on
                // the same method, so the raw and cooked prefabs queued there can be found by
                // name. Each pair becomes a conversion with cook time 25f on piece_cookingstation.
                foreach (KeyValuePair<GameObject, GameObject> meat in carnes)
                {
                    // simple way - no codition to fullfill
                    cookingStation.m_conversion.Add(new CookingStation.ItemConversion
                    {
                        m_cookTime = 25f,
                        m_from = __instance.GetPrefab(meat.Key.name).GetComponent<ItemDrop>(),
                        m_to = __instance.GetPrefab(meat.Value.name).GetComponent<ItemDrop>()
                    });
                    // The iron station gets a matching entry built from its own lookups, so both
                    // stations list every pair in carnes with the same cook time.
                    ironCookingStation.m_conversion.Add(new CookingStation.ItemConversion
                    {
                        m_cookTime = 25f,
                        m_from = __instance.GetPrefab(meat.Key.name).GetComponent<ItemDrop>(),
                        m_to = __instance.GetPrefab(meat.Value.name).GetComponent<ItemDrop>()
                    });
                }
            }
        }
    }
}
