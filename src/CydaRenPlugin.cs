/*
 * Registers a set of custom build pieces and one server-synced configuration switch when the
 * plugin loads, then reloads the config file whenever it changes on disk. Awake runs once and in a
 * fixed order: it loads translations, creates the lock entry through config<T>, which binds it to
 * the BepInEx config and registers it with ServerSync, defines each BuildPiece from the embedded
 * bundle named "piece", applies Harmony patches found in this assembly, and starts a file watcher.
 * The watcher calls ReadConfigValues, which reloads the same Config object that OnDestroy later
 * saves.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using JetBrains.Annotations;
using ServerSync;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using PieceManager;
using LocalizationManager;

namespace CydaRen
{
    /// <summary>
    /// BepInEx reads the GUID, name and version from this attribute to identify the plugin; the
    /// same GUID string also keys the config file name, the ServerSync instance and the Harmony
    /// instance below.
    /// </summary>
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class CydaRenPlugin : BaseUnityPlugin
    {
        internal const string ModName = "CydaRen";
        internal const string ModVersion = "1.0.0";
        internal const string Author = "Calnodor";
        /// <summary>
        /// Joins Author and ModName with a dot, so a change to either constant changes the config
        /// file name, the ServerSync identity and the Harmony id together.
        /// </summary>
        private const string ModGUID = Author + "." + ModName;
        /// <summary>
        /// BepInEx names a plugin's own config file after its GUID plus ".cfg", so this is the file
        /// that Config reads and writes and that the watcher is told to observe.
        /// </summary>
        private static string ConfigFileName = ModGUID + ".cfg";
        /// <summary>
        /// Built by hand with the platform's separator; ReadConfigValues only uses it to check that
        /// the file still exists before reloading.
        /// </summary>
        private static string ConfigFileFullPath = BepInEx.Paths.ConfigPath + Path.DirectorySeparatorChar + ConfigFileName;
        internal static string ConnectionError = "";
        /// <summary>
        /// Static so that every method, including the watcher callback, logs under the one source
        /// named after ModName.
        /// </summary>
        public static readonly ManualLogSource CydaRenLogger =
            BepInEx.Logging.Logger.CreateLogSource(ModName);
        /// <summary>
        /// CurrentVersion and MinimumRequiredVersion are both ModVersion, so ServerSync's version
        /// check asks peers for at least 1.0.0; raising ModVersion raises both numbers at once.
        /// </summary>
        private static readonly ConfigSync ConfigSync = new(ModGUID)
            { DisplayName = ModName, CurrentVersion = ModVersion, MinimumRequiredVersion = ModVersion };

        public Texture2D tex;
        private Sprite mySprite;
        private SpriteRenderer sr;
        #region [ConfigurationManager attributes]

        /// <summary>
        /// Shape that the ConfigurationManager plugin looks for in a setting's description tags; it
        /// matches the fields by name, so renaming one stops it being read, and a null field means
        /// its default is kept.
        /// </summary>
        class ConfigurationManagerAttributes
        {
            /// <summary>
            /// Position of the setting within its category in the ConfigurationManager list, with
            /// higher numbers placed higher.
            /// </summary>
            [UsedImplicitly] public int? Order = null!;
            /// <summary>
            /// When false, the setting is hidden from the ConfigurationManager window; null leaves
            /// it visible.
            /// </summary>
            [UsedImplicitly] public bool? Browsable = null!;
            /// <summary>
            /// Overrides the section name under which the setting is grouped in that window.
            /// </summary>
            [UsedImplicitly] public string? Category = null!;
            /// <summary>
            /// When set, this delegate draws the setting's editor in place of the built-in control.
            /// </summary>
            [UsedImplicitly] public Action<ConfigEntryBase>? CustomDrawer = null!;
        }
        #endregion
        /// <summary>
        /// Unity calls Awake once when BepInEx creates this component; the lock entry and the
        /// PieceManager switch are set before any piece is defined, and patching and file watching
        /// come only after all pieces exist.
        /// </summary>
        public void Awake()
        {
            // Called first, before any English names are registered on the pieces below.
            Localizer.Load();

            // The default Toggle.On means locked; because config<T> is called with
            // synchronizedSetting left at true, the stored description ends with " [Synced with
            // Server]".
            _serverConfigLocked = config("1 - General", "Lock Configuration", Toggle.On,
                "If on, the configuration is locked and can be changed by server admins only.");
            // Must receive the entry created just above; while it reads On, ServerSync lets only
            // server admins change synced entries during a session.
            ConfigSync.AddLockingConfigEntry(_serverConfigLocked);

            // Stops PieceManager from generating its own per-piece config entries, so the costs,
            // stations and categories set in code below stay fixed; it is set before the first
            // BuildPiece is created.
            BuildPiece.ConfigurationEnabled = false;
            
            // PieceManager: Stone Altar
            BuildPiece altar = new BuildPiece("piece", "Altar_2");
            // Each piece in this method loads its prefab from the same embedded bundle named
            // "piece", and the second constructor argument must match the prefab's name inside
            // that bundle; the English calls register the text shown in the build menu.
            altar.Name.English("Stone Altar");
            altar.Description.English("Stone Altar");
            // Arguments are the item's prefab name, the amount, and a recover flag; every
            // requirement in this method passes true, marking its resources as returned when the
            // piece is removed.
            altar.RequiredItems.Add("Stone", 40, true);
            // Each piece in this method sets Furniture, so all of them appear under the same build
            // tab.
            altar.Category.Set(BuildPieceCategory.Furniture);
            // Sets the crafting station the piece needs nearby before it can be placed; this one
            // uses the stone cutter.
            altar.Crafting.Set(CraftingTable.StoneCutter);
            // Renders the build menu icon from the prefab's own model, so no sprite has to be
            // shipped for it.
            altar.Snapshot();
            
            // PieceManager: Anvil
            BuildPiece anvil = new BuildPiece("piece", "Anvil1");
            anvil.Name.English("Decorative Anvil");
            anvil.Description.English("A nice shiny anvil");
            // Two requirements on one piece: 40 Iron plus 5 Resin, 45 items in total, each
            // recoverable.
            anvil.RequiredItems.Add("Iron", 40, true);
            anvil.RequiredItems.Add("Resin", 5, true);
            anvil.Category.Set(BuildPieceCategory.Furniture);
            anvil.Crafting.Set(CraftingTable.StoneCutter);
            anvil.Snapshot();
            
            // PieceManager: Archway
            BuildPiece archway = new BuildPiece("piece", "Archway_1");
            archway.Name.English("Decorative Archway");
            archway.Description.English("Stone Archway");
            // Same 40 Stone and 5 Resin pattern as the anvil's 40 and 5, but with Stone in place
            // of Iron.
            archway.RequiredItems.Add("Stone", 40, true);
            archway.RequiredItems.Add("Resin", 5, true);
            archway.Category.Set(BuildPieceCategory.Furniture);
            archway.Crafting.Set(CraftingTable.StoneCutter);
            archway.Snapshot();   

            // PieceManager: Banner Red
            BuildPiece banner_red = new BuildPiece("piece", "Banner_Red");
            banner_red.Name.English("War Banner");
            banner_red.Description.English("Red Jute War Banner");
            // Three materials totalling 50 items (30 Wood, 10 Iron, 10 JuteRed), placed at the
            // artisan table.
            banner_red.RequiredItems.Add("Wood", 30, true);
            banner_red.RequiredItems.Add("Iron", 10, true);
            banner_red.RequiredItems.Add("JuteRed", 10, true);
            banner_red.Category.Set(BuildPieceCategory.Furniture);
            banner_red.Crafting.Set(CraftingTable.ArtisanTable);
            banner_red.Snapshot();

            // PieceManager: Banner A
            BuildPiece banner_a = new BuildPiece("piece", "BannerA");
            banner_a.Name.English("Banner A");
            banner_a.Description.English("Red Banner Variant A");
            // A smaller variant of the war banner: 10 Wood, 2 Iron and 5 JuteRed, 17 items against
            // the war banner's 50.
            banner_a.RequiredItems.Add("Wood", 10, true);
            banner_a.RequiredItems.Add("Iron", 2, true);
            banner_a.RequiredItems.Add("JuteRed", 5, true);
            banner_a.Category.Set(BuildPieceCategory.Furniture);
            banner_a.Crafting.Set(CraftingTable.ArtisanTable);
            banner_a.Snapshot();

            // PieceManager: Banner B
            BuildPiece banner_b = new BuildPiece("piece", "BannerB");
            banner_b.Name.English("Banner B");
            banner_b.Description.English("Red Banner Variant B");
            // Differs from Banner A only in Iron, 5 here against 2 there, giving 20 items in
            // total.
            banner_b.RequiredItems.Add("Wood", 10, true);
            banner_b.RequiredItems.Add("Iron", 5, true);
            banner_b.RequiredItems.Add("JuteRed", 5, true);
            banner_b.Category.Set(BuildPieceCategory.Furniture);
            banner_b.Crafting.Set(CraftingTable.ArtisanTable);
            banner_b.Snapshot();
            
            // PieceManager: Johnny the Bull
            BuildPiece bull1 = new BuildPiece("piece", "bull1");
            bull1.Name.English("Johnny the Bull");
            bull1.Description.English("Hot Damn");
            // 25 Iron, 10 Resin and 10 GreydwarfEye, 45 items, placed at the artisan table.
            bull1.RequiredItems.Add("Iron", 25, true);
            bull1.RequiredItems.Add("Resin", 10, true);
            bull1.RequiredItems.Add("GreydwarfEye", 10, true);
            bull1.Category.Set(BuildPieceCategory.Furniture);
            bull1.Crafting.Set(CraftingTable.ArtisanTable);
            bull1.Snapshot();

            // PieceManager: Coin Chest
            BuildPiece chest_coin = new BuildPiece("piece", "Chest_Open1");
            chest_coin.Name.English("Coin Chest");
            chest_coin.Description.English("A chest filled with coins");
            chest_coin.RequiredItems.Add("FineWood", 25, true);
            // Coins are a requirement like any other item, so building this removes 100 Coins from
            // the player and, since recover is true, removing the piece returns them.
            chest_coin.RequiredItems.Add("Coins", 100, true);
            chest_coin.Category.Set(BuildPieceCategory.Furniture);
            chest_coin.Crafting.Set(CraftingTable.Forge);
            chest_coin.Snapshot();
            
            // PieceManager: Coin Icon
            BuildPiece coin1 = new BuildPiece("piece", "coin1");
            coin1.Name.English("Coin1");
            coin1.Description.English("A Single Gold Coin");
            // One Coin per piece; with coins1 at 10 and the chest at 100, the coin pieces scale by
            // factors of ten.
            coin1.RequiredItems.Add("Coins", 1, true);
            coin1.Category.Set(BuildPieceCategory.Furniture);
            coin1.Crafting.Set(CraftingTable.Forge);
            coin1.Snapshot();

            // PieceManager: Coin Icon
            BuildPiece coins1 = new BuildPiece("piece", "coins1");
            coins1.Name.English("Coins1");
            coins1.Description.English("A Pile of Gold Coins");
            // Ten times the single coin's price, using the same forge station.
            coins1.RequiredItems.Add("Coins", 10, true);
            coins1.Category.Set(BuildPieceCategory.Furniture);
            coins1.Crafting.Set(CraftingTable.Forge);
            coins1.Snapshot();
            
            // PieceManager: Flametal Pole2
            BuildPiece dvergrtown_flametal_pole1 = new BuildPiece("piece", "dvergrtown_flametal_pole1");
            dvergrtown_flametal_pole1.Name.English("Flametal Dvergr Pole");
            dvergrtown_flametal_pole1.Description.English("A Flaming Pole");
            // Flametal pieces in this method use the black forge; this one mixes 8 Flametal with
            // 10 Iron.
            dvergrtown_flametal_pole1.RequiredItems.Add("Flametal", 8, true);
            dvergrtown_flametal_pole1.RequiredItems.Add("Iron", 10, true);
            dvergrtown_flametal_pole1.Category.Set(BuildPieceCategory.Furniture);
            dvergrtown_flametal_pole1.Crafting.Set(CraftingTable.BlackForge);
            dvergrtown_flametal_pole1.Snapshot();

            // PieceManager: Fireplace1
            BuildPiece fireplace1 = new BuildPiece("piece", "Fireplace01");
            fireplace1.Name.English("Fireplace");
            fireplace1.Description.English("Fancy Fireplace");
            // Three materials at the forge: 25 Stone, 10 Iron and 10 Wood, 45 items in total.
            fireplace1.RequiredItems.Add("Stone", 25, true);
            fireplace1.RequiredItems.Add("Iron", 10, true);
            fireplace1.RequiredItems.Add("Wood", 10, true);
            fireplace1.Category.Set(BuildPieceCategory.Furniture);
            fireplace1.Crafting.Set(CraftingTable.Forge);
            fireplace1.Snapshot();
            
            // PieceManager: Flametal Pole
            BuildPiece flametal_pole1 = new BuildPiece("piece", "flametal_pole1");
            flametal_pole1.Name.English("Flametal Pole short");
            flametal_pole1.Description.English("A Flaming Pole");
            // A single requirement of 10 Flametal, twice the 5 asked for the long pole below.
            flametal_pole1.RequiredItems.Add("Flametal", 10, true);
            flametal_pole1.Category.Set(BuildPieceCategory.Furniture);
            flametal_pole1.Crafting.Set(CraftingTable.BlackForge);
            flametal_pole1.Snapshot();

            // PieceManager: Long Staff
            BuildPiece flametal_pole5 = new BuildPiece("piece", "flametal_pole5");
            flametal_pole5.Name.English("Flametal Pole Long");
            flametal_pole5.Description.English("A Flaming Pole");
            // Five Flametal, half the short pole's ten.
            flametal_pole5.RequiredItems.Add("Flametal", 5, true);
            flametal_pole5.Category.Set(BuildPieceCategory.Furniture);
            flametal_pole5.Crafting.Set(CraftingTable.BlackForge);
            flametal_pole5.Snapshot();
            
            // PieceManager: Sword    
            BuildPiece flametal_sword = new BuildPiece("piece", "flametal_sword");
            flametal_sword.Name.English("Flametal Pole Long");
            flametal_sword.Description.English("A Flaming Pole");
            // Same cost and station as the long pole above: 5 Flametal at the black forge.
            flametal_sword.RequiredItems.Add("Flametal", 5, true);
            flametal_sword.Category.Set(BuildPieceCategory.Furniture);
            flametal_sword.Crafting.Set(CraftingTable.BlackForge);
            flametal_sword.Snapshot();

            // PieceManager: Flametal Half Wall
            BuildPiece flametal_wall_half1 = new BuildPiece("piece", "flametal_wall_half1");
            flametal_wall_half1.Name.English("Flametal Half Wall");
            flametal_wall_half1.Description.English("A Flaming half wall");
            // Five Flametal and 4 Iron, set against the full wall's 10 and 8 further down.
            flametal_wall_half1.RequiredItems.Add("Flametal", 5, true);
            flametal_wall_half1.RequiredItems.Add("Iron", 4, true);
            flametal_wall_half1.Category.Set(BuildPieceCategory.Furniture);
            flametal_wall_half1.Crafting.Set(CraftingTable.BlackForge);

            // PieceManager: Flametal Wolf
            BuildPiece flametal_wolf = new BuildPiece("piece", "flametal_wolf");
            flametal_wolf.Name.English("Flametal Wolf Adornment");
            flametal_wolf.Description.English("A Flaming Wolf Carving");
            // Twelve Flametal and nothing else, placed at the black forge.
            flametal_wolf.RequiredItems.Add("Flametal", 12, true);
            flametal_wolf.Category.Set(BuildPieceCategory.Furniture);
            flametal_wolf.Crafting.Set(CraftingTable.BlackForge);
            flametal_wolf.Snapshot();
            
            // PieceManager: Flametal Wall
            BuildPiece flametalwall = new BuildPiece("piece", "flametalwall");
            flametalwall.Name.English("Flametal Wall");
            flametalwall.Description.English("A Flaming wall");
            // Costs 10 Flametal and 8 Iron, twice each of the half wall's 5 and 4 except for Iron
            // (8 against 4).
            flametalwall.RequiredItems.Add("Flametal", 10, true);
            flametalwall.RequiredItems.Add("Iron", 8, true);
            flametalwall.Category.Set(BuildPieceCategory.Furniture);
            flametalwall.Crafting.Set(CraftingTable.BlackForge);
            flametalwall.Snapshot();

            // PieceManager: Flying Tree
            BuildPiece Flying_Tree_small = new BuildPiece("piece", "Flying_Tree_small");
            Flying_Tree_small.Name.English("Flying Tree");
            Flying_Tree_small.Description.English("weird...");
            // Four requirements, 90 items in all: 50 Wood, 20 GreydwarfEye, 10 Crystal and 10
            // Stone.
            Flying_Tree_small.RequiredItems.Add("Wood", 50, true);
            Flying_Tree_small.RequiredItems.Add("GreydwarfEye", 20, true);
            Flying_Tree_small.RequiredItems.Add("Crystal", 10, true);
            Flying_Tree_small.RequiredItems.Add("Stone", 10, true);
            Flying_Tree_small.Category.Set(BuildPieceCategory.Furniture);
            Flying_Tree_small.Crafting.Set(CraftingTable.BlackForge);
            Flying_Tree_small.Snapshot();

            // PieceManager: Gallows
            BuildPiece Gallow = new BuildPiece("piece", "Gallow");
            Gallow.Name.English("Gallows");
            Gallow.Description.English("creepy");
            // Thirty Wood and 10 RoundLog at the artisan table.
            Gallow.RequiredItems.Add("Wood", 30, true);
            Gallow.RequiredItems.Add("RoundLog", 10, true);
            Gallow.Category.Set(BuildPieceCategory.Furniture);
            Gallow.Crafting.Set(CraftingTable.ArtisanTable);
            Gallow.Snapshot();
            
            // PieceManager: Giant Skull
            BuildPiece giant_skull1 = new BuildPiece("piece", "giant_skull1");
            giant_skull1.Name.English("Giant Skull");
            giant_skull1.Description.English("Giant Skull of a Jotun");
            // Fifteen BlackMarble plus 5 Iron at the artisan table.
            giant_skull1.RequiredItems.Add("BlackMarble", 15, true);
            giant_skull1.RequiredItems.Add("Iron", 5, true);
            giant_skull1.Category.Set(BuildPieceCategory.Furniture);
            giant_skull1.Crafting.Set(CraftingTable.ArtisanTable);
            giant_skull1.Snapshot();

            // PieceManager: Stand Pillar
            BuildPiece guard_stone_test1 = new BuildPiece("piece", "guard_stone_test1");
            guard_stone_test1.Name.English("Stone Stand");
            guard_stone_test1.Description.English("A Stone Pillar for placing items");
            // The highest Stone cost among the stone-cutter pieces here, 55, plus 20 Obsidian.
            guard_stone_test1.RequiredItems.Add("Stone", 55, true);
            guard_stone_test1.RequiredItems.Add("Obsidian", 20, true);
            guard_stone_test1.Category.Set(BuildPieceCategory.Furniture);
            guard_stone_test1.Crafting.Set(CraftingTable.StoneCutter);
            guard_stone_test1.Snapshot();

            // PieceManager: Guitar
            BuildPiece Guitar_01 = new BuildPiece("piece", "Guitar_01");
            Guitar_01.Name.English("Guitar01");
            Guitar_01.Description.English("Grandpas Guitars");
            // Thirty FineWood and 10 Bronze at the artisan table.
            Guitar_01.RequiredItems.Add("FineWood", 30, true);
            Guitar_01.RequiredItems.Add("Bronze", 10, true);
            Guitar_01.Category.Set(BuildPieceCategory.Furniture);
            Guitar_01.Crafting.Set(CraftingTable.ArtisanTable);
            Guitar_01.Snapshot();

            // PieceManager: Simple Wood House
            BuildPiece houseold1 = new BuildPiece("piece", "House001");
            // The display name is independent of the variable name houseold1 and of the prefab
            // "House001"; only the prefab string must match the bundle.
            houseold1.Name.English("Simple Wood House");
            houseold1.Description.English("A simple house made of wood");
            // The single Wood requirement of 115 is placed at the basic workbench.
            houseold1.RequiredItems.Add("Wood", 115, true);
            houseold1.Category.Set(BuildPieceCategory.Furniture);
            houseold1.Crafting.Set(CraftingTable.Workbench);
            houseold1.Snapshot();
            
            // PieceManager: Big Wood House
            BuildPiece house004 = new BuildPiece("piece", "house004");
            house004.Name.English("Big Wood House");
            house004.Description.English("A larger wood house");
            // 150 Wood plus 75 RoundLog, 225 items, the largest total in this method.
            house004.RequiredItems.Add("Wood", 150, true);
            house004.RequiredItems.Add("RoundLog", 75, true);
            house004.Category.Set(BuildPieceCategory.Furniture);
            house004.Crafting.Set(CraftingTable.ArtisanTable);
            house004.Snapshot();

            // PieceManager: Gold Ignot
            BuildPiece Ignot1 = new BuildPiece("piece", "ignot");
            Ignot1.Name.English("Ignot");
            Ignot1.Description.English("A Single Gold Ignot");
            // One Flametal plus 50 Coins per piece; the plural version below asks for 500 Coins
            // and no Flametal.
            Ignot1.RequiredItems.Add("Flametal", 1, true);
            Ignot1.RequiredItems.Add("Coins", 50, true);
            Ignot1.Category.Set(BuildPieceCategory.Furniture);
            Ignot1.Crafting.Set(CraftingTable.BlackForge);
            Ignot1.Snapshot();
            
            // PieceManager: Gold Ignots
            BuildPiece ignots = new BuildPiece("piece", "ignots");
            ignots.Name.English("Ignots");
            ignots.Description.English("Gold Ignots");
            // 500 Coins, ten times the 50 asked for the single piece above.
            ignots.RequiredItems.Add("Coins", 500, true);
            ignots.Category.Set(BuildPieceCategory.Furniture);
            ignots.Crafting.Set(CraftingTable.BlackForge);
            ignots.Snapshot();
            
            // PieceManager: Iron Hearth
            BuildPiece ironhearth = new BuildPiece("piece", "ironhearth");
            ironhearth.Name.English("Iron Hearth");
            ironhearth.Description.English("A Flametal powered Iron Hearth");
            // 10 Flametal, 10 Iron and 20 Stone, 40 items in total.
            ironhearth.RequiredItems.Add("Flametal", 10, true);
            ironhearth.RequiredItems.Add("Iron", 10, true);
            ironhearth.RequiredItems.Add("Stone", 20, true);
            ironhearth.Category.Set(BuildPieceCategory.Furniture);
            ironhearth.Crafting.Set(CraftingTable.BlackForge);
            ironhearth.Snapshot();
            
            // PieceManager: Lamp
            BuildPiece Lamp_01 = new BuildPiece("piece", "Lamp_01");
            Lamp_01.Name.English("Hanging Lamp");
            Lamp_01.Description.English("A hanging lamp");
            // The Resin amount (20) is the largest of its three requirements here.
            Lamp_01.RequiredItems.Add("Iron", 5, true);
            Lamp_01.RequiredItems.Add("Resin", 20, true);
            Lamp_01.RequiredItems.Add("Wood", 10, true);
            Lamp_01.Category.Set(BuildPieceCategory.Furniture);
            Lamp_01.Crafting.Set(CraftingTable.Forge);
            Lamp_01.Snapshot();

            // PieceManager: Long House
            BuildPiece long_house = new BuildPiece("piece", "long_house");
            long_house.Name.English("long house");
            long_house.Description.English("long house");
            // 100 Wood, 45 FineWood and 55 RoundLog, 200 items across three materials.
            long_house.RequiredItems.Add("Wood", 100, true);
            long_house.RequiredItems.Add("FineWood", 45, true);
            long_house.RequiredItems.Add("RoundLog", 55, true);
            long_house.Category.Set(BuildPieceCategory.Furniture);
            long_house.Crafting.Set(CraftingTable.ArtisanTable);
            long_house.Snapshot();

            // PieceManager: Magic Rock
            BuildPiece magicrocks1 = new BuildPiece("piece", "magicrocks1");
            magicrocks1.Name.English("Magic Rock1");
            magicrocks1.Description.English("");
            // Rock1 and Rock2 have identical costs: 20 Stone, 10 Crystal, 20 GreydwarfEye.
            magicrocks1.RequiredItems.Add("Stone", 20, true);
            magicrocks1.RequiredItems.Add("Crystal", 10, true);
            magicrocks1.RequiredItems.Add("GreydwarfEye", 20, true);
            magicrocks1.Category.Set(BuildPieceCategory.Furniture);
            magicrocks1.Crafting.Set(CraftingTable.StoneCutter);
            magicrocks1.Snapshot();
            
            // PieceManager: Magic Rock
            BuildPiece magicrocks2 = new BuildPiece("piece", "magicrocks2");
            magicrocks2.Name.English("Magic Rock2");
            magicrocks2.Description.English("");
            magicrocks2.RequiredItems.Add("Stone", 20, true);
            magicrocks2.RequiredItems.Add("Crystal", 10, true);
            magicrocks2.RequiredItems.Add("GreydwarfEye", 20, true);
            magicrocks2.Category.Set(BuildPieceCategory.Furniture);
            magicrocks2.Crafting.Set(CraftingTable.StoneCutter);
            magicrocks2.Snapshot();
            
            // PieceManager: Magic Stone
            BuildPiece magicstone3 = new BuildPiece("piece", "magicstone3");
            magicstone3.Name.English("Magic Rock3");
            magicstone3.Description.English("");
            // Rock3 takes 15 Stone instead of 20; the Crystal and GreydwarfEye amounts match the
            // other two rocks.
            magicstone3.RequiredItems.Add("Stone", 15, true);
            magicstone3.RequiredItems.Add("Crystal", 10, true);
            magicstone3.RequiredItems.Add("GreydwarfEye", 20, true);
            magicstone3.Category.Set(BuildPieceCategory.Furniture);
            magicstone3.Crafting.Set(CraftingTable.StoneCutter);
            magicstone3.Snapshot();

            // PieceManager: Metal Fence
            BuildPiece Metal_fence = new BuildPiece("piece", "Metal_fence");
            Metal_fence.Name.English("Metal Fence");
            Metal_fence.Description.English("Strong Metal Fence");
            // Iron-only pieces in this group climb from 25 for the plain fence, to 30 for each
            // side pillar, to 50 for the large pillar.
            Metal_fence.RequiredItems.Add("Iron", 25, true);
            Metal_fence.Category.Set(BuildPieceCategory.Furniture);
            Metal_fence.Crafting.Set(CraftingTable.Forge);
            Metal_fence.Snapshot();

            // PieceManager: Metal Pillar Left
            BuildPiece Metal_fence_Pillar_Left = new BuildPiece("piece", "Metal_Wall_Left_Pillar1");
            Metal_fence_Pillar_Left.Name.English("Metal fence Pillar Left");
            Metal_fence_Pillar_Left.Description.English("Metal fence with left side pillar");
            // The left and right pillar variants share the same 30 Iron cost and forge station.
            Metal_fence_Pillar_Left.RequiredItems.Add("Iron", 30, true);
            Metal_fence_Pillar_Left.Category.Set(BuildPieceCategory.Furniture);
            Metal_fence_Pillar_Left.Crafting.Set(CraftingTable.Forge);
            Metal_fence_Pillar_Left.Snapshot();
            
            // PieceManager: Metal Pillar
            BuildPiece Metal_Wall_Pillar = new BuildPiece("piece", "Metal_Wall_Pillar");
            Metal_Wall_Pillar.Name.English("Metal Pillar");
            Metal_Wall_Pillar.Description.English("Big Metal Pillar");
            // Fifty Iron, the largest Iron-only cost in this method.
            Metal_Wall_Pillar.RequiredItems.Add("Iron", 50, true);
            Metal_Wall_Pillar.Category.Set(BuildPieceCategory.Furniture);
            Metal_Wall_Pillar.Crafting.Set(CraftingTable.Forge);
            Metal_Wall_Pillar.Snapshot();
            
            // PieceManager: Metal Pillar Right
            BuildPiece Metal_Wall_Right_Pillar1 = new BuildPiece("piece", "Metal_Wall_Right_Pillar1");
            Metal_Wall_Right_Pillar1.Name.English("Metal Fence Pillar Right");
            Metal_Wall_Right_Pillar1.Description.English("Metal fence with right side pillar");
            // Mirrors the left pillar variant's cost and station.
            Metal_Wall_Right_Pillar1.RequiredItems.Add("Iron", 30, true);
            Metal_Wall_Right_Pillar1.Category.Set(BuildPieceCategory.Furniture);
            Metal_Wall_Right_Pillar1.Crafting.Set(CraftingTable.Forge);
            Metal_Wall_Right_Pillar1.Snapshot();

            // PieceManager: Small  Stone Temple
            BuildPiece MiniTemple = new BuildPiece("piece", "MiniTemple");
            MiniTemple.Name.English("Small Temple");
            MiniTemple.Description.English("Small stone temple");
            // Ten Iron and 40 Stone, placed at the forge rather than the stone cutter.
            MiniTemple.RequiredItems.Add("Iron", 10, true);
            MiniTemple.RequiredItems.Add("Stone", 40, true);
            MiniTemple.Category.Set(BuildPieceCategory.Furniture);
            MiniTemple.Crafting.Set(CraftingTable.Forge);
            MiniTemple.Snapshot();
            
            // PieceManager: Glowing Stick
            BuildPiece P_AncientRuins_Sword = new BuildPiece("piece", "P_AncientRuins_Sword");
            P_AncientRuins_Sword.Name.English("GlowingSword01");
            P_AncientRuins_Sword.Description.English("Glowing Sword");
            // Fifteen Flametal and 5 Iron at the black forge.
            P_AncientRuins_Sword.RequiredItems.Add("Flametal", 15, true);
            P_AncientRuins_Sword.RequiredItems.Add("Iron", 5, true);
            P_AncientRuins_Sword.Category.Set(BuildPieceCategory.Furniture);
            P_AncientRuins_Sword.Crafting.Set(CraftingTable.BlackForge);
            P_AncientRuins_Sword.Snapshot();

            // PieceManager: Flametal Dvergr Wall
            BuildPiece piece_dvergr_flametal_wall = new BuildPiece("piece", "piece_dvergr_flametal_wall");
            piece_dvergr_flametal_wall.Name.English("Flametal Dvergr Wall");
            piece_dvergr_flametal_wall.Description.English("A Flaming Dvergr Wall");
            // Fifteen Flametal and 10 Iron, 25 items in total.
            piece_dvergr_flametal_wall.RequiredItems.Add("Flametal", 15, true);
            piece_dvergr_flametal_wall.RequiredItems.Add("Iron", 10, true);
            piece_dvergr_flametal_wall.Category.Set(BuildPieceCategory.Furniture);
            piece_dvergr_flametal_wall.Crafting.Set(CraftingTable.BlackForge);
            piece_dvergr_flametal_wall.Snapshot();

            // PieceManager: Flametal Stakes
            BuildPiece piece_flametalstakes = new BuildPiece("piece", "piece_flametalstakes");
            piece_flametalstakes.Name.English("Flametal Stakes");
            piece_flametalstakes.Description.English("Strong Stakes of Flametal and Iron");
            // Twenty Flametal plus 10 Iron, the highest Flametal amount in this method.
            piece_flametalstakes.RequiredItems.Add("Flametal", 20, true);
            piece_flametalstakes.RequiredItems.Add("Iron", 10, true);
            piece_flametalstakes.Category.Set(BuildPieceCategory.Furniture);
            piece_flametalstakes.Crafting.Set(CraftingTable.BlackForge);
            piece_flametalstakes.Snapshot();

            // PieceManager: Ravens and Statues
            BuildPiece raven1 = new BuildPiece("piece", "Ravens2");
            raven1.Name.English("Munin");
            raven1.Description.English("Munin");
            // Stone 25, Crystal 10 and Feathers 20, the same cost as the other raven piece.
            raven1.RequiredItems.Add("Stone", 25, true);
            raven1.RequiredItems.Add("Crystal", 10, true);
            raven1.RequiredItems.Add("Feathers", 20, true);
            raven1.Category.Set(BuildPieceCategory.Furniture);
            raven1.Crafting.Set(CraftingTable.ArtisanTable);

            // The variable numbers do not follow the prefab names: raven2 loads prefab "Ravens"
            // while raven1 loads "Ravens2".
            BuildPiece raven2 = new BuildPiece("piece", "Ravens");
            raven2.Name.English("Hugin");
            raven2.Description.English("Hugin");
            raven2.RequiredItems.Add("Stone", 25, true);
            raven2.RequiredItems.Add("Crystal", 10, true);
            raven2.RequiredItems.Add("Feathers", 20, true);
            raven2.Category.Set(BuildPieceCategory.Furniture);
            raven2.Crafting.Set(CraftingTable.ArtisanTable);
            
            // Placed at the stone cutter with three metals and stone: 30 Stone, 10 Iron and 10
            // Bronze.
            BuildPiece BearSteveStatue = new BuildPiece("piece", "StatueBear1");
            BearSteveStatue.Name.English("Bear Steve Statue");
            BearSteveStatue.Description.English("All hail the mighty bear steve");
            BearSteveStatue.RequiredItems.Add("Stone", 30, true);
            BearSteveStatue.RequiredItems.Add("Iron", 10, true);
            BearSteveStatue.RequiredItems.Add("Bronze", 10, true);
            BearSteveStatue.Category.Set(BuildPieceCategory.Furniture);
            BearSteveStatue.Crafting.Set(CraftingTable.StoneCutter);
            BearSteveStatue.Snapshot();

            // PieceManager: Stone Stuff
            BuildPiece Stone_structure = new BuildPiece("piece", "Stone_structure");
            Stone_structure.Name.English("Stone Structure1");
            Stone_structure.Description.English("");
            // Twenty-five Stone and 10 Crystal at the stone cutter.
            Stone_structure.RequiredItems.Add("Stone", 25, true);
            Stone_structure.RequiredItems.Add("Crystal", 10, true);
            Stone_structure.Category.Set(BuildPieceCategory.Furniture);
            Stone_structure.Crafting.Set(CraftingTable.StoneCutter);
            Stone_structure.Snapshot();
            
            // Twenty-five Stone, 10 Wood and 5 Iron at the stone cutter.
            BuildPiece stonewall1 = new BuildPiece("piece", "stonewall1");
            stonewall1.Name.English("Stone Wall1");
            stonewall1.Description.English("");
            stonewall1.RequiredItems.Add("Stone", 25, true);
            stonewall1.RequiredItems.Add("Wood", 10, true);
            stonewall1.RequiredItems.Add("Iron", 5, true);
            stonewall1.Category.Set(BuildPieceCategory.Furniture);
            stonewall1.Crafting.Set(CraftingTable.StoneCutter);
            stonewall1.Snapshot();

            // PieceManager: Vase
            BuildPiece VaseV1 = new BuildPiece("piece", "VaseV1");
            VaseV1.Name.English("Vase");
            VaseV1.Description.English("Vase");
            // Ten Stone and 10 Resin at the workbench.
            VaseV1.RequiredItems.Add("Stone", 10, true);
            VaseV1.RequiredItems.Add("Resin", 10, true);
            VaseV1.Category.Set(BuildPieceCategory.Furniture);
            VaseV1.Crafting.Set(CraftingTable.Workbench);
            VaseV1.Snapshot();

            // PieceManager: Wagon
            BuildPiece Wagon2 = new BuildPiece("piece", "Wagon2");
            Wagon2.Name.English("Wagon");
            Wagon2.Description.English("wagon");
            // Twenty-five Wood and 10 Resin at the workbench.
            Wagon2.RequiredItems.Add("Wood", 25, true);
            Wagon2.RequiredItems.Add("Resin", 10, true);
            Wagon2.Category.Set(BuildPieceCategory.Furniture);
            Wagon2.Crafting.Set(CraftingTable.Workbench);
            Wagon2.Snapshot();
            
            // PieceManager: Waystone
            BuildPiece Waystone1 = new BuildPiece("piece", "Waystone1");
            Waystone1.Name.English("Waystone");
            Waystone1.Description.English("Mystical Waystone");
            // Same Stone and Crystal amounts as the stone structure, plus 10 GreydwarfEye, but
            // placed at the workbench.
            Waystone1.RequiredItems.Add("Stone", 25, true);
            Waystone1.RequiredItems.Add("Crystal", 10, true);
            Waystone1.RequiredItems.Add("GreydwarfEye", 10, true);
            Waystone1.Category.Set(BuildPieceCategory.Furniture);
            Waystone1.Crafting.Set(CraftingTable.Workbench);
            Waystone1.Snapshot();
            
            // PieceManager: Park Chair
            BuildPiece WoodenParkChair = new BuildPiece("piece", "WoodenParkChair");
            WoodenParkChair.Name.English("Park Chair");
            WoodenParkChair.Description.English("Wooden Park Chair");
            // Three materials, 45 items: 25 Wood, 10 FineWood and 10 Resin.
            WoodenParkChair.RequiredItems.Add("Wood", 25, true);
            WoodenParkChair.RequiredItems.Add("FineWood", 10, true);
            WoodenParkChair.RequiredItems.Add("Resin", 10, true);
            WoodenParkChair.Category.Set(BuildPieceCategory.Furniture);
            WoodenParkChair.Crafting.Set(CraftingTable.Workbench);
            WoodenParkChair.Snapshot();
            
            // The executing assembly is this plugin's own DLL, so only patch classes declared in
            // it are applied.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Applies each class in the assembly marked with Harmony patch attributes, under the
            // Harmony id taken from ModGUID.
            _harmony.PatchAll(assembly);
            // Started last, so reload events can only arrive once every piece and patch has been
            // set up.
            SetupWatcher();
        }

        /// <summary>
        /// Unity calls this when the plugin's component is destroyed; saving writes the current
        /// entry values back to the GUID-named file.
        /// </summary>
        private void OnDestroy()
        {
            Config.Save();
        }
        /// <summary>
        /// Watches only the plugin's own config file and routes its change, create and rename
        /// events to ReadConfigValues.
        /// </summary>
        private void SetupWatcher()
        {
            // The filter is the exact file name inside BepInEx's config folder, so other plugins'
            // files do not trigger a reload.
            FileSystemWatcher watcher = new(BepInEx.Paths.ConfigPath, ConfigFileName);
            watcher.Changed += ReadConfigValues;
            watcher.Created += ReadConfigValues;
            watcher.Renamed += ReadConfigValues;
            // With subdirectories included, a same-named file in a subfolder also raises events;
            // the handler still reloads only the root file.
            watcher.IncludeSubdirectories = true;
            // Marshals each event onto BepInEx's main-thread helper, so Config.Reload does not run
            // on the watcher's background thread.
            watcher.SynchronizingObject = ThreadingHelper.SynchronizingObject;
            // No events are raised before this flag is set.
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Ignores sender and event details: every change, creation or rename leads to the same
        /// full reload of the whole file.
        /// </summary>
        private void ReadConfigValues(object sender, FileSystemEventArgs e)
        {
            // When the file is gone, for example after a rename away from the watched name, the
            // method returns and entries keep their current values.
            if (!File.Exists(ConfigFileFullPath)) return;
            try
            {
                CydaRenLogger.LogDebug("ReadConfigValues called");
                // Re-reads the file and updates each bound entry, including the lock toggle.
                Config.Reload();
            }
            catch
            {
                // Any exception, such as one from a malformed entry, is caught and swallowed so
                // the plugin keeps running; only these two fixed messages are logged, not the
                // exception itself.
                CydaRenLogger.LogError($"There was an issue loading your {ConfigFileName}");
                CydaRenLogger.LogError("Please check your config entries for spelling and format!");
            }
        }

        #region ConfigOptions

        /// <summary>
        /// Static and null until Awake assigns it through config&lt;T&gt;; ServerSync reads its
        /// value as the lock switch.
        /// </summary>
        private static ConfigEntry<Toggle> _serverConfigLocked = null!;

        /// <summary>
        /// Created during field initialisation, before Awake, with the same GUID string as the
        /// plugin's id.
        /// </summary>
        private readonly Harmony _harmony = new(ModGUID);

        /// <summary>
        /// Explicit values pin Off to 0 and On to 1; BepInEx stores enum settings by name, so the
        /// file shows On or Off.
        /// </summary>
        public enum Toggle
        {
            On = 1,
            Off = 0
        }
        /// <summary>
        /// Adds a sync note to the description, binds the entry, registers it with ServerSync and
        /// returns the BepInEx entry, so callers read values through the normal ConfigEntry.
        /// </summary>
        private ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedSetting = true)
        {
            // Example: "If on, the configuration is locked and can be changed by server admins
            // only." becomes the same text plus " [Synced with Server]"; acceptable values and
            // tags are carried over unchanged.
            ConfigDescription extendedDescription = new(
                description.Description +
                (synchronizedSetting ? " [Synced with Server]" : " [Not Synced with Server]"),
                description.AcceptableValues, description.Tags);
            // Bind returns the value already stored under this group and name when the file has
            // one, and writes the default otherwise.
            ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);

            // Every entry made here is registered with ServerSync, even when synchronizedSetting
            // is false.
            SyncedConfigEntry<T> syncedConfigEntry = ConfigSync.AddConfigEntry(configEntry);
            // With false, the entry stays local to each machine despite being registered.
            syncedConfigEntry.SynchronizedConfig = synchronizedSetting;

            return configEntry;
        }

        /// <summary>
        /// Convenience overload that wraps a plain string into a ConfigDescription with no
        /// acceptable values or tags, then calls the main overload.
        /// </summary>
        private ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true) =>
            config(group, name, value, new ConfigDescription(description), synchronizedSetting);
        #endregion
        /// <summary>
        /// Validator for KeyboardShortcut settings whose only effect is the description text it
        /// produces.
        /// </summary>
        private class AcceptableShortcuts : AcceptableValueBase //https://github.com/BepInEx/BepInEx.ConfigurationManager/blob/master/Examples/Plugin.cs
        {
            public AcceptableShortcuts() : base(typeof(KeyboardShortcut))
            {
            }

            /// <summary>
            /// Returns the value unchanged, so no shortcut is ever corrected.
            /// </summary>
            public override object Clamp(object value) => value;
            /// <summary>
            /// Accepts every value, so no entry using this validator is rejected.
            /// </summary>
            public override bool IsValid(object value) => true;

            /// <summary>
            /// Produces "# Acceptable values: " followed by every name in
            /// KeyboardShortcut.AllKeyCodes, joined with ", ".
            /// </summary>
            public override string ToDescriptionString() =>
                "# Acceptable values: " + string.Join(", ", KeyboardShortcut.AllKeyCodes);
        } 
    }
}
