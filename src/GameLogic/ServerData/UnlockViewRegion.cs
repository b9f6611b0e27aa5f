/*
 * Holds the unlocked view regions, one UnlockViewInfo per row with an area ID and the kind of
 * source that unlocked it.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class UnlockViewInfo
    {
        public int nSource = 0; //解锁区域的类型
        public ushort sAreaID = 0;//解锁的区域ID

        public UnlockViewInfo()
        {
        }
    }

    public class UnlockViewRecord : Record<UnlockViewInfo>
    {
        public UnlockViewRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_UNLOCKVIEW_AREA)
        {
        }

        protected override void ReadItemData(int row, UnlockViewInfo item, VarStore varStore)
        {
            // This row puts the int area ID first and the short source second, the reverse of the
            // fog area record.
            varStore.Position = 0;
            item.sAreaID = (ushort)varStore.GetInt();
            item.nSource = varStore.GetShort();
        }
    }

}
