// The string tables the game's words come from (src/Data/Strings/TABLE.LOCALE.json, shipped inside the game's
// assembly), loaded into the localization stand-in once, as Unity Localization loads its table assets.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace Host
{
    public static class StringTables
    {
        private const string Folder = "Data/Strings/";

        private static bool _loaded;

        public static void Load()
        {
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            var assembly = typeof(PlayerPreferences).Assembly;
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (!resource.StartsWith(Folder) || !resource.EndsWith(".json"))
                {
                    continue;
                }
                // "UI.en.json": table "UI", locale "en".
                string[] parts = resource.Substring(Folder.Length).Split('.');
                using Stream stream = assembly.GetManifestResourceStream(resource);
                var entries = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
                Engine.LoadStringTable(parts[0], parts[1], entries);
            }
        }
    }
}
