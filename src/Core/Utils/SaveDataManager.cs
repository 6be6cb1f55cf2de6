using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Saved values over PlayerPrefs. A value is keyed by its key, or by a prefix and a suffix
    /// joined (e.g. "level_fails_" + "12"). Bools are kept as 0 / 1.
    /// </summary>
    public static class SaveDataManager
    {
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static int GetInt(string keyPrefix, string keySuffix, int defaultValue = 0)
        {
            return GetInt(keyPrefix + keySuffix, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static void SetInt(string keyPrefix, string keySuffix, int value)
        {
            SetInt(keyPrefix + keySuffix, value);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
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
