/*
 * Runs the hero soldier evolution panel, which also shows talent tree data. Start reads the
 * General at index 0 and a soldier type at index 1 of the start store and shows the panel. It then
 * subscribes to hero cultivate and talent tree replies, to the panel's close, evolve and query
 * buttons, and to general data change events; Stop removes all of these and hides the panel.
 * Evolve clicks go out as HeroCardInfo messages and query clicks as TalentTree messages. A soldier
 * evolution reply opens the soldier upgrade panel for the target level type and closes this one,
 * while a tree query reply fills the panel's talent list.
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
    public class HeroSoldierEvoPanelService : BaseService
    {
        /// <summary>
        /// Sub-message ids read from talent tree replies; of these, this class handles only
        /// SC_SUB_MSG_QUERY_TREE_INFO.
        /// </summary>
        public const int SC_SUB_MSG_LEVEL_UP_POINT = 0;
        public const int SC_SUB_MSG_CLEAR_ALL_TREE = 1;
        public const int SC_SUB_MSG_QUERY_TREE_INFO = 2;

        /// <summary>
        /// Sub-message ids written as the first int of outgoing TalentTree packets; this class
        /// sends only the query id.
        /// </summary>
        public const int CS_SUB_MSG_LEVEL_UP_POINT = 0;
        public const int CS_SUB_MSG_CLEAR_ALL_TREE = 1;
        public const int CS_SUB_MSG_QUERY_TREE_INFO = 2;

        private HeroSoldierEvoPanel mPanel;
        /// <summary>
        /// Set in Start; change events are matched against it by strUID, and it is the General
        /// passed on to the upgrade panel.
        /// </summary>
        private General mGeneral;
        private int soldierType;
        public HeroSoldierEvoPanelService() { }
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
                mGeneral = varStore.GetObject(0) as General;
                soldierType = varStore.GetInt(1);
                mPanel = Helper.GUI.ShowPanelHigh<HeroSoldierEvoPanel>(varStore, true);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);
                API.Recived.RegistCustomCallback((int)GS2C.TalentTreeRsp, OnTalentTreeInfoHandler);
                mPanel.AddEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.AddEventListener((int)HeroSoldierEvoPanel.ButtonType.SOLIDER_EVO, OnSoldierEvoHandler);
                mPanel.AddEventListener((int)HeroSoldierEvoPanel.ButtonType.QUERY_INFO, OnQueryInfo);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refreshes the panel only when all of these hold: the event carries UPDATEVIEWOBJ, it
        /// names the same general by strUID, and that general's nSoldierLvType differs from
        /// mGeneral's. For example, with a held level type of 3 and an event general at 4, the
        /// panel is refreshed with the new general and 4.
        /// </summary>
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore != null && mGeneral != null)
            {
                ViewMode viewMode = (ViewMode)varStore.GetInt(0);
                if (viewMode == ViewMode.UPDATEVIEWOBJ)
                {
                    General g = varStore.GetObject(1) as General;
                    if (g != null && g.strUID == mGeneral.strUID)
                    {
                        int nSoldierLvTypeNew = g.nSoldierLvType;
                        int nSoldierLvTypeOld = mGeneral.nSoldierLvType;
                        if (nSoldierLvTypeNew != nSoldierLvTypeOld && mPanel != null)
                        {
                            // The panel gets the new general at index 0 and its level type at
                            // index 1, the same layout Start reads from its own store.
                            VarStore v = VarStore.CreateVarStore();
                            v.AddObject(g);
                            v.AddInt(g.nSoldierLvType);
                            mPanel.FreshPanel(v);
                        }
                    }
                }
            }
        }
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Every callback and listener registered in Start has its removal in this block.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);
                API.Recived.UnRegistCustomCallback((int)GS2C.TalentTreeRsp, OnTalentTreeInfoHandler);
                mPanel.RemoveEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.RemoveEventListener((int)HeroSoldierEvoPanel.ButtonType.SOLIDER_EVO, OnSoldierEvoHandler);
                mPanel.RemoveEventListener((int)HeroSoldierEvoPanel.ButtonType.QUERY_INFO, OnQueryInfo);
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                Helper.GUI.HidePanel<HeroSoldierEvoPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        private void OnHeroCardInfoHandler(VarStore args)
        {
            // The first two entries of the reply are skipped, so the sub-message id is the int at
            // position 2.
            args.Position = 2;
            HeroCardInfoPanelService.SC_SUB_MSG subMsg = (HeroCardInfoPanelService.SC_SUB_MSG)args.GetInt();
            switch (subMsg)
            {
                case HeroCardInfoPanelService.SC_SUB_MSG.SC_SUB_MSG_SOLDIER_EVOLUTION:
                    // Both values must be read even though uid is not used, so the
                    // reading stays in order.
                    int uid = args.GetInt();
                    int soldierLvType = args.GetInt();
                   // If the evolution table or its entry for this level type is missing, the reply
                   // is ignored and this panel stays open.
                   DSoldierEvoSer ser = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
                    if (ser != null)
                    {
                        // The soldierLvType from the reply is what gets passed to GetBySoldierLvType.
                        DSoldierEvoInfo info = ser.GetBySoldierLvType(soldierLvType);
                        if (info != null)
                        {
                            // The upgrade panel receives, in order, the held general, the target
                            // level type from the table entry, and true.
                            VarStore v = VarStore.CreateVarStore();
                            v.AddObject(mGeneral);
                            v.AddInt(info.TargetSoldierLvType);
                            v.AddBool(true);
                            API.UIService.Open<HeroSoldierUpgradePanelService>(v);
                            // Closing this service after opening the upgrade service means the
                            // upgrade panel takes its place.
                            API.UIService.Close<HeroSoldierEvoPanelService>();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroSoldierEvoPanel>();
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
            API.UIService.Close<HeroSoldierEvoPanelService>();
        }
        private void OnSoldierEvoHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_SOLDIER_EVOLUTION);
                varStore.Append(e.data);
                Helper.Net.SendCustom((int)C2GS.HeroCardInfo, varStore);
            }
        }
        private void OnQueryInfo(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            // A click that carries no data sends nothing.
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
            // As with the hero cultivate reply, the sub-message id is read from position 2.
            args.Position = 2;
            int subMsg = args.GetInt();
            switch (subMsg)
            {
                case SC_SUB_MSG_QUERY_TREE_INFO:
                    // If the panel is already gone, the rest of the reply is left unread.
                    if (null != mPanel)
                    {
                        // The reply holds treeNum entries of three ints each; for example, treeNum
                        // 2 consumes six ints after the count, and treeNum 0 gives the panel an
                        // empty list.
                        int treeNum = args.GetInt();
                        List<PointServerDate> pointServerDates = new List<PointServerDate>();
                        for (int i = 0; i < treeNum; i++)
                        {
                            // C# evaluates these arguments left to right, so the three reads map
                            // to tree id, point id and point value in reply order.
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
        /// One talent point from a tree query reply, handed to the panel inside a list.
        /// </summary>
        public class PointServerDate
        {
            public int nTreeID;
            public int nPointID;
            public int nPointValue;
            public PointServerDate(int treeID, int pointID, int pointValue)
            {
                this.nTreeID = treeID;
                this.nPointID = pointID;
                this.nPointValue = pointValue;
            }
        }
    }
}
