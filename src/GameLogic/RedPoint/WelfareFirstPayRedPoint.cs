/*
 * Follows the server's first-pay action notice. Packets whose id at index 2 is the first-pay type
 * set the point from the next int, where 1 means on. The handler then broadcasts OnRedPointChange
 * with this red-point type and the new value, so listeners of that event receive the change
 * directly. Other notice ids are ignored.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
    public class WelfareFirstPayRedPoint : BaseRedPoint
    {
        public WelfareFirstPayRedPoint() : base(RedPointType.RED_TYPE_WELFARE_FIRST_PAY)
        {
        }

        public override bool Init()
        {
            API.Recived.RegistCustomCallback((int) Core.Net.ClientNetCommandBase.FUN_API_NET_CLIENT_CMD_ACTION_NOTICE,
                OnRedPointChangeHanlder);
            return true;
        }

        private void OnRedPointChangeHanlder(Core.Var.VarStore args)
        {
            int index = 2; // 这里是给出具体的红点数据具体意义数据存储的起始下标
            int id = args.GetInt(index++);
            switch (id)
            {
                case (int) ActionNoticeType.ACTION_NOTICE_TYPE_FIRST_PAY:
                    Value = args.GetInt(index++) == 1 ? true : false;
                    //添加红点提示,直接发送一条事件通知
                    Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                    // The payload holds the type int first and the bool second, so receivers must
                    // read them in that order.
                    varStore.AddInt((int) RedPointType.RED_TYPE_WELFARE_FIRST_PAY);
                    varStore.AddBool(Value);
                    API.Event.Send(EventDefine.OnRedPointChange, varStore);
                    break;
            }
        }

        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int) Core.Net.ClientNetCommandBase.FUN_API_NET_CLIENT_CMD_ACTION_NOTICE,
                OnRedPointChangeHanlder);
        }
    }
}
