/*
 * Runs the ranking panel and follows up clicks on its entries. Create registers the S2C_MSG_GUILD
 * callback, which stays until Destroy, while Start shows RankPanel and subscribes to its close and
 * selection events and to rank-change events, all of which Stop removes again. Selecting a person
 * opens RoleInfoPanelService with the event data. Selecting an alliance sends a C2S_MSG_GUILD
 * request for it, and OnResponseOtherAlliance parses the reply and opens OtherAlliancePanelService
 * with the decoded alliance.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class RankPanelService : BaseService
    {
        #region mPanel

        /// <summary>
        /// 排行榜面板
        /// </summary>
        private RankPanel mPanel;

        #endregion

        public RankPanelService() {       
            
        }


        public override bool Create()
        {
            if (base.Create())
            {
                // The callback is registered here rather than in Start, so alliance replies are
                // still handled while the panel is hidden, until Destroy unregisters it.
                API.Recived.RegistCustomCallback(NetConst.S2C_MSG_GUILD, OnAllianceHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<RankPanel>(varStore);
                // 添加事件监听
                mPanel.AddEventListener((int)UIEventID.CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)UIEventID.SELECTED_PERSONAL, OnSelectedPersonal);
                mPanel.AddEventListener((int)UIEventID.SELECTED_ALLIANCE, OnSelectedAlliance);
                
                API.Event.Add(EventDefine.OnReceiveRankChange, OnReciveMySelfRanking);
                return true;
            }
            return false;
        }

        void OnSelectedAlliance(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && null != uiEvent.data)
            {
                // The alliance name is a wide string in slot 0, and the request consists of the
                // AREA_TASK_REQ_OTHERALLIANCE code followed by that name.
                string allianceName = uiEvent.data.GetWideStr(0);

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AreaTaskPanelService.AREA_TASK_TYPE.AREA_TASK_REQ_OTHERALLIANCE);
                varStore.AddWideStr(allianceName);
                // 查询其他社团信息
                Helper.Net.SendCustom(NetConst.C2S_MSG_GUILD, varStore);
            }
        }

        void OnAllianceHandler(VarStore args)
        {
            // Slot 2 carries the sub-type; every type except AREA_TASK_RSP_OTHERALLIANCE is
            // ignored, and p is left at 3 for the parser.
            int p = 2;
            int type = args.GetInt(p++);
            switch ((AreaTaskPanelService.AREA_TASK_TYPE)type)
            {           
                case AreaTaskPanelService.AREA_TASK_TYPE.AREA_TASK_RSP_OTHERALLIANCE:
                    {
                        OnResponseOtherAlliance(p, args);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 响应社团信息
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        void OnResponseOtherAlliance(int p, VarStore args)
        {
            // Without a running AllianceService the reply is dropped, since parseCityName below is
            // called on that service.
            if (!API.DataService.StateRunning<AllianceService>())
                return;

            AllianceService service = API.DataService.Get<AllianceService>();

            // The 18 fields are read one slot each, from slot 3 to slot 20, in this fixed order;
            // regionId alone is a narrow string, read with GetString instead of GetWideStr.
            OtherAlliancePanelService.AllianceInfo alliance = new OtherAlliancePanelService.AllianceInfo();
            alliance.Name = args.GetWideStr(p++);
            alliance.Level = args.GetInt(p++);
            alliance.CapitalName = args.GetWideStr(p++);
            alliance.Power = args.GetInt(p++);
            alliance.MemberCount = args.GetInt(p++);
            alliance.Relation = args.GetInt(p++);
            alliance.Apply = args.GetInt(p++);
            alliance.LeaderName = args.GetWideStr(p++);
            alliance.Notice = args.GetWideStr(p++);
            alliance.ShortName = args.GetWideStr(p++);
            alliance.GuildState = args.GetInt(p++);
            alliance.CityCount = args.GetInt(p++);
            alliance.ColorId = args.GetInt(p++);
            alliance.MemberCountMax = args.GetInt(p++);
            alliance.regionId = args.GetString(p++);
            alliance.PlayerApplyLv = args.GetInt(p++);
            alliance.CloseDiplomacy = args.GetInt(p++);
            alliance.AncientCountry = args.GetInt(p++);


            // A null or empty region id gets the UICollect11 UI text instead of a parsed city
            // name.
            if (string.IsNullOrEmpty(alliance.regionId))
            {
                alliance.regionName = API.Text.GetUIString("UICollect11");
            }
            else
            {
                alliance.regionName = service.parseCityName(alliance.regionId);
            }

            // The opened panel receives the AllianceInfo object itself in slot 0, not the raw
            // fields.
            VarStore uiVarStore = VarStore.CreateVarStore();
            uiVarStore.AddObject(alliance);
            API.UIService.Open<OtherAlliancePanelService>(uiVarStore);
        }

        void OnSelectedPersonal(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && uiEvent.data != null)
            {
                API.UIService.Open<RoleInfoPanelService>(uiEvent.data);
            }
        }

        /// <summary>
        /// 刷新自己所在排名
        /// </summary>
        /// <param name="oEvent"></param>
        void OnReciveMySelfRanking(Event.ObjectEvent oEvent)
        {
            // Forwards the event's store only when both the store and the panel exist, so rank
            // changes that arrive after Stop are ignored.
            if (null != oEvent)
            {
                VarStore varStore = oEvent.data;
                if (null != varStore && null != mPanel)
                {
                    mPanel.ShowMySelfRank(varStore);
                }
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // 移除事件监听
                mPanel.RemoveEventListener((int)UIEventID.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)UIEventID.SELECTED_PERSONAL, OnSelectedPersonal);
                mPanel.RemoveEventListener((int)UIEventID.SELECTED_ALLIANCE, OnSelectedAlliance);
                API.Event.Remove(EventDefine.OnReceiveRankChange, OnReciveMySelfRanking);
                // mPanel is cleared after hiding, and the rank-change handler relies on that null
                // check.
                Helper.GUI.HidePanel<RankPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Removes the guild callback added in Create, which ties its lifetime to the
                // service rather than to the panel.
                API.Recived.UnRegistCustomCallback(NetConst.S2C_MSG_GUILD, OnAllianceHandler);
                Helper.GUI.DestroyPanel<RankPanel>();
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

        #region Handler 窗体回调

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing is requested from UIService rather than by hiding mPanel directly.
            API.UIService.Close<RankPanelService>();
        }

        #endregion
    }
}
