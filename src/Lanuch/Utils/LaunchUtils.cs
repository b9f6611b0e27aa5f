using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// String, number and byte helpers of the launch layer.
    /// </summary>
    public static class LaunchUtils
    {
        public static string StringBuilder(params object[] args)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    sb.Append(args[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The pieces of str between separators; an empty array for a null or empty text.
        /// </summary>
        public static string[] Split(string str, char separator)
        {
            if (string.IsNullOrEmpty(str))
            {
                return new string[0];
            }
            return str.Split(separator);
        }

        /// <summary>
        /// "true" or "1" give true, "false" or "0" give false, anything else the default.
        /// </summary>
        public static bool BoolParse(string str, bool defaultValue)
        {
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Trim();
                bool value;
                if (bool.TryParse(str, out value))
                {
                    return value;
                }
                if (str == "1")
                {
                    return true;
                }
                if (str == "0")
                {
                    return false;
                }
            }
            return defaultValue;
        }

        public static float FloatParse(string str, float defaultValue)
        {
            float value;
            if (!string.IsNullOrEmpty(str) && float.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// A hex colour, "#RRGGBB" or "#RRGGBBAA" with or without the '#'; anything else gives
        /// white.
        /// </summary>
        public static Color ColorParse(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Trim().TrimStart('#');
                uint rgba;
                if ((str.Length == 6 || str.Length == 8) && uint.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
                {
                    if (str.Length == 6)
                    {
                        rgba = (rgba << 8) | 0xFF;
                    }
                    return new Color(((rgba >> 24) & 0xFF) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
                }
            }
            return Color.white;
        }

        /// <summary>
        /// One key for a pair of small numbers: high in the upper 16 bits, low in the lower.
        /// </summary>
        public static int GenerateKey(int high, int low)
        {
            return (high << 16) | (low & 0xFFFF);
        }

        /// <summary>
        /// The MD5 of the UTF-8 text, as 32 lowercase hex digits.
        /// </summary>
        public static string GetStringMd5(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? string.Empty));
                System.Text.StringBuilder sb = new System.Text.StringBuilder(hash.Length * 2);
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The UTF-8 text in length bytes from position, up to its first zero.
        /// </summary>
        public static string GetUTF8String(ref byte[] bytes, int position, int length)
        {
            return Encoding.UTF8.GetString(bytes, position, length).Split('\0')[0];
        }

        /// <summary>
        /// The UTF-16 (little-endian) text in length bytes from position, up to its first zero.
        /// </summary>
        public static string GetUniCodeString(ref byte[] bytes, int position, int length)
        {
            return Encoding.Unicode.GetString(bytes, position, length).Split('\0')[0];
        }

        /// <summary>
        /// Quits after an error the game cannot go on from.
        /// </summary>
        public static void OnErrorQuit()
        {
            Application.Quit();
        }
    }
}
