// The start: does what the BepInEx loader and the game do for CydaRen, and no more.
// dotnet run --project example -- [game folder] [language]
using BepInEx;
using CydaRen;
using PieceManager;
using UnityEngine;

Host.SetPaths(args.Length > 0 ? args[0] : "game");
CydaRenPlugin plugin = Host.Start(args.Length > 1 ? args[1] : "English");
foreach (BuildPiece piece in Game.BuildMenu) Console.WriteLine(Host.Describe(piece));
Console.WriteLine($"Config file: {plugin.Config.ConfigFilePath}");
Console.WriteLine("Edit it while the game runs; press Enter to quit.");
Task<string?> enter = Task.Run(() => Console.ReadLine());
while (!enter.Wait(100)) ThreadingHelper.RunQueued();
ThreadingHelper.RunQueued();
UnityEngine.Object.Destroy(plugin);
Console.WriteLine(File.ReadAllText(plugin.Config.ConfigFilePath));

public static class Host
{
    /// <summary>
    /// The loader's folders under the game folder: once a run, before the plug-in is first used.
    /// </summary>
    public static void SetPaths(string gameFolder)
    {
        Paths.ConfigPath = Directory.CreateDirectory(Path.Combine(gameFolder, "BepInEx", "config")).FullName;
        Paths.PluginPath = Directory.CreateDirectory(Path.Combine(gameFolder, "BepInEx", "plugins")).FullName;
    }

    public static CydaRenPlugin Start(string language)
    {
        Game.SelectedLanguage = language;
        return new GameObject("BepInEx_Manager").AddComponent<CydaRenPlugin>();
    }

    public static string Describe(BuildPiece piece)
    {
        string cost = string.Join("; ", piece.RequiredItems.Items.Select(item =>
            $"{item.Item} x{item.Amount}{(item.Recover ? ", recovered" : "")}"));
        return $"{Game.Localize(piece.Name.Key)}: {Game.Localize(piece.Description.Key)} | {piece.Category.Category} | " +
               $"{piece.Crafting.Station} | {cost} | {(piece.Icon != null ? "icon" : "no icon")}";
    }
}
