/*
 * Reads the unlock area record into UnLockData rows, each an area ID followed by an int cast to
 * RegionState. Create does nothing, and Destroy passes on to the base Destory call.
 */
using Civilization.Core.Var;
using Civilization.Logic.InnerCity;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>解锁用地交互数据</summary>
    public class UnLockData
    {
        /// <summary>用地ID</summary>
        public int mRegionID { get; private set; }
        /// <summary>用地解锁状态 </summary>
        public RegionState mRegionState { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            mRegionID = varStore.GetInt();
            // The cast has no range check, so an int outside RegionState's members is kept as an
            // unnamed enum value.
            mRegionState = (RegionState)varStore.GetInt();
        }
    }


    public class UnlockAreaRecord : VirtualObjectRecord<UnLockData>
    {
        public UnlockAreaRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_UNLOCK_AREA)
        {
        }

        protected override void ReadItemData(int row, UnLockData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        public override void Create()
        {
        }

        public override void Destroy()
        {
            Destory();
        }
    }
}
