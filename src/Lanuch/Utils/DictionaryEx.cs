using System.Collections.Generic;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// A dictionary that also keeps its entries in the order they were added, so that they can be
    /// reached by position (GetKey, GetValue, GetTryValue); removing an entry moves the later ones
    /// up by one. Enumeration, Keys and Values follow that order. Entries are added and removed
    /// through this type; seen as a plain Dictionary it is read only.
    /// </summary>
    public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// The keys in the order they were added.
        /// </summary>
        public List<TKey> mList = new List<TKey>();

        /// <summary>
        /// Setting a key that is not there yet adds it at the end.
        /// </summary>
        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set
            {
                if (!ContainsKey(key))
                {
                    mList.Add(key);
                }
                base[key] = value;
            }
        }

        public new List<TKey> Keys
        {
            get { return new List<TKey>(mList); }
        }

        public new List<TValue> Values
        {
            get
            {
                List<TValue> values = new List<TValue>(mList.Count);
                for (int i = 0; i < mList.Count; i++)
                {
                    values.Add(base[mList[i]]);
                }
                return values;
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            mList.Add(key);
        }

        public new bool Remove(TKey key)
        {
            if (base.Remove(key))
            {
                mList.Remove(key);
                return true;
            }
            return false;
        }

        public new void Clear()
        {
            base.Clear();
            mList.Clear();
        }

        public TKey GetKey(int index)
        {
            return mList[index];
        }

        public TValue GetValue(int index)
        {
            return base[mList[index]];
        }

        /// <summary>
        /// Gives the value at position index; false, with the default value, when there is none.
        /// </summary>
        public bool GetTryValue(int index, out TValue value)
        {
            if (index >= 0 && index < mList.Count)
            {
                value = base[mList[index]];
                return true;
            }
            value = default(TValue);
            return false;
        }

        public new IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for (int i = 0; i < mList.Count; i++)
            {
                TKey key = mList[i];
                yield return new KeyValuePair<TKey, TValue>(key, base[key]);
            }
        }
    }
}
