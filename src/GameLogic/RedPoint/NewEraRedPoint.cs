/*
 * Drives the new-era red point from two sources: a server notify message that turns it on or off,
 * and a repeating 0.1-second timer that clears it whenever the world trend panel exists and is
 * shown. Init starts both, and Destroy removes the timer by its fixed key.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.RedPoint
{
    public class NewEraRedPoint : BaseRedPoint
    {
        /// <summary>
        /// Key under which the repeat timer is created and later checked and destroyed, so both
        /// uses must stay the same.
        /// </summary>
        const string strTimerKey = "NewEraRedPointTimerKey";
        public NewEraRedPoint()
            : base(RedPointType.RED_TYPE_NEW_ERA)
        { }

        public override bool Init()
        {
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, OnRedPointChangeHanlder);
            Helper.Timer.CreateRepeatTimer(strTimerKey, 0.1f, RepeatGetPanel, null);
            return true;
        }

        void RepeatGetPanel(VarStore varStore)
        {
            IPanel thePane = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(new object[] { "Civilization.GameLogic.UI.WorldTrendPanel" }));
            if (thePane != null && thePane.IsShow())
            {
                this.Value = false;
            }
        }

        void OnRedPointChangeHanlder(VarStore args)
        {
            // The payload is read in order from the protocol's starting index, bubble type first
            // and then the flag, so a message of any other type is ignored.
            int iNext = REDPACKET_PROTOCOL._BUBBLE_CS_STOCREDDOT._;
            int iType = args.GetInt(iNext++);
            if (iType != (int)BubbleConstdefine.TYPE_NEW_ERA)
                return;
            // Only a flag of exactly 1 turns the point on; 0 or any other value turns it off.
            this.Value = args.GetInt(iNext++) == 1 ? true : false;
        }

        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int)MsgID.Msg_ID_BUBBLE_CHANGE, OnRedPointChangeHanlder);
            if (Helper.Timer.IsHaveTimer(strTimerKey))
            {
                Helper.Timer.DestroyTimer(strTimerKey);
            }
        }
    }
}
