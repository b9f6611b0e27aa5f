using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Parsing, formatting and small object helpers shared by the game logic. Every parser returns
    /// its fallback for a null, empty or unreadable string and reads numbers in the invariant
    /// culture.
    /// </summary>
    public class UtilTools
    {
        private static readonly HttpClient mHttpClient = new HttpClient();
        private static readonly StringHelper mParser = new StringHelper();

        public int IntParse(string str, int defaultValue = 0)
        {
            return mParser.IntParse(str, defaultValue);
        }

        public long LongParse(string str, long defaultValue = 0)
        {
            return mParser.LongParse(str, defaultValue);
        }

        public float FloatParse(string str, float defaultValue = 0)
        {
            return mParser.FloatParse(str, defaultValue);
        }

        public double DoubleParse(string str, double defaultValue = 0)
        {
            double value;
            if (!string.IsNullOrEmpty(str) && double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public byte ByteParse(string str, byte defaultValue = 0)
        {
            byte value;
            if (!string.IsNullOrEmpty(str) && byte.TryParse(str.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads "true"/"false" in any case and "1"/"0"; anything else gives the fallback.
        /// </summary>
        public bool BoolParse(string str, bool defaultValue = false)
        {
            return mParser.BoolParse(str, defaultValue);
        }

        /// <summary>
        /// "1,2,3" gives [1, 2, 3]; empty pieces are skipped, unreadable ones give 0.
        /// </summary>
        public int[] ParseIntArray(string str, char split = ',')
        {
            string[] values = SplitText(str, split);
            List<int> result = new List<int>();
            for (int i = 0; i < values.Length; i++)
            {
                if (!string.IsNullOrEmpty(values[i]))
                {
                    result.Add(IntParse(values[i]));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Vectors are joined by ';' and their parts by split: "1,2;3,4" gives (1,2) and (3,4).
        /// </summary>
        public Vector2[] ParseVector2Array(string str, char split = ',')
        {
            List<Vector2> result = new List<Vector2>();
            string[] values = SplitText(str, ';');
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (!string.IsNullOrEmpty(values[i]))
                    {
                        float[] v = ParseFloats(values[i], split, 2);
                        result.Add(new Vector2(v[0], v[1]));
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// As ParseVector2Array, with three parts per vector.
        /// </summary>
        public Vector3[] ParseVector3Array(string str, char split = ',')
        {
            List<Vector3> result = new List<Vector3>();
            string[] values = SplitText(str, ';');
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (!string.IsNullOrEmpty(values[i]))
                    {
                        float[] v = ParseFloats(values[i], split, 3);
                        result.Add(new Vector3(v[0], v[1], v[2]));
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Amounts with thousands separators, "1,234,567". With shortForm, amounts of a hundred
        /// thousand and more are cut to one decimal with K or M: 123456 gives "123.4K", 2500000
        /// gives "2.5M".
        /// </summary>
        public string CurrencyToString(long value, bool shortForm = true)
        {
            if (shortForm)
            {
                long abs = Math.Abs(value);
                if (abs >= 1000000)
                {
                    return (Math.Truncate(value / 100000.0) / 10).ToString("0.#", CultureInfo.InvariantCulture) + "M";
                }
                if (abs >= 100000)
                {
                    return (Math.Truncate(value / 100.0) / 10).ToString("0.#", CultureInfo.InvariantCulture) + "K";
                }
            }
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Seconds as "hh:mm:ss", with the days in front, "d:hh:mm:ss", from one day on. A negative
        /// count shows as zero.
        /// </summary>
        public string ConvertSecondToDate(long seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            long days = seconds / 86400;
            long hours = seconds % 86400 / 3600;
            long mins = seconds % 3600 / 60;
            long secs = seconds % 60;
            if (days > 0)
            {
                return string.Format("{0}:{1:00}:{2:00}:{3:00}", days, hours, mins, secs);
            }
            return string.Format("{0:00}:{1:00}:{2:00}", hours, mins, secs);
        }

        /// <summary>
        /// Splits seconds into days, hours, minutes and seconds; a negative count gives zeros.
        /// </summary>
        public void ConvertSecondToDate(long seconds, ref int day, ref int hour, ref int min, ref int sec)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            day = (int)(seconds / 86400);
            hour = (int)(seconds % 86400 / 3600);
            min = (int)(seconds % 3600 / 60);
            sec = (int)(seconds % 60);
        }

        /// <summary>
        /// True when the last time falls on an earlier day than now; both are seconds on the
        /// GameTime.GetServerTimestamp scale. A daily reward claimed at lastTime can be claimed
        /// again exactly then.
        /// </summary>
        public bool CompareTime(long now, long lastTime)
        {
            DateTime nowDay = new DateTime().AddSeconds(Math.Max(0, now)).Date;
            DateTime lastDay = new DateTime().AddSeconds(Math.Max(0, lastTime)).Date;
            return lastDay < nowDay;
        }

        /// <summary>
        /// Rounds to the given number of decimals; 12.345 with 1 gives 12.3.
        /// </summary>
        public float KeepFloat(float value, int decimals)
        {
            return (float)Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// One key for a pair: high in the upper 16 bits and low in the lower 16, so pairs of
        /// values from 0 to 65535 never share a key.
        /// </summary>
        public int Mergeint(int high, int low)
        {
            return (high << 16) | (low & 0xFFFF);
        }

        /// <summary>
        /// One element picked at random; 0 for a null or empty array.
        /// </summary>
        public int GetRandom(int[] values)
        {
            if (values == null || values.Length == 0)
            {
                return 0;
            }
            return values[UnityEngine.Random.Range(0, values.Length)];
        }

        /// <summary>
        /// A new array with the same elements, so changing one leaves the other as it was.
        /// </summary>
        public T[] DeepCopy<T>(T[] values)
        {
            if (values == null)
            {
                return null;
            }
            T[] copy = new T[values.Length];
            Array.Copy(values, copy, values.Length);
            return copy;
        }

        /// <summary>
        /// The value at index, boxed as the type it was stored with.
        /// </summary>
        public object GetVarList(VarStore args, int index)
        {
            switch (args.GetVarType(index))
            {
                case VAR_TYPE.VAR_TYPE_BOOL: return args.GetBool(index);
                case VAR_TYPE.VAR_TYPE_BYTE: return args.GetByte(index);
                case VAR_TYPE.VAR_TYPE_SHORT: return args.GetShort(index);
                case VAR_TYPE.VAR_TYPE_INT: return args.GetInt(index);
                case VAR_TYPE.VAR_TYPE_INT64: return args.GetInt64(index);
                case VAR_TYPE.VAR_TYPE_FLOAT: return args.GetFloat(index);
                case VAR_TYPE.VAR_TYPE_DOUBLE: return args.GetDouble(index);
                case VAR_TYPE.VAR_TYPE_STRING: return args.GetString(index);
                case VAR_TYPE.VAR_TYPE_WIDESTR: return args.GetWideStr(index);
                default: return args.GetObject(index);
            }
        }

        /// <summary>
        /// Hex text, "#RRGGBB" or "RRGGBBAA", to a colour; anything else gives white.
        /// </summary>
        public Color ColorHx16toRGB(string hex)
        {
            return API.StringHelper.ColorParse(hex);
        }

        /// <summary>
        /// Sets the layer on the object and everything below it.
        /// </summary>
        public void SetLayer(GameObject obj, string layerName)
        {
            if (obj == null)
            {
                return;
            }
            SetLayer(obj.transform, LayerMask.NameToLayer(layerName));
        }

        private void SetLayer(Transform trans, int layer)
        {
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; i++)
            {
                SetLayer(trans.GetChild(i), layer);
            }
        }

        /// <summary>
        /// True when the position lies outside the main camera's view, or there is no camera.
        /// </summary>
        public bool IsOutScreen(Transform trans)
        {
            UnityEngine.Camera camera = UnityEngine.Camera.main;
            if (trans == null || camera == null)
            {
                return true;
            }
            Vector3 view = camera.WorldToViewportPoint(trans.position);
            return view.z < 0 || view.x < 0 || view.x > 1 || view.y < 0 || view.y > 1;
        }

        /// <summary>
        /// Finds the first "x,y" of the pattern, writes it to pos and shows it as a green "(x,y)".
        /// Without a match the text and pos are left as they are.
        /// </summary>
        public string TranslatePos(string text, ref Vector2 pos, string pattern)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            Match match = Regex.Match(text, pattern);
            if (!match.Success || match.Groups.Count < 3)
            {
                return text;
            }
            pos = new Vector2(IntParse(match.Groups[1].Value), IntParse(match.Groups[2].Value));
            return text.Substring(0, match.Index) + PosText(match) + text.Substring(match.Index + match.Length);
        }

        /// <summary>
        /// Shows every "x,y" of the pattern in the text as a green "(x,y)".
        /// </summary>
        public string TranslateCityName(string text, string pattern)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Regex.Replace(text, pattern, delegate (Match match) { return match.Groups.Count < 3 ? match.Value : PosText(match); });
        }

        private string PosText(Match match)
        {
            return string.Concat("<color=#00ff00>(", match.Groups[1].Value, ",", match.Groups[2].Value, ")</color>");
        }

        /// <summary>
        /// URL-encodes the bytes, so text in any encoding can go into a query string.
        /// </summary>
        public string enCode(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            return Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(bytes, 0, bytes.Length));
        }

        /// <summary>
        /// The first length bytes as hex, two upper-case digits a byte: { 0x1A, 0x02 } gives "1A02".
        /// </summary>
        public string byteToHexStr(byte[] bytes, uint length)
        {
            StringBuilder text = new StringBuilder();
            if (bytes != null)
            {
                for (int i = 0; i < length && i < bytes.Length; i++)
                {
                    text.Append(bytes[i].ToString("X2"));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Signs a request with the access key: HMAC-SHA1, in base64, over the method, the path,
        /// the body and the headers and query values sorted by name, one per line as name:value.
        /// </summary>
        public string signature(string path, string method, string body, Dictionary<string, string> headers, Dictionary<string, string> query, string key)
        {
            StringBuilder text = new StringBuilder();
            text.Append(method).Append('\n').Append(path).Append('\n').Append(body ?? string.Empty).Append('\n');
            AppendSorted(text, headers);
            AppendSorted(text, query);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key ?? string.Empty)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text.ToString())));
            }
        }

        private void AppendSorted(StringBuilder text, Dictionary<string, string> values)
        {
            if (values == null)
            {
                return;
            }
            List<string> names = new List<string>(values.Keys);
            names.Sort(string.CompareOrdinal);
            for (int i = 0; i < names.Count; i++)
            {
                text.Append(names[i]).Append(':').Append(values[names[i]]).Append('\n');
            }
        }

        /// <summary>
        /// Posts the body with the headers and calls back on the main thread with whether the
        /// request succeeded and the answer's text (or the error).
        /// </summary>
        public void StartUnityWebRequestPost(string url, string body, Dictionary<string, string> headers, Action<bool, string> callback)
        {
            API.UpdateFrame.StartCoroutine(PostRequest(url, body, headers, callback));
        }

        private IEnumerator PostRequest(string url, string body, Dictionary<string, string> headers, Action<bool, string> callback)
        {
            Task<string> task = Post(url, body, headers);
            while (!task.IsCompleted)
            {
                yield return null;
            }
            if (callback != null)
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    callback(true, task.Result);
                }
                else
                {
                    callback(false, task.Exception != null ? task.Exception.GetBaseException().Message : string.Empty);
                }
            }
        }

        private async Task<string> Post(string url, string body, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            string contentType = "application/json";
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = header.Value;
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            request.Content = new StringContent(body ?? string.Empty, Encoding.UTF8, contentType);
            HttpResponseMessage response = await mHttpClient.SendAsync(request).ConfigureAwait(false);
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return text;
        }

        private string[] SplitText(string str, char split)
        {
            if (string.IsNullOrEmpty(str))
            {
                return new string[0];
            }
            return str.Split(split);
        }

        private float[] ParseFloats(string str, char split, int count)
        {
            float[] result = new float[count];
            string[] parts = SplitText(str, split);
            for (int i = 0; i < count && i < parts.Length; i++)
            {
                result[i] = FloatParse(parts[i]);
            }
            return result;
        }
    }
}
