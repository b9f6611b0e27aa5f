/*
 * Loads the hero level breach table row by row and answers what a hero at a given level limit
 * breaks through to. OnLogicExportXml fills mArrays one row at a time and sizes it on the first
 * call; each of the three lookups then scans every row. Within a row, the level is matched against
 * HeroLevelLimit first and HeroLevelLimitBreach1 second. A level at the base limit reads the first
 * breach values, and one at the first breach reads the second. After Destroy the lookups return 0
 * or an empty string.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class HeroLevelBreachSerializer : XmlSerializer
    {
        public const string FileName = "HeroLevelBreach";
        [SerializeField]
        private HeroLevelBreachInfo[] mArrays;
        public HeroLevelBreachSerializer() : base()
        {
        }

        /// <summary>
        /// The array is sized from iMaxRows on the first call and kept for later calls. Each row
        /// then writes its own index, so iRow has to stay below that first iMaxRows.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new HeroLevelBreachInfo[iMaxRows];
            }
            mArrays[iRow] = new HeroLevelBreachInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// 获取武将突破后的等级
        /// </summary>
        /// <param name="val">武将等级</param>
        /// <returns>返回突破后的等级</returns>
        public int GetNewBreakLevel(int val)
        {
            // 0 is returned both when no row matches and when the table is not loaded.
            int lv = 0;
            if (null != mArrays)
            {
                // The loop has no break, so when several rows match, the last one wins.
                for (int i = 0; i < mArrays.Length; i++)
                {
                    HeroLevelBreachInfo info = mArrays[i];
                    if (null != info)
                    {
                        // Example: a row with 60, 70, 80 gives 70 for val 60 and 80 for val 70.
                        // Val 80 matches neither field and gives 0 unless another row lists it.
                        if (info.HeroLevelLimit == val)
                        {
                            lv = info.HeroLevelLimitBreach1;
                        }
                        else if (info.HeroLevelLimitBreach1 == val)
                        {
                            lv = info.HeroLevelLimitBreach2;
                        }
                    }
                }
            }
            return lv;
        }

        /// <summary>
        /// Returns the amount part of the consume string for the breach that val leads to.
        /// BreachConsumeItem1 is used when val equals HeroLevelLimit, and BreachConsumeItem2 when
        /// it equals HeroLevelLimitBreach1. The last matching row wins.
        /// </summary>
        public int GetBreakAmount(int val)
        {
            int amount = 0;
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    HeroLevelBreachInfo info = mArrays[i];
                    if (null != info)
                    {
                        if (info.HeroLevelLimit == val)
                        {
                            // The string is read as "itemID:amount", so "2001:5" gives 5. If the
                            // split does not yield exactly two non-empty parts, amount keeps its
                            // earlier value or 0.
                            string[] temp = API.StringHelper.Split(info.BreachConsumeItem1,
                                ':', StringSplitOptions.RemoveEmptyEntries);
                            if (null != temp && temp.Length == 2)
                            {
                                amount = API.StringHelper.IntParse(
                                    temp[1], 0);
                            }
                        }
                        else if (info.HeroLevelLimitBreach1 == val)
                        {
                            string[] temp = API.StringHelper.Split(info.BreachConsumeItem2,
                                ':', StringSplitOptions.RemoveEmptyEntries);
                            if (null != temp && temp.Length == 2)
                            {
                                amount = API.StringHelper.IntParse(
                                    temp[1], 0);
                            }
                        }
                    }
                }
            }
            return amount;
        }

        /// <summary>
        /// Mirrors GetBreakAmount but returns the item ID part, so "2001:5" gives "2001".
        /// string.Empty means no match or a malformed string. For the same val, both methods settle
        /// on the same row, so their results pair up.
        /// </summary>
        public string GetBreakItemID(int val)
        {
            string itemID = string.Empty;
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    HeroLevelBreachInfo info = mArrays[i];
                    if (null != info)
                    {
                        if (info.HeroLevelLimit == val)
                        {
                            string[] temp = API.StringHelper.Split(info.BreachConsumeItem1,
                                ':', StringSplitOptions.RemoveEmptyEntries);
                            if (null != temp && temp.Length == 2)
                            {
                                itemID = temp[0];
                            }
                        }
                        else if (info.HeroLevelLimitBreach1 == val)
                        {
                            string[] temp = API.StringHelper.Split(info.BreachConsumeItem2,
                                ':', StringSplitOptions.RemoveEmptyEntries);
                            if (null != temp && temp.Length == 2)
                            {
                                itemID = temp[0];
                            }
                        }
                    }
                }
            }
            return itemID;
        }
    }
}
