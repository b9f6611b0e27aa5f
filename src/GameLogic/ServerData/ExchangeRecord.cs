using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One exchange of "ExChangeRec": the exchange id and how often it was made of how often it may be.
    /// </summary>
    public class ExchangeItemData
    {
        public int ExchangeID { get; private set; }
        public int CurrentTimes { get; private set; }
        public int MaxTimes { get; private set; }
        public int Row { get; private set; }

        public void SetData(VarStore varStore, int row)
        {
            varStore.Position = 0;
            ExchangeID = varStore.GetInt();
            CurrentTimes = varStore.GetInt();
            MaxTimes = varStore.GetInt();
            Row = row;
        }
    }

    public class ExchangeRecord : Record<ExchangeItemData>
    {
        public ExchangeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.ExChangeRec)
        {
        }

        protected override void ReadItemData(int row, ExchangeItemData item, VarStore varStore)
        {
            item.SetData(varStore, row);
        }

        /// <summary>
        /// The item of the table row, or null.
        /// </summary>
        public ExchangeItemData GetExchangeDataByRow(int row)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].Row == row)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }
}
