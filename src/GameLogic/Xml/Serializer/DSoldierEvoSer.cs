/*
 * Holds soldier evolution rows read from an XML table and looks them up by one field at a time.
 * The loader calls OnLogicExportXml once per row, and the first call sizes the array. Each lookup
 * then scans that array in table order and returns the first matching row. It returns null before
 * loading and after Destroy. Two lookups drop the last two digits of a level type, so they match a
 * whole family of levels rather than one exact value. Two others match on the name of the first or
 * second consume item.
 */
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic;
using Civilization.Lanuch.XML;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSoldierEvoSer : XmlSerializer
    {
        /// <summary>
        /// Filled row by row by OnLogicExportXml; stays null until the first row arrives and again
        /// after Destroy.
        /// </summary>
        [SerializeField]
        private DSoldierEvoInfo[] mArrays;

        public DSoldierEvoSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("SoldierEvolution"); } }

        /// <summary>
        /// 读取 XML
        /// </summary>
        /// <param name="iMaxRows"></param>
        /// <param name="iRow"></param>
        /// <param name="table"></param>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            // Allocated on the first row only; later rows of the same load reuse this array, so
            // iRow must stay below the iMaxRows given on that first call.
            if (null == mArrays)
            {
                mArrays = new DSoldierEvoInfo[iMaxRows];
            }
            mArrays[iRow] = new DSoldierEvoInfo(table);
        }

        public override void Destroy()
        {
            // Dropping the array makes the next load allocate afresh, sized by its own iMaxRows.
            this.mArrays = null;
            base.Destroy();
        }

        public DSoldierEvoInfo GetBySoldierLvType(int soldierLvType)
        {
            if (null == mArrays) { return null; }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].SoldierLvType == soldierLvType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DSoldierEvoInfo GetByTargetSoldierLvType(int targetSoldierLvType)
        {
            if (null == mArrays) { return null; }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].TargetSoldierLvType == targetSoldierLvType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DSoldierEvoInfo GetUpgradeByTargetSoldierLvType(int targetSoldierLvType)
        {
            if (null == mArrays) { return null; }

            // Compares the level type without its last two digits. For example, 10305 becomes
            // "103" and matches the first row whose target type is 103 followed by any two digits.
            // Values need at least two digits for Remove to succeed.
            string strTargetLvType = targetSoldierLvType.ToString();
            strTargetLvType = strTargetLvType.Remove(strTargetLvType.Length - 2, 2);
            for (int i = 0; i < mArrays.Length; ++i)
            {
                string strLvType = mArrays[i].TargetSoldierLvType.ToString();
                strLvType = strLvType.Remove(strLvType.Length - 2, 2);
                if (null != mArrays[i] && strLvType == strTargetLvType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DSoldierEvoInfo GetUpgradeBySoldierLvType(int soldierLvType)
        {
            if (null == mArrays) { return null; }
            // Same trimming as the target lookup, applied to SoldierLvType: 2101 and 2199 both
            // reduce to "21" and find the same first row.
            string strSoldierLvType = soldierLvType.ToString();
            strSoldierLvType = strSoldierLvType.Remove(strSoldierLvType.Length - 2, 2);
            for (int i = 0; i < mArrays.Length; ++i)
            {
                string strLvType = mArrays[i].SoldierLvType.ToString();
                strLvType = strLvType.Remove(strLvType.Length - 2, 2);
                if (null != mArrays[i] && strLvType == strSoldierLvType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the first consume item's name, but only in rows that list at least two
        /// consume items.
        /// </summary>
        public DSoldierEvoInfo GetByUpConsumeItem1(string consumteItem1)
        {
            if (null == mArrays) { return null; }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && null != mArrays[i].ConsumeItem && mArrays[i].ConsumeItem.Count >= 2 && mArrays[i].ConsumeItem[0].ItemName == consumteItem1)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the second consume item's name; the Count check keeps index 1 in range.
        /// </summary>
        public DSoldierEvoInfo GetByUpConsumeItem2(string consumteItem2)
        {
            if (null == mArrays) { return null; }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && null != mArrays[i].ConsumeItem && mArrays[i].ConsumeItem.Count >= 2 && mArrays[i].ConsumeItem[1].ItemName == consumteItem2)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
