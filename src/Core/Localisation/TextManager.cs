using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Core.Localisation
{
    /// <summary>
    /// The game's texts by key, from the strings table shipped inside the game
    /// (Core/Localisation/Strings.json, English). A key missing from the table is returned as it
    /// is.
    /// </summary>
    public static class TextManager
    {
        private const string STRINGS_RESOURCE = "Core.Localisation.Strings.json";

        private static Dictionary<string, string> s_strings;

        public static string Get(string key)
        {
            if (s_strings == null)
            {
                using (Stream stream = typeof(TextManager).Assembly.GetManifestResourceStream(STRINGS_RESOURCE))
                {
                    s_strings = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
                }
            }
            string text;
            return s_strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
