// Stand-in for UnityEngine.PlayerPrefs: values kept in memory and written to playerprefs.json in persistentDataPath on Save (and at quit).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, int> Ints
        {
            get
            {
                if (ints == null)
                {
                    string path = FilePath;
                    ints = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(path)) : null;
                    if (ints == null) ints = new Dictionary<string, int>();
                }
                return ints;
            }
        }

        public static bool HasKey(string key) { return Ints.ContainsKey(key); }
        public static void SetInt(string key, int value) { Ints[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void Save()
        {
            if (ints != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(ints));
        }

        // Forgets the values read, so the next use reads the file under the current data path.
        internal static void Reset() { ints = null; }
    }
}
