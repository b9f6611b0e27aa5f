/*
 * Reads the build queue record into BuildQueueData rows, each holding one int taken from the start
 * of its row. Create does nothing, and Destroy passes on to the base Destory call.
 */
using Civilization.Core.Var;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.ServerData {
    public class BuildQueueData {
        public int mBlankID {
            get;
            private set;
        }

        public BuildQueueData() {
        }

        public void SetData(VarStore varStore) {
            // Position is rewound so the int is read from the row's first column.
            varStore.Position = 0;
            mBlankID = varStore.GetInt();
        }
    }

    public class InnerCityBuildQueueRecord : VirtualObjectRecord<BuildQueueData> {
        public InnerCityBuildQueueRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_BUILD_QUEUE) {
        }

        protected override void ReadItemData(int row, BuildQueueData item, VarStore varStore) {
            item.SetData(varStore);
        }

        public override void Create() {
        }

        public override void Destroy() {
            Destory();
        }
    }
}
