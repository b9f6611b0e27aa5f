/*
 * Runs a hero soldier info panel that can query talent tree data from the server. Start registers
 * for talent tree replies, shows the panel and listens for its close and query buttons; Stop
 * undoes each of these and hides the panel. A query click is sent as a TalentTree custom message
 * whose first int is the query sub-message. The matching reply is parsed into a list of points and
 * handed to the panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class HeroSoldierInfoPanelService : BaseService
    {
        /// <summary>
        /// This panel uses only the query sub-message, both in the packet it sends and in the reply
        /// it handles; other reply sub-messages fall through the switch.
        /// </summary>
        public const int SC_SUB_MSG_QUERY_TREE_INFO = 2;
        public const int CS_SUB_MSG_QUERY_TREE_INFO = 2;

        private HeroSoldierInfoPanel mPanel;
        public HeroSoldierInfoPanelService() { }
        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The reply callback is registered before the panel is shown, so it is in place
                // before any query click can happen.
                API.Recived.RegistCustomCallback((int)GS2C.TalentTreeRsp, OnTalentTreeInfoHandler);
                mPanel = Helper.GUI.ShowPanelHigh<HeroSoldierInfoPanel>(varStore, true);
                mPanel.AddEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.AddEventListener((int)HeroSoldierInfoPanel.ButtonType.QUERY_INFO, OnQueryInfo);
                return true;
            }
            return false;
        }



        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback((int)GS2C.TalentTreeRsp, OnTalentTreeInfoHandler);
                mPanel.RemoveEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.RemoveEventListener((int)HeroSoldierInfoPanel.ButtonType.QUERY_INFO, OnQueryInfo);
                Helper.GUI.HidePanel<HeroSoldierInfoPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroSoldierInfoPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroSoldierInfoPanelService>();
        }
        private void OnQueryInfo(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            // A click without data sends nothing.
            if (uiEvent != null && uiEvent.data != null)
            {
                VarStore packet = VarStore.CreateVarStore();
                packet.AddInt(CS_SUB_MSG_QUERY_TREE_INFO);//操作类型
                packet.Append(uiEvent.data);
                Helper.Net.SendCustom((int)C2GS.TalentTree, packet);
            }

        }
        private void OnTalentTreeInfoHandler(VarStore args)
        {
            // The first two entries of the reply are skipped; the sub-message id is the int at
            // position 2.
            args.Position = 2;
            int subMsg = args.GetInt();
            switch (subMsg)
            {
                case SC_SUB_MSG_QUERY_TREE_INFO:
                    if (null != mPanel)
                    {
                        // Each of treeNum points takes three ints. With treeNum 0 the loop does
                        // not run and the panel receives an empty list.
                        int treeNum = args.GetInt();
                        List<PointServerDate> pointServerDates = new List<PointServerDate>();
                        for (int i = 0; i < treeNum; i++)
                        {
                            // C# evaluates these GetInt arguments left to right, matching the
                            // tree, point and value order in the reply.
                            PointServerDate pointServerDate = new PointServerDate(args.GetInt(), args.GetInt(), args.GetInt());
                            pointServerDates.Add(pointServerDate);
                        }
                        mPanel.SetTalent(pointServerDates);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// It has the same shape as the nested type in HeroSoldierEvoPanelService, but it is a
        /// separate type, so a list of one cannot be passed where a list of the other is expected.
        /// </summary>
        public class PointServerDate
        {
            public int nTreeID;//树编号
            public int nPointID;//节点编号
            public int nPointValue;//节点值
            public PointServerDate(int treeID, int pointID, int pointValue)
            {
                this.nTreeID = treeID;
                this.nPointID = pointID;
                this.nPointValue = pointValue;
            }
        }

    }
}
