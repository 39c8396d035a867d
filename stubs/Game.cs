// Stand-in for the game itself, which is not rebuilt: the language the player selected, the
// game's text table and its build menu, no more than the example needs to play the game's part.
using System.Collections.Generic;
using PieceManager;

public static class Game
{
    public static string SelectedLanguage = "English";
    public static readonly Dictionary<string, string> Texts = new();
    public static readonly List<BuildPiece> BuildMenu = new();

    public static string Localize(string key) => Texts.TryGetValue(key, out string text) ? text : key;
}
