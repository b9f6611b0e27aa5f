/*
 * Reads the market record into MarketData rows and offers lookups over them. Each row gives an int
 * index and an int state flag, and SetData also stores the row number supplied by the base record.
 * GetData and Contains search by Index, while GetDataByRow searches by the stored row. All three
 * scan Data in order, skip null rows and stop at the first match. Destroy passes on to the base
 * Destory call.
 */
using Civilization.Core.Var;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.ServerData {
    public class MarketData {
        public int Index {
            get;
            private set;
        }
        public bool State {
            get;
            private set;
        }
        public int Row {
            get;
            private set;
        }

        public MarketData()
        {
        }
        public void SetData(VarStore varStore, int row) {
            varStore.Position = 0;
            Index = varStore.GetInt();
            // Only the value 1 reads as true; 0 or any other number gives false.
            State = varStore.GetInt() == 1;
            // The row number comes from the caller, not from the VarStore.
            Row = row;
        }
    }


    public class MarketGoodRecord : VirtualObjectRecord<MarketData> {
        public MarketGoodRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_MARKETRECORD) {
        }

        protected override void ReadItemData(int row, MarketData item, VarStore varStore) {
            item.SetData(varStore, row);
        }

        /// <summary>
        /// Returns null when Data is null or when no item has this index.
        /// </summary>
        public MarketData GetData(int index) {
            if (Data != null) {
                MarketData sItem = null;
                for (int i = 0; i < Data.Count; i++) {
                    sItem = Data[i];
                    if (sItem != null) {
                        if (sItem.Index == index) {
                            return sItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when Data is null or when no item stored this row number.
        /// </summary>
        public MarketData GetDataByRow(int row) {
            if (Data != null) {
                MarketData sItem = null;
                for (int i = 0; i < Data.Count; i++) {
                    sItem = Data[i];
                    if (sItem != null) {
                        if (sItem.Row == row) {
                            return sItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same scan as GetData but reports only whether a match exists.
        /// </summary>
        public bool Contains(int index) {
            if (Data != null) {
                MarketData sItem = null;
                for (int i = 0; i < Data.Count; i++) {
                    sItem = Data[i];
                    if (sItem != null) {
                        if (sItem.Index == index) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override void Create() {
        }

        public override void Destroy() {
            Destory();
        }
    }
}
