/*
 * Follows the server's army-adjust action notice. Init registers for action-notice packets, and
 * each packet whose id at index 2 is the army-adjust type sets the point on when the next int is 1
 * and off otherwise. Notices of other types leave the value untouched, and Destroy unregisters the
 * callback.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// 部队修改
    /// </summary>
    public class TroopsRedPoint : BaseRedPoint
    {
        public TroopsRedPoint() : base(RedPointType.RED_TYPE_TROOPSREDPOINT)
        {
        }

        public override bool Init()
        {
            API.Recived.RegistCustomCallback((int)Core.Net.ClientNetCommandBase.FUN_API_NET_CLIENT_CMD_ACTION_NOTICE, OnRedPointChangeHanlder);
            return true;
        }
        private void OnRedPointChangeHanlder(Core.Var.VarStore args)
        {
            int index = 2; // 这里是给出具体的红点数据具体意义数据存储的起始下标
            int id = args.GetInt(index++);
            switch (id)
            {
                case (int)ActionNoticeType.ACTION_NOTICE_TYPE_ARMY_ADJUST:
                    Value = args.GetInt(index++) == 1 ? true : false;
                    break;
            }
        }
        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int)Core.Net.ClientNetCommandBase.FUN_API_NET_CLIENT_CMD_ACTION_NOTICE, OnRedPointChangeHanlder);
        }
    }
}
