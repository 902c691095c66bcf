// Stand-in for the Unity engine: PlayerPrefs (key=value lines in <DataPath>/PlayerPrefs.txt).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string loadedFrom;

        static Dictionary<string, string> Data
        {
            get
            {
                string dir = EngineHost.DataPath;
                if (data != null && dir == loadedFrom) return data;
                data = new Dictionary<string, string>();
                loadedFrom = dir;
                string file = dir == null ? null : Path.Combine(dir, "PlayerPrefs.txt");
                if (file != null && File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) data[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int v;
            return Data.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return Data.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static void Save()
        {
            Dictionary<string, string> d = Data;
            if (loadedFrom == null) return;
            Directory.CreateDirectory(loadedFrom);
            var lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in d) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(Path.Combine(loadedFrom, "PlayerPrefs.txt"), lines);
        }

        static void Set(string key, string value)
        {
            Data[key] = value;
            // Every SetInt or SetString rewrites the whole file at once; Unity keeps changes in
            // memory until Save is called or the application quits normally.
            Save();
        }
    }
}
