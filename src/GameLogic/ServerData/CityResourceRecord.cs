/*
 * Reads the city resource record into ResourceInfo rows and caches a current and a maximum value
 * for three ResType values as properties. For each row, ReadItemData rewinds the VarStore and
 * reads type, amount, maximum and increment in that order. It passes the type, amount and maximum
 * to SetValue, which updates the matching property pair. Other types pass through SetValue without
 * effect. When several rows share a type, the last row read wins. Create and Destroy do nothing.
 */
using Civilization.Core;
using Civilization.Core.Var;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.ServerData {
    public class CityResourceRecord : VirtualObjectRecord<ResourceInfo> {
        public long RedifInfantry {
            get;
            private set;
        }
        public long MaxRedifInfantry {
            get;
            private set;
        }
        public long RedifArcher {
            get;
            private set;
        }
        public long MaxRedifArcher {
            get;
            private set;
        }
        public long RedifCavalry {
            get;
            private set;
        }
        public long MaxRedifCavalry {
            get;
            private set;
        }

        public CityResourceRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CITY_RESOURCE_REC) {
        }

        protected override void ReadItemData(int row, ResourceInfo item, VarStore varStore) {
            // Position is reset because each Get call advances it. The four fields must then be
            // read in row order.
            varStore.Position = 0;
            item.sType = (ResType)varStore.GetInt();
            item.lNum = varStore.GetInt64();
            item.lMaxNum = varStore.GetInt64();
            SetValue(item.sType, item.lNum, item.lMaxNum);
            item.nIncrement = varStore.GetInt();
        }

        /// <summary>
        /// Example: a row of type CITY_RESOURCE_TYPE_REDIF_ARCHER holding 300 of 500 sets
        /// RedifArcher to 300 and MaxRedifArcher to 500. Any type not listed in the switch changes
        /// nothing.
        /// </summary>
        private void SetValue(ResType mType, long Value, long maxVaule) {
            switch (mType) {
                case ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY:
                    RedifInfantry = Value;
                    MaxRedifInfantry = maxVaule;
                    break;
                case ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER:
                    RedifArcher = Value;
                    MaxRedifArcher = maxVaule;
                    break;
                case ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY:
                    RedifCavalry = Value;
                    MaxRedifCavalry = maxVaule;
                    break;
            }
        }

        public override void Create() {
        }

        public override void Destroy() {
        }
    }
}
