// Stand-in for Ez Data Manager's EzPrefs (Ez.DataManager.Prefs): typed values encrypted with an int key into PlayerPrefs strings.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Ez.DataManager.Prefs
{
    /// <summary>
    /// A value is written as text (int, long, float, bool as 1/0, string, int[] comma-separated), its
    /// UTF-8 bytes XORed with bytes of the key, then Base64; Save stores that string in PlayerPrefs under
    /// the raw key. Load with the same type and key reads it back exactly.
    /// </summary>
    public static class EzPrefs
    {
        public static string Encrypt<T>(T value, int encryptKey)
        {
            return Scramble(ToText(value), encryptKey);
        }

        public static void Save(string encryptedValue, string key)
        {
            PlayerPrefs.SetString(key, encryptedValue);
        }

        /// <summary>
        /// The saved value, or defaultValue when nothing is saved under key or it does not read as a T.
        /// </summary>
        public static T Load<T>(T defaultValue, string key, bool encrypted, int encryptKey)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            string stored = PlayerPrefs.GetString(key, "");
            try
            {
                string text = encrypted ? Unscramble(stored, encryptKey) : stored;
                return (T)FromText(text, typeof(T));
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        private static string ToText(object value)
        {
            if (value is bool b)
            {
                return b ? "1" : "0";
            }
            if (value is int[] array)
            {
                return string.Join(",", Array.ConvertAll(array, i => i.ToString(CultureInfo.InvariantCulture)));
            }
            if (value is IFormattable f)
            {
                return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return value == null ? "" : value.ToString();
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                return text == "1";
            }
            if (type == typeof(int[]))
            {
                return text == "" ? new int[0] : Array.ConvertAll(text.Split(','), s => int.Parse(s, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Scramble(string text, int key)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
        }

        private static string Unscramble(string stored, int key)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(stored), key));
        }

        private static byte[] Xor(byte[] data, int key)
        {
            byte[] k = BitConverter.GetBytes(key);
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= k[i % 4];
            }
            return data;
        }
    }
}
