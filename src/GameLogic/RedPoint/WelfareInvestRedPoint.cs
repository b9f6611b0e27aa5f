/*
 * Tracks one red-point flag from a server custom notify message and passes it on to the UI as an
 * event. Init subscribes the handler and Destroy removes the same delegate. Every notify of that
 * message type reaches the handler, but it acts only on event id 10.
 */
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.RedPoint
{
    public class WelfareInvestRedPoint:BaseRedPoint
    {
        public WelfareInvestRedPoint()
            :base(RedPointType.RED_TYPE_WELFARE_INVEST)
        {

        }
        public override bool Init()
        {
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, OnRedPointChangeHanlder);
            return true;
        }

        void OnRedPointChangeHanlder(Core.Var.VarStore args)
        {
            // Slots 0 and 1 are skipped. Slot 2 holds the event id and slot 3 the flag, and only a
            // flag of exactly 1 turns the point on.
            int index = 2;
            int eventId = args.GetInt(index++);
            if (eventId != 10)
            { return; }

            Value = args.GetInt(index++) == 1;

            Core.Var.VarStore store = Core.Var.VarStore.CreateVarStore();
            store.AddInt((int)MenuLogic.BarTabType.WelfareInvest);
            store.AddBool(Value);
            API.Event.Send(EventDefine.OnRedPointChange,store);
        }
        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, OnRedPointChangeHanlder);
        }
    }
}
