/*
 * Holds the SoldierSubTypeLv rows, finds a row by SoldierLvType, and walks the upgrade chain one
 * step. The next step is the row with the same SubType and a Level one higher. The icon and
 * has-next helpers both start from the same type lookup. All answers are null, false or empty when
 * no rows are held.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoldierSubTypeLvSerializer : Serializer
    {
        public const string FileName = "SoldierSubTypeLv";

        [SerializeField]
        private SoldierLvTypeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public SoldierLvTypeInfo GetSoldierInfoByType(int soldierLvType)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // The first row with the given SoldierLvType is taken as the current one. Any
                // later row with the same key is ignored.
                if (mArrays[i] != null && mArrays[i].SoldierLvType == soldierLvType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The row one level above in the same sub type; false when there is none.
        /// </summary>
        public bool GetNextLvSoldier(int soldierLvType, ref SoldierLvTypeInfo nextInfo)
        {
            // The current row must be found first, because its SubType and Level define what next
            // means. An unknown type ends the search with false.
            SoldierLvTypeInfo current = GetSoldierInfoByType(soldierLvType);
            if (current == null || mArrays == null)
            {
                return false;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Example: for a current row with SubType 3 and Level 2, the first row with
                // SubType 3 and Level 3 is chosen. The current row itself can never match, since
                // its Level differs.
                if (mArrays[i] != null && mArrays[i].SubType == current.SubType && mArrays[i].Level == current.Level + 1)
                {
                    // nextInfo is written only on success. On a false result, the caller's
                    // variable keeps whatever it held before.
                    nextInfo = mArrays[i];
                    return true;
                }
            }
            return false;
        }

        public bool ConatinerNextLvSoldier(int soldierLvType)
        {
            // The row itself is thrown away; this only reports whether a next level exists.
            SoldierLvTypeInfo nextInfo = null;
            return GetNextLvSoldier(soldierLvType, ref nextInfo);
        }

        public string GetSoldierIcon(int soldierLvType)
        {
            SoldierLvTypeInfo info = GetSoldierInfoByType(soldierLvType);
            // An unknown type gives an empty string, while a found row's Icon is returned as
            // stored.
            return info == null ? string.Empty : info.Icon;
        }
    }
}
