// Stand-in for the framework's SaveDataManager: typed saved values over PlayerPrefs, by key or by key and subkey.
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// The values are static; the singleton exists so a game can derive its own save manager and touch it at boot.
    /// </summary>
    public class SaveDataManager : MonoSingleton<SaveDataManager>
    {
        private static string Key(string key, string subKey)
        {
            return key + "_" + subKey;
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static bool GetBool(string key, string subKey, bool defaultValue)
        {
            return GetBool(Key(key, subKey), defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static void SetBool(string key, string subKey, bool value)
        {
            SetBool(Key(key, subKey), value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static int GetInt(string key, string subKey, int defaultValue)
        {
            return GetInt(Key(key, subKey), defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static void SetInt(string key, string subKey, int value)
        {
            SetInt(Key(key, subKey), value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }
    }
}
