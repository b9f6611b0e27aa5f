using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Civilization.Launch.Language;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// String building, splitting and parsing for table cells, config values and UI text. Every
    /// parser returns its fallback for a null, empty or unreadable string; numbers are read in the
    /// invariant culture, so "1.5" is one and a half wherever the game runs.
    /// </summary>
    public class StringHelper
    {
        private StringBuilder mBuilder = new StringBuilder(256);

        /// <summary>
        /// Joins the values' text in order; a null value adds nothing.
        /// </summary>
        public string StringBuilder(params object[] args)
        {
            if (args == null)
            {
                return string.Empty;
            }
            mBuilder.Length = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] != null)
                {
                    mBuilder.Append(args[i]);
                }
            }
            return mBuilder.ToString();
        }

        /// <summary>
        /// A null or empty string gives an empty array.
        /// </summary>
        public string[] Split(string str, char separator, StringSplitOptions options = StringSplitOptions.None)
        {
            if (string.IsNullOrEmpty(str))
            {
                return new string[0];
            }
            return str.Split(new char[] { separator }, options);
        }

        public string[] Split(string str, char[] separators, StringSplitOptions options = StringSplitOptions.None)
        {
            if (string.IsNullOrEmpty(str))
            {
                return new string[0];
            }
            return str.Split(separators, options);
        }

        /// <summary>
        /// "1,2,3" gives [1, 2, 3]; empty pieces are skipped and unreadable ones give 0.
        /// </summary>
        public List<int> SplitInt(string str, char separator = ',')
        {
            List<int> result = new List<int>();
            string[] values = Split(str, separator, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < values.Length; i++)
            {
                result.Add(IntParse(values[i]));
            }
            return result;
        }

        /// <summary>
        /// "1:30;2:40" with ';' and ':' gives {1: 30, 2: 40}. A pair without both parts is skipped
        /// and a repeated key keeps its last value.
        /// </summary>
        public Dictionary<int, int> SplitDict(string str, char pairSeparator, char keySeparator)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            string[] pairs = Split(str, pairSeparator, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] kv = Split(pairs[i], keySeparator);
                if (kv.Length >= 2)
                {
                    result[IntParse(kv[0])] = IntParse(kv[1]);
                }
            }
            return result;
        }

        /// <summary>
        /// As SplitDict, with the values kept as text.
        /// </summary>
        public Dictionary<int, string> SplitDictToIntStr(string str, char pairSeparator, char keySeparator)
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            string[] pairs = Split(str, pairSeparator, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] kv = Split(pairs[i], keySeparator);
                if (kv.Length >= 2)
                {
                    result[IntParse(kv[0])] = kv[1];
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces each entry of from with the entry of to at the same index, in order.
        /// </summary>
        public string Replace(string str, string[] from, string[] to)
        {
            if (string.IsNullOrEmpty(str) || from == null || to == null)
            {
                return str;
            }
            int count = Math.Min(from.Length, to.Length);
            for (int i = 0; i < count; i++)
            {
                if (!string.IsNullOrEmpty(from[i]))
                {
                    str = str.Replace(from[i], to[i]);
                }
            }
            return str;
        }

        public int IntParse(string str, int defaultValue = 0)
        {
            int value;
            if (!string.IsNullOrEmpty(str) && int.TryParse(str.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public long LongParse(string str, long defaultValue = 0)
        {
            long value;
            if (!string.IsNullOrEmpty(str) && long.TryParse(str.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public float FloatParse(string str, float defaultValue = 0)
        {
            float value;
            if (!string.IsNullOrEmpty(str) && float.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads "true"/"false" in any case and "1"/"0".
        /// </summary>
        public bool BoolParse(string str, bool defaultValue = false)
        {
            if (string.IsNullOrEmpty(str))
            {
                return defaultValue;
            }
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
            return defaultValue;
        }

        /// <summary>
        /// Reads a hex colour, "#RRGGBB" or "#RRGGBBAA" with or without the '#'. Anything else
        /// gives white.
        /// </summary>
        public Color ColorParse(string str)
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
        /// Wraps the text in a rich-text colour tag; color is hex without the '#'.
        /// </summary>
        public string SetColor(string str, string color)
        {
            return StringBuilder("<color=#", color, ">", str, "</color>");
        }

        /// <summary>
        /// Two digits at least, so 5 gives "05".
        /// </summary>
        public string GetIntTime(int value)
        {
            return value.ToString("00");
        }

        /// <summary>
        /// "x,y"; missing or unreadable parts are 0.
        /// </summary>
        public Vector2 ParseVector2(string str)
        {
            float[] v = ParseFloats(str, 2);
            return new Vector2(v[0], v[1]);
        }

        /// <summary>
        /// "x,y,z"; missing or unreadable parts are 0.
        /// </summary>
        public Vector3 ParseVector3(string str)
        {
            float[] v = ParseFloats(str, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        /// <summary>
        /// True only for three readable parts; otherwise value is left as zero.
        /// </summary>
        public bool TryParseVector3(string str, out Vector3 value)
        {
            value = Vector3.zero;
            string[] parts = Split(str, ',');
            if (parts.Length != 3)
            {
                return false;
            }
            float x, y, z;
            if (float.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                && float.TryParse(parts[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                value = new Vector3(x, y, z);
                return true;
            }
            return false;
        }

        /// <summary>
        /// As ParseVector2, also taking the "(x, y)" form that Vector2.ToString writes.
        /// </summary>
        public Vector2 Vector2Parse(string str)
        {
            return ParseVector2(StripBrackets(str));
        }

        /// <summary>
        /// As ParseVector3, also taking the "(x, y, z)" form that Vector3.ToString writes.
        /// </summary>
        public Vector3 Vector3Parse(string str)
        {
            return ParseVector3(StripBrackets(str));
        }

        /// <summary>
        /// Text that carries one version per language as "languageId:text" entries joined by '|',
        /// languageId being the number of Language.LanguageType, is replaced by the entry of the
        /// given language. Text without an entry for that language is left as it is.
        /// </summary>
        public void ResolveMoreLanguage(Language.LanguageType language, ref string str)
        {
            if (string.IsNullOrEmpty(str) || str.IndexOf(':') < 0)
            {
                return;
            }
            string[] entries = str.Split('|');
            string prefix = StringBuilder((int)language, ":");
            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].StartsWith(prefix, StringComparison.Ordinal))
                {
                    str = entries[i].Substring(prefix.Length);
                    return;
                }
            }
        }

        private string StripBrackets(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return str.Trim().TrimStart('(').TrimEnd(')');
        }

        private float[] ParseFloats(string str, int count)
        {
            float[] result = new float[count];
            string[] parts = Split(str, ',');
            for (int i = 0; i < count && i < parts.Length; i++)
            {
                result[i] = FloatParse(parts[i]);
            }
            return result;
        }
    }
}
