/*
 * Holds the trade house exchange record: each row becomes a TradeHouseExchangeData with a source
 * trade ID and a world type, filled by ReadItemData. GetDataBySourceTradeID finds a row by its
 * source trade ID.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class TradeHouseExchangeData
    {
        public TradeHouseExchangeData()
        {
        }

        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="varStore">数据v</param>
        public void SetDate(VarStore varStore, bool isSub = false)
        {
            // Columns are read by explicit index, so idx++ must follow the record's column order:
            // column 0 is SrcTradeID and column 1 is WorldType.
            int idx = 0;

            SrcTradeID = varStore.GetInt(idx++);
            WorldType = varStore.GetInt(idx++);
        }

        public int SrcTradeID { get; private set; }
        public int WorldType { get; private set; }    
    }

    public class TradeHouseExchangeRecord : Record<TradeHouseExchangeData>
    {
        public TradeHouseExchangeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.TRADE_HOUSE_EXCHANGE_REC)
        {
        }

        protected override void ReadItemData(int row, TradeHouseExchangeData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// Returns the first row whose SrcTradeID equals the argument, or null when Data is null or
        /// no row matches.
        /// </summary>
        public TradeHouseExchangeData GetDataBySourceTradeID(int srcTradeUID)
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
    }
}
