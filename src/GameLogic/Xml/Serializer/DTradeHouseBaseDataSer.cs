/*
 * Stores trade house rows from an XML table and lets callers get the whole array or one row chosen
 * by a field. Rows come in through OnLogicExportXml, sized on the first call; DataIsEmpty is true
 * until then and after Destroy. Most lookups are exact-match linear scans that return the first
 * hit or null. GetByPos instead accepts any row within 25 units on both map axes and logs an error
 * when none is close enough.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTradeHouseBaseDataSer : XmlSerializer
    {
        [SerializeField]
        private DTradeHouseBaseDataInfo[] mArrays;

        public DTradeHouseBaseDataSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("TradeHouseBaseData"); } }

        /// <summary>
        /// The first row fixes the array length; every row of the load must use an iRow below it.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DTradeHouseBaseDataInfo[iMaxRows];
            }
            mArrays[iRow] = new DTradeHouseBaseDataInfo(table);
        }
        /// <summary>
        /// True only when nothing has been loaded.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so changes made through it affect later
        /// lookups; null when not loaded.
        /// </summary>
        public DTradeHouseBaseDataInfo[] GetData()
        {
            return mArrays;
        }

        /// <summary>
        /// Returns the first row with this trade ID, or null.
        /// </summary>
        public DTradeHouseBaseDataInfo GetByTradeID(int tradeid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].TradeID == tradeid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTradeHouseBaseDataInfo GetByNickNameID(string nicknameid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].NickNameID == nicknameid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTradeHouseBaseDataInfo GetByCityType(int citytype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].CityType == citytype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// The y argument is compared with the row's PosZ. A row matches when both distances are at
        /// most 25: for posx 100, posy 200, a row at PosX 120, PosZ 180 matches, but one at PosX
        /// 126 does not. The first close row in table order wins.
        /// </summary>
        public DTradeHouseBaseDataInfo GetByPos(int posx, int posy)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (Mathf.Abs(mArrays[i].PosX - posx) <= 25 &&
                    Mathf.Abs(mArrays[i].PosZ - posy) <= 25)
                {
                    return mArrays[i];
                }
            }
            // Reached only when the array exists but no row is close enough; the unloaded case
            // returns null without logging.
            Launch.Helpers.LogHelper.LogError(API.StringHelper.StringBuilder("Cant Find TradeHouse, X: ", posx.ToString(), "   Y:", posy.ToString()));
            return null;
        }
        /// <summary>
        /// Returns the first row whose Count equals the value.
        /// </summary>
        public DTradeHouseBaseDataInfo GetByCount(int count)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Count == count)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Exact string match on ItemID.
        /// </summary>
        public DTradeHouseBaseDataInfo GetByItemID(string itemid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ItemID == itemid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first row whose base price equals the value; several rows can share a price.
        /// </summary>
        public DTradeHouseBaseDataInfo GetByBasePrice(int baseprice)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].BasePrice == baseprice)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTradeHouseBaseDataInfo GetByDropID(int dropid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].DropID == dropid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTradeHouseBaseDataInfo GetByBuyTaskItemPrice(System.Collections.Generic.List<int> buytaskitemprice)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].BuyTaskItemPrice == buytaskitemprice)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
