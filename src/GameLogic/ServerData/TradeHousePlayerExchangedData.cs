/*
 * Holds the trade house record of what the player has already exchanged: each row carries the
 * exchanged box ID, the source trade ID it belongs to and a next refresh time. The record fills
 * one item per row through ReadItemData and offers two first-match lookups, by source trade ID and
 * by exchanged ID.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class TradeHousePlayerExchangedData
    {
        public TradeHousePlayerExchangedData()
        {
        }

        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="varStore">数据v</param>
        public void SetDate(VarStore varStore, bool isSub = false)
        {
            // Read by column index in the record's order: column 0 ExchangedID, column 1
            // SrcTradeID, column 2 the 64-bit NextRefreshTime.
            int idx = 0;

            ExchangedID = varStore.GetInt(idx++);
            SrcTradeID = varStore.GetInt(idx++);
            NextRefreshTime = varStore.GetInt64(idx++);
        }

        public int ExchangedID { get; private set; } //已兑换的boxID
        public int SrcTradeID { get; private set; }  //对应的srcTradeID
        public long NextRefreshTime { get; private set; } //boss刷新的时间
    }

    public class TradeHousePlayerExchangedRecord : Record<TradeHousePlayerExchangedData>
    {
        public TradeHousePlayerExchangedRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.TRADE_HOUSE_PLAYER_EXCHANGE_REC)
        {
        }

        protected override void ReadItemData(int row, TradeHousePlayerExchangedData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// Returns the first row with the given SrcTradeID, or null if Data is null or nothing
        /// matches.
        /// </summary>
        public TradeHousePlayerExchangedData GetDataBySourceTradeID(int srcTradeUID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].SrcTradeID == srcTradeUID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Despite its name this matches on ExchangedID, not on a source ID; it returns the first
        /// matching row or null.
        /// </summary>
        public TradeHousePlayerExchangedData GetDataBySourceExchangeID(int exchangedID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].ExchangedID == exchangedID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }
    }
}
