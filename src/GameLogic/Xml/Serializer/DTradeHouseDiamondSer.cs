/*
 * Keeps diamond trade rows from an XML table. It exposes the raw array, its length as the trade
 * count, and first-match lookups by uid or cost. OnLogicExportXml fills the array row by row after
 * sizing it on the first call. Destroy drops it, after which the count reads 0 and lookups return
 * null.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTradeHouseDiamondSer : XmlSerializer
    {
        [SerializeField]
        private DTradeHouseDiamondInfo[] mArrays;

        public DTradeHouseDiamondSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("TradeHouseDiamond"); } }

        /// <summary>
        /// Returns the stored array itself; null before loading.
        /// </summary>
        public DTradeHouseDiamondInfo[] Arrays { get { return mArrays; } }
        /// <summary>
        /// Zero before loading and after Destroy; otherwise the iMaxRows length, including any slot
        /// that was never filled.
        /// </summary>
        public int MaxTradeCount { get { return null == mArrays ? 0 : mArrays.Length; } }

        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DTradeHouseDiamondInfo[iMaxRows];
            }
            mArrays[iRow] = new DTradeHouseDiamondInfo(table);
        }
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }
        public DTradeHouseDiamondInfo GetByuid(int uid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].uid == uid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first row with this cost when several share it.
        /// </summary>
        public DTradeHouseDiamondInfo GetBycost(int cost)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].cost == cost)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
