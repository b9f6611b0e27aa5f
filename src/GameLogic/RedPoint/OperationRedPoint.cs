/*
 * Combines several sources into one operations red point: a welfare flag from the notify message,
 * an activity flag from the dynamic activity list message, and the combined state of five child
 * red points. Each handler updates only its own field and then calls UpdateRedPoint, which ORs all
 * three, so a change from any source recomputes the whole value. Init computes it once right after
 * registering, so the point has a value before any message arrives.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.RedPoint
{
    public class OperationRedPoint : BaseRedPoint
    {
        /// <summary>
        /// 活动红点
        /// </summary>
        bool mbShowActivityRedPoint = false;
        /// <summary>
        /// 福利红点
        /// </summary>
        bool mbNotifyWelfareRedPoint = false;

        public OperationRedPoint()
            : base(RedPointType.RED_TYPE_OPERATIONREDPOINT)
        {
        }

        public override bool Init()
        {
            // 福利界面
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, OnRedPointChangeHanlder);
            // 活动界面
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY, OnActivityEventHandler);

            // 子红点 7天 擂台 体力 突袭 公民广场
            this.CombinedSubRedPoint(new RedPointType[] { RedPointType.RED_TYPE_LOGIN_ACTIVITY, RedPointType.RED_TYPE_BATTLEARENA,
                RedPointType.RED_TYPE_VITALITYTASK, RedPointType.RED_TYPE_TREASURE, RedPointType.RED_TYPE_WORLD_LAND_COLLECT });

            this.UpdateRedPoint();
            return true;
        }

        void OnRedPointChangeHanlder(VarStore args)
        {
            int iNext = REDPACKET_PROTOCOL._BUBBLE_CS_STOCREDDOT._;
            int iType = args.GetInt(iNext++);
            if (iType != (int)BubbleConstdefine.TYPE_WELFARE)
                return;

            int iValue = args.GetInt(iNext++);
            if (iValue == 1)
            {
                mbNotifyWelfareRedPoint = true;
            }
            else
            {
                mbNotifyWelfareRedPoint = false;
            }
            this.UpdateRedPoint();
        }

        void OnActivityEventHandler(VarStore args)
        {
            // The flag is cleared before the type check, so a list message of another type also
            // drops it, and a list with no marked entry leaves it off.
            this.mbShowActivityRedPoint = false;
            int iNext = REDPACKET_PROTOCOL._BUBBLE_CS_REFRESH_ACTIVITY_LIST._;
            int iType = args.GetInt(iNext++);
            if (iType != (int)BubbleConstdefine.TYPE_WELFARE)
                return;

            // State and count are read to move past them; each entry then takes four fields in
            // order, so all four must be read to reach the next entry even though only the last is
            // used. Example: count 3 with the second entry marked 1 stops the loop there and sets
            // the flag.
            int iState = args.GetInt(iNext++);
            int iCount = args.GetInt(iNext++);
            for (int i = 0; i < iCount; i++)
            {
                int iID = args.GetInt(iNext++);
                string strName = args.GetWideStr(iNext++);
                int iMode = args.GetInt(iNext++);
                int iRedPointNum = args.GetInt(iNext++);
                if (iRedPointNum == 1)
                {
                    this.mbShowActivityRedPoint = true;
                    break;
                }
            }
            this.UpdateRedPoint();
        }

        protected override void UpdateRedPoint()
        {
            // Any single source being true shows the point; all three must be false to hide it.
            this.Value = this.mbNotifyWelfareRedPoint ||
                         this.mbShowActivityRedPoint ||
                         this.GetSubRedPointState();
        }

        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback((int)MsgID.Msg_ID_BUBBLE_CHANGE, OnRedPointChangeHanlder);
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY, OnActivityEventHandler);
        }
    }
}
