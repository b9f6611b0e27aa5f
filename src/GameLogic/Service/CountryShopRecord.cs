/*
 * Client-side data types for the nation shop. CountryShopRecord reads the purchase record named by
 * NATION_SHOP_BUY_REC, with one award id per row, and finds a row by award id. CountryShopData
 * holds the buy counters and the shop item list and finds an item by shop id. CountryShopItem
 * holds one item's limits, price and display data.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using Civilization.GameLogic.Model;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.Service
{
    public class CountryShopRecordData
    {
        public int AwardID;
    }

    public class CountryShopRecord : Record<CountryShopRecordData>
    {

        public CountryShopRecord() : base(Define.RecordNameDefine.NATION_SHOP_BUY_REC)
        {

        }

        /// <summary>
        /// Each row carries only the award id, read from its first column.
        /// </summary>
        protected override void ReadItemData(int row, CountryShopRecordData item, VarStore varStore)
        {
            varStore.Position = 0;
            item.AwardID = varStore.GetInt();
        }

        /// <summary>
        /// Linear scan that keeps going after a match, so with duplicate award ids the last row
        /// wins; it returns null when none matches or Data is null.
        /// </summary>
        public CountryShopRecordData GetCountryShopRecordData(int awardID)
        {
            CountryShopRecordData record = null;
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    CountryShopRecordData item = Data[i];
                    if (item != null)
                    {
                        if (item.AwardID == awardID)
                        {
                            record = item;
                        }
                    }
                }
            }
            return record;
        }
    }

    public class CountryShopData
    {
        public int TotalBuyTimes = 0;
        public int BuyTimes = 0;
        public int CityNum = 0;
        public long JoinTime = 0;
        public List<CountryShopItem> CountryShopItemList1 = null;

        /// <summary>
        /// Same scan by shop id. cellIndex gets the list position of the last match and is left
        /// unchanged when nothing matches, so callers should check the returned item for null
        /// before using the index.
        /// </summary>
        public CountryShopItem GetCountryShopItemByID(int shopID, ref int cellIndex)
        {
            CountryShopItem item = null;
            if (CountryShopItemList1 != null)
            {
                for (int i = 0; i < CountryShopItemList1.Count; i++)
                {
                    CountryShopItem cell = CountryShopItemList1[i];
                    if (cell != null)
                    {
                        if (cell.ShopID == shopID)
                        {
                            item = cell;
                            cellIndex = i;
                        }
                    }
                }
            }
            return item;
        }
    }

    public class CountryShopItem
    {
        public int ShopID = 0;
        public int LeftBuyTimes = 0;
        public int MaxBuyTimes = 0;
        public CountryShopItemStatus UnlockStatus;
        public int PriceType = 0;
        public int Price = 0;
        public string ItemID = null;
        public string ItemNameStr = null;
        public ItemType ItemType;
        public string ItemResPath = null;
        public int ItemCount = 0;
        public int Color = 0;
    }
}
