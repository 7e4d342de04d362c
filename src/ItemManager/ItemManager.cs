/*
 * Loads prefabs from asset bundles embedded in the plugin assembly and hands them to the game at
 * startup. LoadPrefab finds an embedded resource by the end of its name, opens it as an
 * AssetBundle once and caches it, so later prefabs from the same bundle reuse it. RegisterPrefab
 * puts each loaded prefab in a list that a Prefix on ZNetScene.Awake appends to the scene's
 * prefabs. Item also queues its prefab for ObjectDB.Awake and points its shared name and
 * description at localization keys. Registration has to happen before those Awake methods run,
 * because the prefixes copy only what the lists hold at that moment.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;
using LocalizationManager;
using ServerSync;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ItemManager
{
	[PublicAPI]
	internal class RequiredResourceList
	{
		public readonly List<Requirement> Requirements = new();
		public bool Free = false;
		/// <summary>
		/// Each overload sets either a fixed amount or a config entry; the other field keeps
		/// Requirement's default, which is amount 1 or a null amountConfig.
		/// </summary>
		public void Add(string itemName, int amount) => Requirements.Add(new Requirement { itemName = itemName, amount = amount });
		public void Add(string itemName, ConfigEntry<int> amountConfig) => Requirements.Add(new Requirement { itemName = itemName, amountConfig = amountConfig });
	}

	[PublicAPI]
	internal class CraftingStationList
	{
		public readonly List<CraftingStationConfig> Stations = new();
		public void Add(CraftingTable table, int level) => Stations.Add(new CraftingStationConfig { Table = table, level = level });
		/// <summary>
		/// The string overload marks the station as CraftingTable.Custom and keeps the name in
		/// custom; the enum overload leaves custom null.
		/// </summary>
		public void Add(string customTable, int level) => Stations.Add(new CraftingStationConfig { Table = CraftingTable.Custom, level = level, custom = customTable });
	}

	[PublicAPI]
	internal class ItemRecipe
	{
		public readonly RequiredResourceList RequiredItems = new();
		public readonly RequiredResourceList RequiredUpgradeItems = new();
		public readonly CraftingStationList Crafting = new();
		public int CraftAmount = 1;
		public ConfigEntryBase RecipeIsActive;
	}

	internal class InternalName : Attribute
	{
		public readonly string internalName;
		/// <summary>
		/// The string is set once in the constructor. Here it is applied to CraftingTable.Workbench
		/// with the value piece_workbench.
		/// </summary>
		public InternalName(string internalName) => this.internalName = internalName;
	}

	[PublicAPI]
	internal class Requirement
	{
		public string itemName = "";
		public int amount = 1;
		public ConfigEntry<int> amountConfig;
	}

	[PublicAPI]
	internal class CraftingStationConfig
	{
		public CraftingTable Table;
		public int level;
		public string custom;
	}

	internal enum CraftingTable
	{
		[InternalName("piece_workbench")] Workbench,
		Custom
	}

	[PublicAPI]
	internal class Item
	{
		public readonly GameObject Prefab;
		public readonly LocalizeKey Name;
		public readonly LocalizeKey Description;

		public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
		{
			// RegisterPrefab queues the prefab for ZNetScene. Adding it to ItemPrefabs as well is
			// what puts it into ObjectDB's items too.
			Prefab = PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
			PrefabManager.ItemPrefabs.Add(Prefab);
			// The prefab must carry an ItemDrop component, or GetComponent returns null and this
			// line throws.
			ItemDrop.ItemData.SharedData shared = Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
			// The assignment writes the key into the shared item data and passes the same string
			// to LocalizeKey. For prefabName HandfulCorn the keys are $item_HandfulCorn and
			// $item_HandfulCorn_description.
			Name = new LocalizeKey(shared.m_name = "$item_" + prefabName);
			Description = new LocalizeKey(shared.m_description = "$item_" + prefabName + "_description");
		}
	}

	[PublicAPI]
	internal static class PrefabManager
	{
		/// <summary>
		/// Keyed by folderName.assetBundleFileName, so each embedded bundle is loaded once however
		/// many prefabs come from it.
		/// </summary>
		private static readonly Dictionary<string, AssetBundle> bundles = new();
		private static readonly List<GameObject> prefabs = new();
		/// <summary>
		/// Items go into both this list and prefabs. Plain prefabs go only into prefabs.
		/// </summary>
		internal static readonly List<GameObject> ItemPrefabs = new();

		/// <summary>
		/// Reads a file embedded in the plugin, named by the end of its resource name.
		/// </summary>
		internal static Stream ReadEmbeddedFile(string fileName)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Single throws when no resource name ends with fileName, and also when more than one
			// does, so the suffix must be unique among the assembly's resources.
			return assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().Single(name => name.EndsWith(fileName)));
		}

		/// <summary>
		/// Loads a prefab from the embedded bundle folderName/assetBundleFileName, reading the bundle once.
		/// </summary>
		internal static GameObject LoadPrefab(string assetBundleFileName, string prefabName, string folderName = "assets")
		{
			// Embedded resource names separate folders with dots. Folder assets and bundle
			// thefarmer therefore give assets.thefarmer.
			string bundleName = folderName + "." + assetBundleFileName;
			if (!bundles.TryGetValue(bundleName, out AssetBundle assets))
			{
				using Stream stream = ReadEmbeddedFile(bundleName);
				// The stream is disposed when the using block ends, after LoadFromStream has read
				// it. The bundle itself stays loaded in the cache.
				bundles[bundleName] = assets = AssetBundle.LoadFromStream(stream);
			}
			// LoadAsset returns null when the bundle holds no GameObject of that name.
			return assets.LoadAsset<GameObject>(prefabName);
		}

		/// <summary>
		/// The prefab joins ZNetScene's prefabs when the scene wakes.
		/// </summary>
		public static GameObject RegisterPrefab(string assetBundleFileName, string prefabName, string folderName = "assets")
		{
			GameObject prefab = LoadPrefab(assetBundleFileName, prefabName, folderName);
			prefabs.Add(prefab);
			return prefab;
		}

		[HarmonyPatch(typeof(ZNetScene), "Awake")]
		private static class AddPrefabs
		{
			/// <summary>
			/// As a Prefix this runs before the original Awake body, so the scene's own setup
			/// already sees the appended prefabs.
			/// </summary>
			private static void Prefix(ZNetScene __instance) => __instance.m_prefabs.AddRange(prefabs);
		}

		[HarmonyPatch(typeof(ObjectDB), "Awake")]
		private static class AddItems
		{
			private static void Prefix(ObjectDB __instance) => __instance.m_items.AddRange(ItemPrefabs);
		}
	}
}
