using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// A "name:value" pair read from one piece of a table column. The subclasses fix the types of
    /// the two halves by their prefix: I for int, S for string (II_ is int:int, SI_ string:int and
    /// so on).
    /// </summary>
    [System.Serializable]
    public class CustomItemInfo
    {
        /// <summary>
        /// Splits the text at the first ':' and hands the halves to the subclass. Text without a
        /// ':' is taken as the name alone, with an empty value.
        /// </summary>
        public void SetValue(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return;
            }
            int index = strValue.IndexOf(':');
            if (index < 0)
            {
                SetPair(strValue, string.Empty);
            }
            else
            {
                SetPair(strValue.Substring(0, index), strValue.Substring(index + 1));
            }
        }

        protected virtual void SetPair(string strName, string strValue)
        {
        }

        protected static int ToInt(string strValue)
        {
            int value = 0;
            int.TryParse(strValue, out value);
            return value;
        }
    }

    [System.Serializable]
    public class II_ItemInfo : CustomItemInfo
    {
        [SerializeField]
        private int mItemName;
        [SerializeField]
        private int mItemVaule;

        public int ItemName { get { return mItemName; } }
        public int ItemVaule { get { return mItemVaule; } }

        protected override void SetPair(string strName, string strValue)
        {
            mItemName = ToInt(strName);
            mItemVaule = ToInt(strValue);
        }
    }

    [System.Serializable]
    public class IS_ItemInfo : CustomItemInfo
    {
        [SerializeField]
        private int mItemName;
        [SerializeField]
        private string mItemVaule;

        public int ItemName { get { return mItemName; } }
        public string ItemVaule { get { return mItemVaule; } }

        protected override void SetPair(string strName, string strValue)
        {
            mItemName = ToInt(strName);
            mItemVaule = strValue;
        }
    }

    [System.Serializable]
    public class SI_ItemInfo : CustomItemInfo
    {
        [SerializeField]
        private string mItemName;
        [SerializeField]
        private int mItemVaule;

        public string ItemName { get { return mItemName; } }
        public int ItemVaule { get { return mItemVaule; } }

        protected override void SetPair(string strName, string strValue)
        {
            mItemName = strName;
            mItemVaule = ToInt(strValue);
        }
    }

    [System.Serializable]
    public class SS_ItemInfo : CustomItemInfo
    {
        [SerializeField]
        private string mItemName;
        [SerializeField]
        private string mItemVaule;

        public string ItemName { get { return mItemName; } }
        public string ItemVaule { get { return mItemVaule; } }

        protected override void SetPair(string strName, string strValue)
        {
            mItemName = strName;
            mItemVaule = strValue;
        }
    }
}
