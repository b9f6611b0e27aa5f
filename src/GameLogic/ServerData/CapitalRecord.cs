using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One row of "player_capital_rec": a capital (copper or silver), its text key and the amount held.
    /// </summary>
    public class CapitalData
    {
        public CapitalType CapitalType { get; private set; }
        public string CapitalName { get; private set; }
        public long CapitalValue { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            CapitalType = (CapitalType)varStore.GetInt();
            CapitalName = varStore.GetString();
            CapitalValue = varStore.GetInt64();
        }
    }

    public class CapitalRecord : Record<CapitalData>
    {
        public CapitalRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC)
        {
        }

        protected override void ReadItemData(int row, CapitalData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        public long Copprer
        {
            get { return GetValue(CapitalType.CAPITAL_COPPRE); }
        }

        public long Silver
        {
            get { return GetValue(CapitalType.CAPITAL_SILVER); }
        }

        /// <summary>
        /// The amount of the capital, 0 when the record has no row for it.
        /// </summary>
        private long GetValue(CapitalType type)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].CapitalType == type)
                {
                    return Data[i].CapitalValue;
                }
            }
            return 0;
        }
    }
}
