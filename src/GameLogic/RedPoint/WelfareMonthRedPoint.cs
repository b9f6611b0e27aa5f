/*
 * Tracks one red-point flag from a server custom notify message and broadcasts each change as an
 * event. Init subscribes the handler and Destroy removes the same delegate. The handler acts only
 * on event id 12 and ignores other notifies of the same message.
 */
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.RedPoint
{
    public class WelfareMonthRedPoint:BaseRedPoint
    {
        public WelfareMonthRedPoint()
            :base(RedPointType.RED_TYPE_WELFARE_MONTH)
        {

        }
        public override bool Init()
        {
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, OnRedPointChangeHanlder);
            return true;
        }

        void OnRedPointChangeHanlder(Core.Var.VarStore args)
        {
            // Slot 2 holds the event id and slot 3 the flag, with slots 0 and 1 skipped. A flag of
            // 1 lights the point, and any other value clears it.
            int index = 2;
            int eventId = args.GetInt(index++);
            if (eventId != 12)
            { return; }

            Value = args.GetInt(index++) == 1;

            Core.Var.VarStore store = Core.Var.VarStore.CreateVarStore();
            store.AddInt((int)MenuLogic.BarTabType.WelfareMonth);
            store.AddBool(Value);
            API.Event.Send(EventDefine.OnRedPointChange, store);
        }
        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, OnRedPointChangeHanlder);
        }
    }
}
