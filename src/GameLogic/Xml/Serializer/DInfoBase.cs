/*
 * Supplies the shared parsing helpers that table row classes inherit. Every list helper splits a
 * cell with LaunchUtils.Split, converts each segment and returns a new list, so none returns null.
 * Only ParseListII and ParseInt32List skip empty segments; the other typed helpers pass every
 * segment to their converter as it is.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DInfoBase
    {
        public DInfoBase()
        {

        }

        /// <summary>
        /// Builds one T per non-empty segment, creating it with Activator.CreateInstance&lt;T&gt;
        /// and passing the segment text to SetValue. The constraint does not include new(), so a T
        /// without a public parameterless constructor fails only at run time. For the segments a,
        /// empty and b, the result has two items.
        /// </summary>
        protected List<T> ParseListII<T>(string strl, char split = ',') where T : CustomItemInfo
        {
            List<T> temp = new List<T>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                string value = string.Empty;
                for (int i = 0; i < values.Length; i++)
                {
                    value = values[i];
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    T item = System.Activator.CreateInstance<T>();
                    item.SetValue(value);
                    temp.Add(item);
                }
            }
            return temp;
        }

        /// <summary>
        /// Parses a single cell into one item, the same way ParseListII treats one segment. A null
        /// or empty cell returns null instead of an item.
        /// </summary>
        public T GetItemInfo<T>(string strl) where T : CustomItemInfo
        {
            if (string.IsNullOrEmpty(strl))
            {
                return null;
            }
            T item = System.Activator.CreateInstance<T>();
            item.SetValue(strl);
            return item;
        }

        public List<int> ParseInt32List(string strl, char split = ',')
        {
            List<int> temp = new List<int>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Empty segments are dropped here, so the segments 1, empty and 2 give the
                    // list [1, 2].
                    if (!string.IsNullOrEmpty(values[i]))
                    { temp.Add(API.Tools.IntParse(values[i])); }
                }
            }
            return temp;
        }

        public List<long> ParseInt64List(string strl, char split = ',')
        {
            List<long> temp = new List<long>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Unlike ParseInt32List, every segment goes to LongParse, empty ones included.
                    // So the list length always equals the number of segments Split returns, and
                    // the float, double, bool and byte helpers behave the same way.
                    temp.Add(API.Tools.LongParse(values[i]));
                }
            }
            return temp;
        }

        public List<float> ParseFloatList(string strl, char split = ',')
        {
            List<float> temp = new List<float>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    temp.Add(API.Tools.FloatParse(values[i]));
                }
            }
            return temp;
        }

        public List<double> ParseDoubleList(string strl, char split = ',')
        {
            List<double> temp = new List<double>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    temp.Add(API.Tools.DoubleParse(values[i]));
                }
            }
            return temp;
        }

        public List<bool> ParseBoolList(string strl, char split = ',')
        {
            List<bool> temp = new List<bool>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    temp.Add(API.Tools.BoolParse(values[i]));
                }
            }
            return temp;
        }

        public List<byte> ParseByteList(string strl, char split = ',')
        {
            List<byte> temp = new List<byte>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    temp.Add(API.Tools.ByteParse(values[i]));
                }
            }
            return temp;
        }

        public List<string> ParseStringList(string strl, char split = ',')
        {
            List<string> temp = new List<string>();
            string[] values = LaunchUtils.Split(strl, split);
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Segments are copied as they are, empty strings included.
                    temp.Add(values[i]);
                }
            }
            return temp;
        }

        public List<Vector2> ParseVector2List(string strl, char split = ',')
        {
            // Vector lists are built by API.Tools from the whole cell, so the separator handling
            // comes from ParseVector2Array and ParseVector3Array rather than from this class.
            return new List<Vector2>(API.Tools.ParseVector2Array(strl, split));
        }

        public List<Vector3> ParseVector3List(string strl, char split = ',')
        {
            return new List<Vector3>(API.Tools.ParseVector3Array(strl, split));
        }
    }
}
