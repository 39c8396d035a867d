// Stand-in for the PieceManager library, which adds build pieces to the game: the members CydaRen
// calls. A piece's prefab comes from the named asset bundle embedded in the calling plug-in; with
// the art missing, a bundle here lists the names of the prefabs it holds, one a line.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PieceManager
{
    public enum BuildPieceCategory
    {
        Furniture
    }

    public enum CraftingTable
    {
        Workbench,
        Forge,
        StoneCutter,
        ArtisanTable,
        BlackForge
    }

    public class BuildPiece
    {
        public static bool ConfigurationEnabled { get; set; } = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BuildPiece(string assetBundleFileName, string prefabName)
        {
            Assembly plugin = Assembly.GetCallingAssembly();
            string? resource = plugin.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith("." + assetBundleFileName));
            if (resource == null) throw new FileNotFoundException($"No asset bundle {assetBundleFileName} in {plugin.GetName().Name}");
            using StreamReader bundle = new(plugin.GetManifestResourceStream(resource)!);
            if (!bundle.ReadToEnd().Split('\n').Select(line => line.Trim()).Contains(prefabName))
                throw new KeyNotFoundException($"Asset bundle {assetBundleFileName} holds no prefab {prefabName}");
            Prefab = new GameObject(prefabName);
            Name = new PieceText("piece_" + prefabName);
            Description = new PieceText("piece_" + prefabName + "_description");
            Game.BuildMenu.Add(this);
        }

        public GameObject Prefab { get; }
        public PieceText Name { get; }
        public PieceText Description { get; }
        public PieceCost RequiredItems { get; } = new();
        public PieceCategory Category { get; } = new();
        public PieceStation Crafting { get; } = new();
        public Sprite? Icon { get; private set; }

        /// <summary>
        /// Gives the piece its build-menu icon: blank, as there is no renderer here.
        /// </summary>
        public void Snapshot() => Icon = new Sprite();
    }

    public class PieceText
    {
        public PieceText(string key) => Key = key;

        public string Key { get; }

        /// <summary>
        /// A text loaded from a translation file under the same key comes first.
        /// </summary>
        public void English(string text)
        {
            if (!Game.Texts.ContainsKey(Key)) Game.Texts[Key] = text;
        }
    }

    public class PieceCost
    {
        public readonly List<(string Item, int Amount, bool Recover)> Items = new();

        public void Add(string item, int amount, bool recover) => Items.Add((item, amount, recover));
    }

    public class PieceCategory
    {
        public BuildPieceCategory Category { get; private set; }

        public void Set(BuildPieceCategory category) => Category = category;
    }

    public class PieceStation
    {
        public CraftingTable Station { get; private set; }

        public void Set(CraftingTable station) => Station = station;
    }
}
