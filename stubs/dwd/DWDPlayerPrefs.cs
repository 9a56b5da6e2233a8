// Stand-in for the maker's dwd.core.Unity.DWD.DWDPlayerPrefs, which is not served: string prefs
// kept in memory, written by Save to PlayerPrefs.json in the working directory and read back from
// it on first use in a later run.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace dwd.core.Unity.DWD
{
    public static class DWDPlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FileName)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FileName))
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Prefs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        public static void Save()
        {
            File.WriteAllText(FileName, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
        }

        public static void DeleteAll()
        {
            prefs = new Dictionary<string, string>();
        }
    }
}
