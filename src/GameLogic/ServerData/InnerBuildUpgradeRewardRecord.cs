/*
 * Reads the building upgrade reward record into InnerBuildUpgradeRewardData rows, one per building
 * type, each filled by SetData from the row's store.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One building of "build_update_get_reward_rec" and the highest level whose upgrade reward was taken.
    /// </summary>
    public class InnerBuildUpgradeRewardData
    {
        public int BuildType { get; private set; }
        public int ObtainedLv { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the building type is the first column and the obtained
            // level the second.
            varStore.Position = 0;
            BuildType = varStore.GetInt();
            ObtainedLv = varStore.GetInt();
        }
    }

    public class InnerBuildUpgradeRewardRecord : Record<InnerBuildUpgradeRewardData>
    {
        public InnerBuildUpgradeRewardRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.BUILD_UPDATE_GET_REWARD_REC)
        {
        }

        protected override void ReadItemData(int row, InnerBuildUpgradeRewardData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
