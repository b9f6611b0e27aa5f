/*
 * Sets an army badge from server replies to the recruit save-time-in-queue message. The handler is
 * registered as a custom callback in Init and removed in Destroy.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using ClientNet.VirtualObejct;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.RedPoint
{
    public class ArmyRedPoint : BaseRedPoint
    {
        public ArmyRedPoint()
            : base(RedPointType.RED_TYPE_ARMY)
        {

        }

        public override bool Init()
        {
            API.Recived.RegistCustomCallback((int)SPSubMessage.SPSUB_MSG_RECRUIT_SAVE_TIME_IN_QUEUE, OnRedPointChangeHanlder);
            return true;
        }

        private void OnRedPointChangeHanlder(VarStore args)
        {
            // Fields start at CSCustom.START_SUB with a sub command, of which only 1 is handled.
            // The next field is a flag: 1 lights the badge and any other value clears it.
            int index = (int)CSCustom.START_SUB;
            int subCMD = args.GetInt(index++);
            if (subCMD != 1)
                return;
            int tmp = args.GetInt(index++);
            Value = tmp == 1;
        }

        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int)SPSubMessage.SPSUB_MSG_RECRUIT_SAVE_TIME_IN_QUEUE, OnRedPointChangeHanlder);
        }
    }
}
