/*
 * These tests drive the plug-in through the same Host calls as the example, against a temporary
 * game folder set once in the static constructor. Each test starts a fresh plug-in with Start,
 * after emptying the game's static text table and build menu. The config file is shared by every
 * test, so the tests that depend on the lock value write the file themselves first. Locked reads
 * the plug-in's private static ConfigSync field by reflection.
 */
using System.Reflection;
using BepInEx;
using CydaRen;
using PieceManager;
using ServerSync;
using Xunit;

// One game folder for the whole run: the plug-in keeps its config path from its first use.
public class CydaRenTests
{
    private static readonly string ConfigFile;

    static CydaRenTests()
    {
        // The process id gives each test run its own folder under the temp path.
        Host.SetPaths(Path.Combine(Path.GetTempPath(), "cydaren-tests-" + Environment.ProcessId));
        ConfigFile = Path.Combine(Paths.ConfigPath, "Calnodor.CydaRen.cfg");
    }

    private static CydaRenPlugin Start(string language = "English")
    {
        // Game's tables are static and outlive a test, so without clearing them the count of 50 in
        // the first test would include pieces from earlier starts.
        Game.Texts.Clear();
        Game.BuildMenu.Clear();
        return Host.Start(language);
    }

    /// <summary>
    /// Single throws when no piece, or more than one, has that prefab name.
    /// </summary>
    private static BuildPiece Piece(string prefab) => Game.BuildMenu.Single(piece => piece.Prefab.name == prefab);

    // Whether the ConfigSync that the plug-in hands its locking entry to is locked.
    private static bool Locked() =>
        ((ConfigSync)typeof(CydaRenPlugin).GetField("ConfigSync", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).IsLocked;

    /// <summary>
    /// Overwrites the whole file, leaving the lock as its only entry.
    /// </summary>
    private static void SetLock(string value) =>
        File.WriteAllText(ConfigFile, "[1 - General]\nLock Configuration = " + value + "\n");

    // Runs the queued main-thread calls, as the game's main loop does, until the condition holds.
    private static void RunMainLoopUntil(Func<bool> condition)
    {
        // At most 200 rounds of 25 ms, about five seconds, before the final assert fails.
        for (int i = 0; i < 200 && !condition(); i++)
        {
            Thread.Sleep(25);
            ThreadingHelper.RunQueued();
        }
        Assert.True(condition());
    }

    [Fact]
    public void LoadingThePluginFillsTheBuildMenu()
    {
        Start();

        Assert.Equal(50, Game.BuildMenu.Count);
        Assert.Equal("Stone Altar: Stone Altar | Furniture | StoneCutter | Stone x40, recovered | icon", Host.Describe(Piece("Altar_2")));
        Assert.Equal("Hugin: Hugin | Furniture | ArtisanTable | Stone x25, recovered; Crystal x10, recovered; Feathers x20, recovered | no icon",
            Host.Describe(Piece("Ravens")));
        Assert.Equal(47, Game.BuildMenu.Count(piece => piece.Icon != null));
    }

    [Fact]
    public void TranslationsReplaceTheEnglishTextsForTheSelectedLanguage()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Paths.PluginPath, "CydaRen")).FullName;
        // The name follows the "<plug-in Name>.<language>.yml" pattern that Localizer.Load
        // searches for under PluginPath.
        File.WriteAllText(Path.Combine(folder, "CydaRen.German.yml"), "piece_Altar_2: Steinaltar\n");

        Start("German");

        // Only the name key is translated, so the description falls back to its English text.
        Assert.Equal("Steinaltar: Stone Altar", Host.Describe(Piece("Altar_2")).Split(" | ")[0]);
    }

    [Fact]
    public void FirstStartWritesTheConfigFileAndTheNextStartKeepsItsValue()
    {
        File.Delete(ConfigFile);
        Start();

        Assert.Equal("[1 - General]\n\n## If on, the configuration is locked and can be changed by server admins only. [Synced with Server]\n" +
                     "Lock Configuration = On\n\n", File.ReadAllText(ConfigFile).ReplaceLineEndings("\n"));
        Assert.True(Locked());

        SetLock("Off");
        // The second start binds again, and Bind takes Off from the file.
        Start();
        Assert.False(Locked());
    }

    [Fact]
    public void EditingTheConfigFileReloadsItAndAnUnreadableValueKeepsTheOldOne()
    {
        TextWriter console = Console.Out;
        StringWriter log = new();
        Console.SetOut(log);
        try
        {
            SetLock("On");
            Start();
            SetLock("Off");
            RunMainLoopUntil(() => !Locked());

            // Maybe can't be read for the entry's type, so the reload fails; the test expects an
            // error log and the lock to stay Off.
            SetLock("Maybe");
            RunMainLoopUntil(() => log.ToString().Contains("[Error:CydaRen] Please check your config entries for spelling and format!"));
            Assert.Contains("[Error:CydaRen] There was an issue loading your Calnodor.CydaRen.cfg", log.ToString());
            Assert.False(Locked());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void DestroyingThePluginSavesTheValuesInMemory()
    {
        SetLock("Off");
        CydaRenPlugin plugin = Start();
        // With the file gone, its reappearance can only come from what OnDestroy writes.
        File.Delete(ConfigFile);

        UnityEngine.Object.Destroy(plugin);

        Assert.Contains("Lock Configuration = Off", File.ReadAllText(ConfigFile));
    }
}
