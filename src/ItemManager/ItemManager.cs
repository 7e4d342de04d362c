using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;
using LocalizationManager;
using ServerSync;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ItemManager
{
	[PublicAPI]
	internal class RequiredResourceList
	{
		public readonly List<Requirement> Requirements = new();
		/// <summary>
		/// With Free true, the recipe asks for nothing even if Requirements holds entries.
		/// </summary>
		public bool Free = false;
		public void Add(string itemName, int amount) => Requirements.Add(new Requirement { itemName = itemName, amount = amount });
		/// <summary>
		/// The amount is read from a config entry, so a synced setting can change the cost.
		/// </summary>
		public void Add(string itemName, ConfigEntry<int> amountConfig) => Requirements.Add(new Requirement { itemName = itemName, amountConfig = amountConfig });
	}

	[PublicAPI]
	internal class CraftingStationList
	{
		public readonly List<CraftingStationConfig> Stations = new();
		public void Add(CraftingTable table, int level) => Stations.Add(new CraftingStationConfig { Table = table, level = level });
		/// <summary>
		/// A custom table is named by string, and Table is set to Custom so the name is used in
		/// place of a built-in station.
		/// </summary>
		public void Add(string customTable, int level) => Stations.Add(new CraftingStationConfig { Table = CraftingTable.Custom, level = level, custom = customTable });
	}

	[PublicAPI]
	internal class ItemRecipe
	{
		public readonly RequiredResourceList RequiredItems = new();
		public readonly RequiredResourceList RequiredUpgradeItems = new();
		public readonly CraftingStationList Crafting = new();
		/// <summary>
		/// How many items one craft gives; the default is 1.
		/// </summary>
		public int CraftAmount = 1;
		public ConfigEntryBase RecipeIsActive;
	}

	/// <summary>
	/// Marks a member with the name the game uses internally, which may differ from the C# member
	/// name.
	/// </summary>
	internal class InternalName : Attribute
	{
		public readonly string internalName;
		public InternalName(string internalName) => this.internalName = internalName;
	}
}
