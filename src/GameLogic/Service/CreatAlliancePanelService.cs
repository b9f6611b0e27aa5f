/*
 * Runs the panel for creating, browsing, searching and applying to alliances. Create registers
 * OnAllianceHandler on the alliance info channel, and Destroy removes it; Start and Stop show and
 * hide the panel and wire its five button events. Each button handler packs a client sub-message
 * with its arguments and sends it on the alliance action channel. Replies return to
 * OnAllianceHandler, which reads the sub-message code and hands the read index to a parser for
 * that message. The parsers update the panel, open the other-alliance view, or close this service
 * and return to the main panel.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;

using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Event;

namespace Civilization.GameLogic.Service
{
    public class CreatAlliancePanelService : BaseService
    {

        /// <summary>
        /// Set in Start. The create, apply, cancel-apply and search reply paths check it for null
        /// before using the panel.
        /// </summary>
        private CreatAlliancePanel mPanel;
        
        public CreatAlliancePanelService()
        {
        }

        public override bool Create()
        {
            if(base.Create())
            {
                // Registered at create time rather than at start, so replies are handled for the
                // whole life of the service until Destroy unregisters it.
                API.Recived.RegistCustomCallback(CustomIndex.RESID_ALLIANCE_INFO_BACK, OnAllianceHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if(base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<CreatAlliancePanel>();
                mPanel.AddEventListener((int)CreatAlliancePanel.ButtonType.OnClickBtnCreat, SendCreatLeague);
                mPanel.AddEventListener((int)CreatAlliancePanel.ButtonType.OnClickBtnClose, OnClickBtnCloseHandler);
                mPanel.AddEventListener((int)CreatAlliancePanel.ButtonType.OnAllianceInfoByPage, SendAllianceInfoByPage);
                mPanel.AddEventListener((int)CreatAlliancePanel.ButtonType.OnQuerySeach, SendSearchAlliance);
                mPanel.AddEventListener((int)CreatAlliancePanel.ButtonType.OnApplyAlliance, SendApplyAlliance);

                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            if(base.Stop())
            {
                Helper.GUI.HidePanel<CreatAlliancePanel>();
                mPanel.RemoveEventListener((int)CreatAlliancePanel.ButtonType.OnClickBtnCreat, SendCreatLeague);
                mPanel.RemoveEventListener((int)CreatAlliancePanel.ButtonType.OnClickBtnClose, OnClickBtnCloseHandler);
                mPanel.RemoveEventListener((int)CreatAlliancePanel.ButtonType.OnAllianceInfoByPage, SendAllianceInfoByPage);
                mPanel.RemoveEventListener((int)CreatAlliancePanel.ButtonType.OnQuerySeach, SendSearchAlliance);
                mPanel.RemoveEventListener((int)CreatAlliancePanel.ButtonType.OnApplyAlliance, SendApplyAlliance);
                return true;
            }
            return false;
        }    

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<CreatAlliancePanel>();               
                API.Recived.UnRegistCustomCallback(CustomIndex.RESID_ALLIANCE_INFO_BACK, OnAllianceHandler);
                return true;
            }
            return false;
        }     

        /// <summary>
        /// Only delegates to the base; the panel and its listeners are left untouched.
        /// </summary>
        public override bool Reset()
        {
            if(base.Reset())
            {
				return true;
            }
            return false;
        }
        private void OnAllianceHandler(VarStore args)
        {
            // The sub-message code is read from slot 2. p is passed by value, so each parser
            // continues from the slot after the code on its own copy.
            int p = 2;
            int nMsg = args.GetInt(p++);            

            // Sub-messages not listed below are ignored.
            switch ((CreatAlliancePanel.Alliance_Msg)nMsg)
            {
                case CreatAlliancePanel.Alliance_Msg.MSG_CREATE_BACK: //建军
                    OnCreat(p, args);
                    break;
                case CreatAlliancePanel.Alliance_Msg.MSG_QUERY_BACK://查询   
                    OnSearch(p, args);
                    break;

                case CreatAlliancePanel.Alliance_Msg.MSG_APPLY_BACK://请求

                    OnApply(p, args);
                    break;
                case CreatAlliancePanel.Alliance_Msg.MSG_CANCEL_APPLY_BACK:  //撤销请求

                    OnCancelApply(p, args);
                    break;

                case CreatAlliancePanel.Alliance_Msg.CS_GUILD_RESPONSE_OTHER_GUILD://其他国家界面
                    OnResponseOtherAlliance(p, args);
                    break;
            }
        }

        /// <summary>
        /// One int follows the code: zero shows the creation failure on the panel, and any other
        /// value counts as success.
        /// </summary>
        void OnCreat(int p, VarStore args) 
        {
            if(mPanel == null)
            {
                LogHelper.Log("CreatAlliancePanel is NULL");
                return;
            }
            int nSucceed = args.GetInt(p++);
            if(nSucceed == 0)
            {
                mPanel.ShowCreatFailure();
            }
            else
			{
                ShowCreatSucceed();
			}
        }

        /// <summary>
        /// On success this service closes, the main panel opens as ground, and then a
        /// CS_GUILD_QUERY_INFO request is sent.
        /// </summary>
        public void ShowCreatSucceed()
        {
            API.UIService.Close<CreatAlliancePanelService>();
            API.UIService.OpenGround<MainPanelService>();

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_INFO);
            Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
        }
        
        private void OnClickBtnCloseHandler(BubbleEventBase bEvent)
        {    
            // The main panel is started before this service closes.
            API.UIService.Start<MainPanelService>();
			API.UIService.Close<CreatAlliancePanelService>();
        }

        private void OnClickBtnJoinHandler(BubbleEventBase bEvent)
        {        
			API.UIService.Close<CreatAlliancePanelService>();
		}

        private void SendCreatLeague(BubbleEventBase bEvent)
        {
            // The alliance name and short name come from wide-string slots 0 and 1 of the UI event
            // and are sent in that order after CS_GUILD_CREATE.
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                string leagueName = evt.data.GetWideStr(0);
                string shortName = evt.data.GetWideStr(1);

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_CREATE);
                varStore.AddWideStr(leagueName);
                varStore.AddWideStr(shortName);

                Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
            }
        }

        /// <summary>
        /// The reply holds a success int and then an alliance name, both read before the panel
        /// check.
        /// </summary>
        void OnApply(int p, VarStore args)
        {
            int nSucceed = args.GetInt(p++);
            string strName = args.GetWideStr(p++);
            
            if(mPanel != null)
            {
                // On failure, if the role already has a guild name, the alliance service launches
                // its panel with false, and this service closes if it is running.
                if(nSucceed == 0)
                {
                    mPanel.ShowApplyFailure();
                    if (!string.IsNullOrEmpty(API.Role.GuildName))
                    {
                        if (API.DataService.StateRunning<AllianceService>())
                        {
                            API.DataService.Get<AllianceService>().LaunchPanelService(false);
                        }   
                        if (API.UIService.StateRunning<CreatAlliancePanelService>())
                        {
                            API.UIService.Close<CreatAlliancePanelService>();
                        }
                    }
                }
                else
                {
                    // On success the panel marks the named alliance as applied.
                    mPanel.ShowApplySucceed();
                    UpdateAllianceData(strName, true);
                }
            }
        }

        /// <summary>
        /// Same reply layout as OnApply. Success clears the applied mark for the named alliance,
        /// and failure reuses the apply-failure display.
        /// </summary>
        void OnCancelApply(int p, VarStore args)
        {
            int nSucceed = args.GetInt(p++);
            string strName = args.GetWideStr(p++);
            if(mPanel != null)
            {
                if(nSucceed == 0)
                {
                    mPanel.ShowApplyFailure();
                }
                else
                {
                    UpdateAllianceData(strName, false);
                }
            }
            else
            {
                LogHelper.Log("OnApply Failare");
                return;
            }
        }

        void OnResponseOtherAlliance(int p, VarStore args)
        {
            // Returns before reading anything when the alliance service is not running, since its
            // parseCityName is needed below.
            if(!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }
            AllianceService allianceService = API.DataService.Get<AllianceService>();

            OtherAlliancePanelService.AllianceInfo tmp = new OtherAlliancePanelService.AllianceInfo();
            // Reads 18 fields in a fixed order, with strings and ints mixed and regionId read as a
            // plain string; the filled record goes to the other-alliance service as object 0.
            tmp.Name = args.GetWideStr(p++);
            tmp.Level = args.GetInt(p++);
            tmp.CapitalName = args.GetWideStr(p++);
            tmp.Power = args.GetInt(p++);
            tmp.MemberCount = args.GetInt(p++);
            tmp.Relation = args.GetInt(p++);
            tmp.Apply = args.GetInt(p++);
            tmp.LeaderName = args.GetWideStr(p++);
            tmp.Notice = args.GetWideStr(p++);
            tmp.ShortName = args.GetWideStr(p++);
            tmp.GuildState = args.GetInt(p++);
            tmp.CityCount = args.GetInt(p++);
            tmp.ColorId = args.GetInt(p++);
            tmp.MemberCountMax = args.GetInt(p++);

            tmp.regionId = args.GetString(p++);
            tmp.PlayerApplyLv = args.GetInt(p++);
            tmp.CloseDiplomacy = args.GetInt(p++);
            tmp.AncientCountry = args.GetInt(p++);

            // An empty region id shows the UICollect11 UI text instead of a parsed city name.
            if (string.IsNullOrEmpty(tmp.regionId))
            {
                tmp.regionName = API.Text.GetUIString("UICollect11");
            }
            else
            {
                tmp.regionName = allianceService.parseCityName(tmp.regionId);
            }        

            VarStore cVar = VarStore.CreateVarStore();

            cVar.AddObject(tmp);

            API.UIService.Open<OtherAlliancePanelService>(cVar);           
        }

        /// <summary>
        /// Forwards the name and applied flag to the panel, and does nothing when no panel exists.
        /// </summary>
        public void UpdateAllianceData(string name, bool bFlag)
        {
            if(mPanel != null)
            {
                mPanel.UpdateAllianceData(name, bFlag);
            }
        }

        private void SendAllianceInfoByPage(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                // The requested page number is int slot 0 of the UI event.
                int page = evt.data.GetInt(0);

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_GUILDLIST);
                varStore.AddInt(page);

                Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
            }
        }

        private void SendSearchAlliance(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                // The search text is wide-string slot 0 of the UI event and is sent as it is.
                string strGuildName = evt.data.GetWideStr(0);

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_GUILD);
                varStore.AddWideStr(strGuildName);
                Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
            }
        }

        private void SendApplyAlliance(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                // The target alliance is object slot 0 of the event, and only its name is sent.
                AllianceData allianceData = evt.data.GetObject(0) as AllianceData;

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_APPLY_GUILD);
                varStore.AddWideStr(allianceData.strGuildName);
                Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
            }
        }

        void OnSearch(int startIndex, VarStore args)
        {
            // The reply is a count and then 13 fields per alliance in the order below; the whole
            // list is built before the panel is checked.
            int nCollectCount = args.GetInt(startIndex++);
            List<AllianceData> mAllianceDataList = new List<AllianceData>();
            for(int i = 0; i < nCollectCount; ++i)
            {
                AllianceData mData = new AllianceData();
                
                mData.nRandVal = args.GetInt(startIndex++);       //数据随机码
                mData.strGuildName = args.GetWideStr(startIndex++);   //联盟名称
                mData.strCaptainName = args.GetWideStr(startIndex++); //盟主名称
                mData.nCurMember = args.GetInt(startIndex++);     //当前成员 
                // The level is stored as the received value plus one, so 0 becomes level 1.
                mData.nGuildLevel = args.GetInt(startIndex++) + 1;    //联盟当前等级 
                mData.nInfluence = args.GetInt(startIndex++);     //联盟影响力     
                mData.nJoinLevel = args.GetInt(startIndex++);     //加入联盟 玩家需达到的等级
                mData.nAncientCountry = args.GetInt(startIndex++);//古国等级
                mData.nRequested = args.GetInt(startIndex++);     //是否已经申请过该联盟                
                mData.nMaxMember = args.GetInt(startIndex++);       //最大联盟成员                
                mData.PlayerApplyLv = args.GetInt(startIndex++);  // 加入联盟 玩家需达到的等级(收国)
                mData.CloseDiplomacy = args.GetInt(startIndex++);  //关闭外交
                mData.nLeaderLv = args.GetInt(startIndex++);  //盟主等级
                
                mAllianceDataList.Add(mData);
            }

			// Results are shown only if a panel exists; a count of zero shows an empty list.
			if(mPanel != null)
			{
				mPanel.ShowSearchResult(mAllianceDataList);
			}
        }
    }
}
