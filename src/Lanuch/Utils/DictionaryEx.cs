using System.Collections;
using System.Collections.Generic;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// A dictionary that keeps its entries in the order they were added, so that they can also be
    /// reached by position (GetKey, GetValue, GetTryValue); removing an entry moves the later ones
    /// up by one. Enumeration, Keys and Values follow that order.
    /// </summary>
    public class DictionaryEx<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> mDic = new Dictionary<TKey, TValue>();
        private readonly List<TKey> mKeys = new List<TKey>();

        public int Count
        {
            get { return mKeys.Count; }
        }

        /// <summary>
        /// Setting a key that is not there yet adds it at the end.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return mDic[key]; }
            set
            {
                if (!mDic.ContainsKey(key))
                {
                    mKeys.Add(key);
                }
                mDic[key] = value;
            }
        }

        public List<TKey> Keys
        {
            get { return new List<TKey>(mKeys); }
        }

        public List<TValue> Values
        {
            get
            {
                List<TValue> values = new List<TValue>(mKeys.Count);
                for (int i = 0; i < mKeys.Count; i++)
                {
                    values.Add(mDic[mKeys[i]]);
                }
                return values;
            }
        }

        public void Add(TKey key, TValue value)
        {
            mDic.Add(key, value);
            mKeys.Add(key);
        }

        public bool ContainsKey(TKey key)
        {
            return mDic.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return mDic.TryGetValue(key, out value);
        }

        public bool Remove(TKey key)
        {
            if (mDic.Remove(key))
            {
                mKeys.Remove(key);
                return true;
            }
            return false;
        }

        public void Clear()
        {
            mDic.Clear();
            mKeys.Clear();
        }

        public TKey GetKey(int index)
        {
            return mKeys[index];
        }

        public TValue GetValue(int index)
        {
            return mDic[mKeys[index]];
        }

        /// <summary>
        /// Gives the value at position index; false, with the default value, when there is none.
        /// </summary>
        public bool GetTryValue(int index, out TValue value)
        {
            if (index >= 0 && index < mKeys.Count)
            {
                value = mDic[mKeys[index]];
                return true;
            }
            value = default(TValue);
            return false;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for (int i = 0; i < mKeys.Count; i++)
            {
                TKey key = mKeys[i];
                yield return new KeyValuePair<TKey, TValue>(key, mDic[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
