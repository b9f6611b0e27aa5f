/*
 * Tracks the pub red point from bubble-change messages: for the bulletin-board type it stores the
 * count and shows the point when that count is positive, so 3 shows it and 0 hides it. Destroy
 * unregisters the handler and resets the count to 0.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.RedPoint
{
    public class PubRedPoint : BaseRedPoint
    {
        public PubRedPoint() : base(RedPointType.RED_TYPE_PUB) { }

        public override bool Init()
        {
            API.Recived.RegistCustomCallback((int)MsgID.Msg_ID_BUBBLE_CHANGE, OnPubMsgHandler);
            return true;
        }

        void OnPubMsgHandler(VarStore args)
        {
            int iNext = REDPACKET_PROTOCOL._BUBBLE_CS_STOCREDDOT._;
            int iType = args.GetInt(iNext++);
            if (iType != (int)BubbleConstdefine.TYPE_BBS)
                return;

            this.RedNum = args.GetInt(iNext++);
            this.Value = this.RedNum > 0;            
        }

        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int)MsgID.Msg_ID_BUBBLE_CHANGE, OnPubMsgHandler);
            this.RedNum = 0;
            base.Destroy();
        }
    }
}
