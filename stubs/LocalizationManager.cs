// Stand-in for the LocalizationManager library: Load() reads the calling plug-in's translation
// files, "<plug-in Name>.<language>.yml" (a flat YAML map, key: text) under Paths.PluginPath and
// its folders, for the game's selected language, into the game's text table.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using YamlDotNet.Serialization;

namespace LocalizationManager
{
    public static class Localizer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Load()
        {
            string plugin = Assembly.GetCallingAssembly().GetTypes()
                .Select(type => type.GetCustomAttribute<BepInPlugin>()).First(attribute => attribute != null).Name;
            IDeserializer yaml = new DeserializerBuilder().Build();
            foreach (string file in Directory.GetFiles(Paths.PluginPath, $"{plugin}.{Game.SelectedLanguage}.yml", SearchOption.AllDirectories))
            {
                foreach (KeyValuePair<string, string> text in yaml.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
                    Game.Texts[text.Key] = text.Value;
            }
        }
    }
}
