// Replacement for the PieceManager library, compiled into the plugin: build pieces from the plugin's
// bundle join the scene and the hammer, with their category, crafting station and requirements.
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;
using ItemManager;
using LocalizationManager;
using UnityEngine;

namespace PieceManager
{
    public enum BuildPieceCategory { Misc }

    public enum CraftingTable
    {
        [InternalName("piece_workbench")] Workbench
    }

    public class CategoryList
    {
        internal BuildPieceCategory category;
        /// <summary>
        /// Only the last category added is kept here, whereas the PieceManager library collects
        /// every category that is added.
        /// </summary>
        public void Add(BuildPieceCategory category) => this.category = category;
    }

    public class CraftingStationList
    {
        internal CraftingTable table;
        public void Set(CraftingTable table) => this.table = table;
    }

    public class RequiredResourcesList
    {
        internal readonly List<(string item, int amount, bool recover)> requirements = new();
        public void Add(string item, int amount, bool recover) => requirements.Add((item, amount, recover));
    }

    public class BuildPiece
    {
        private static readonly List<BuildPiece> pieces = new();
        private static readonly ManualLogSource logger = BepInEx.Logging.Logger.CreateLogSource(nameof(PieceManager));

        public readonly GameObject Prefab;
        public readonly LocalizeKey Name;
        public readonly LocalizeKey Description;
        public readonly CategoryList Category = new();
        public readonly CraftingStationList Crafting = new();
        public readonly RequiredResourcesList RequiredItems = new();

        public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            Prefab = PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
            Piece piece = Prefab.GetComponent<Piece>();
            Name = new LocalizeKey(piece.m_name = "$piece_" + prefabName);
            Description = new LocalizeKey(piece.m_description = "$piece_" + prefabName + "_description");
            pieces.Add(this);
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        private static class AddPieces
        {
            private static void Postfix(ObjectDB __instance)
            {
                foreach (BuildPiece buildPiece in pieces)
                {
                    Piece piece = buildPiece.Prefab.GetComponent<Piece>();
                    piece.m_category = (Piece.PieceCategory)buildPiece.Category.category;
                    string station = typeof(CraftingTable).GetField(buildPiece.Crafting.table.ToString()).GetCustomAttribute<InternalName>().internalName;
                    piece.m_craftingStation = ZNetScene.instance.GetPrefab(station).GetComponent<CraftingStation>();
                    List<Piece.Requirement> resources = new();
                    foreach ((string item, int amount, bool recover) in buildPiece.RequiredItems.requirements)
                    {
                        GameObject itemPrefab = __instance.GetItemPrefab(item);
                        if (itemPrefab == null)
                        {
                            logger.LogWarning($"{buildPiece.Prefab.name} can't require {item}: ObjectDB has no item of that name");
                            continue;
                        }
                        resources.Add(new Piece.Requirement { m_resItem = itemPrefab.GetComponent<ItemDrop>(), m_amount = amount, m_recover = recover });
                    }
                    piece.m_resources = resources.ToArray();
                    __instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Add(buildPiece.Prefab);
                }
            }
        }
    }
}
