/*
 * Drives the alliance panel and its sub-panels. Start shows AlliancePanel, subscribes to its UI
 * events and to guild server events, and reads the inner-city flag. Stop undoes those
 * subscriptions and hides the panel. Destroy destroys the panel, restarts MainPanelService
 * according to that flag and drops cached data. Once the panel reports it has been shown, the
 * service clears CityList and requests both the city list and the resource-grid list. Each reply
 * appends to the shared CityList and pushes the whole list to the panel, so the panel sees it grow
 * in two steps. The other guild replies are read from a VarStore whose fields start at index 3, or
 * passed whole, and then handed to the panel.
 */
using UnityEngine;
using System.Collections.Generic;

using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;

using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
	public class AlliancePanelService : BaseService 
	{		
		/// <summary>
		/// Read from index 1 of the VarStore given to Start; Destroy uses it to choose between
		/// starting MainPanelService with an int 1 and starting it with null.
		/// </summary>
		private bool bInInerCity = false;
		/// <summary>
		/// Set in Start and set to null in Stop; several methods below call it without a null
		/// check, so they assume the service has been started and not yet stopped.
		/// </summary>
		private AlliancePanel mPanel;
        /// <summary>
        /// Fetched in Start and released in Destroy.
        /// </summary>
        private PositionConfSerializer mPositionConfSerial;

        //缓存城池数据列表
        private List<AllianceCityInfo> mCityList;
        /// <summary>
        /// Created on first access, so RemoveList and the reply handlers can use it before any
        /// query; after Destroy sets the field to null, the next access yields a fresh empty list.
        /// </summary>
        public List<AllianceCityInfo> CityList
        {
            get
            {
                if (mCityList == null)
                {
                    mCityList = new List<AllianceCityInfo>();
                }
                return mCityList;
            }
        }
        //建筑被摧毁，移除该建筑点
        public void RemoveList(int posX, int posY)
        {
            // Compares CoordX and CorrdY, skips null entries and removes only the first match;
            // with entries at (10,20), (5,5) and (5,5), RemoveList(5,5) leaves one (5,5). The
            // panel is not notified here.
            for (int i = 0; i < CityList.Count; i++)
            {
                if (CityList[i] != null)
                {
                    if (CityList[i].CoordX == posX && CityList[i].CorrdY == posY)
                    {
                        CityList.RemoveAt(i);
                        break;
                    }
                }
            }
        }
		/// <summary>
		/// Adds nothing beyond the base class and returns its result.
		/// </summary>
		public override bool Create()
		{
			if (base.Create() == true)
			{
               
    			return true ;
            }
		    return false ;
		}
		
		public override bool Start( VarStore varStore = null )
		{
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
            }
            
			// The panel, listeners and serializer are set up only when the base start succeeds;
			// otherwise Start returns false and nothing is registered.
			if( base.Start( varStore ) == true )
			{
                // The same VarStore is later read at index 1 without a null check, so callers must
                // pass a non-null store holding a bool there, despite the null default.
                mPanel = Helper.GUI.ShowPanel<AlliancePanel>(varStore);
				
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);					
				mPanel.AddEventListener(AlliancePanel.ON_CLICK_AUTHOR, OnClickAuthor);
				mPanel.AddEventListener(AlliancePanel.ON_CLICK_MEMBER, OnClickMember);
			    mPanel.AddEventListener(AlliancePanel.ON_CLICK_LOG, OnClickLog);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_CITY, OnClickCity);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_DIPLOMACY, OnClickDiplomacy);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_NATION, OnClickNation);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_ALLI_BATTLE, OnClickAlliBattle);
                mPanel.AddEventListener(AlliancePanel.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
                mPanel.AddEventListener(AlliancePanel.ON_QUERY_ALLIANCE_POSITION, OnQueryAlliancePosition);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_FRAMEBG, OnClickFrameBG);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_SHOP, OnOpenShopPanelHandler);
                mPanel.AddEventListener(AlliancePanel.ON_CLICK_SETTING, OnOpenSettingPanelHandler);

                // The data query is tied to this event, so the city and grid requests go out once
                // the panel is shown, not when the service starts.
                mPanel.AddEventListener(AlliancePanel.AFTER_SHOW_PANEL, OnAfterShow);
				
				// These server handlers write into mPanel and CityList; each one registered here
				// has a matching removal in Stop.
				API.Event.Add(EventDefine.SC_GUILD_RESPONSE_POS_INFO,	OnAlliancePosition);
                API.Event.Add(EventDefine.SC_GUILD_NOTICE_RESULT, OnNoticeResult);
				API.Event.Add(EventDefine.SC_GUILD_GUILD_INFO,			OnAllianceInfo);
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, OnResponseCityList);
			    API.Event.Add(EventDefine.SC_GUILD_QUERY_GRID, OnResponseGridList);
				
				mPositionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();		
		
				bInInerCity = varStore.GetBool(1);

				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Every listener added in Start must be removed here, or the panel and event system keep
		/// calling into a stopped service; the order of removal does not matter.
		/// </summary>
		public override bool Stop()
		{
			if( base.Stop() == true )
			{
				API.Event.Remove(EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo);
			    API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_POS_INFO, OnAlliancePosition);
                API.Event.Remove(EventDefine.SC_GUILD_NOTICE_RESULT, OnNoticeResult);
                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, OnResponseCityList);
			    API.Event.Remove(EventDefine.SC_GUILD_QUERY_GRID, OnResponseGridList);

                mPanel.RemoveEventListener(AlliancePanel.AFTER_SHOW_PANEL, OnAfterShow);

                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_ALLI_BATTLE, OnClickAlliBattle);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_NATION, OnClickNation);
			    mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_LOG, OnClickLog);
			    mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_AUTHOR, OnClickAuthor);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_MEMBER, OnClickMember);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_CITY, OnClickCity);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_DIPLOMACY, OnClickDiplomacy);
				mPanel.RemoveEventListener(AlliancePanel.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
			    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(AlliancePanel.ON_QUERY_ALLIANCE_POSITION, OnQueryAlliancePosition);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_FRAMEBG, OnClickFrameBG);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_SHOP, OnOpenShopPanelHandler);
                mPanel.RemoveEventListener(AlliancePanel.ON_CLICK_SETTING, OnOpenSettingPanelHandler);

                Helper.GUI.HidePanel<AlliancePanel>();
				mPanel = null;
				
				return true;
			}
			return false;
		}
		
		public override bool Destroy()
		{
			if( base.Destroy() == true )
			{
				// After the panel is destroyed, the main panel is restarted, and the int 1 tells
				// it the player was in the inner city.
				Helper.GUI.DestroyPanel<AlliancePanel>();
				
				if (bInInerCity)
				{
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddInt(1);
                    API.UIService.Start<MainPanelService>(varStore);
				}
				else
				{
                    API.UIService.Start<MainPanelService>(null);
				}
				
				if (mPositionConfSerial != null)
				{
					mPositionConfSerial = null;
				}

                // Clearing and dropping the cache means a later session starts from an empty list
                // rebuilt by the CityList getter.
                if (mCityList != null)
                {
                    mCityList.Clear();
                    mCityList = null;
                }
				
				return true ;
            }
		    return false ;
		}
		
		public override bool Reset()
		{
            // Only forwards to the base reset; the cached lists and the panel are not touched.
            if (base.Reset() == true)
            {
                return true ;
            }
            return false ;
		}

        //打开商会
        void OnOpenShopPanelHandler(BubbleEventBase bEvent)
        {
            // The dialog data is built from a fixed id and title text key; no data from the event
            // is used.
            VarStore data = VarStore.CreateVarStore();
            data.AddObject(new CDialogDataFromOuter(20101, "UI_ShopMeritorious_Title", null, null));
            API.UIService.Open<CDialogPanelService>(data);
        }
        //打开联盟配置信息面板
        void OnOpenSettingPanelHandler(BubbleEventBase bEvent)
        {
            // The settings service opens only when the event is a UIEvent with non-null data, and
            // that data is passed through unchanged.
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                if (evt.data != null)
                {
                    API.UIService.Open<AllianceSettingService>(evt.data);
                }
            }
        }
        void OnClickFrameBG(BubbleEventBase bEvent)
        {
            // Calls the panel directly; it relies on the panel still being set.
            mPanel.OnSwitchFrameBG();
        }
        /// <summary>
        /// Lets other code trigger the position query; passing null works because the handler never
        /// reads its argument.
        /// </summary>
        public void OnQueryAlliancePosition()
        {
            OnQueryAlliancePosition(null);
        }
        void OnQueryAlliancePosition(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The request carries only the sub-command id; the matching reply event is handled in
            // OnAlliancePosition.
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_POS_INFO);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }
		void OnCloseHandler(BubbleEventBase bEvent)
		{
            API.UIService.Close<AlliancePanelService>();
		}
		void OnClickMember(BubbleEventBase bEvent)
		{
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                if (evt.data != null)
                {
                    // The panel supplies the member service's start data; the click is ignored
                    // when no data comes with it.
                    API.UIService.Open<AllianceMemberService>(evt.data);
                }
            }
		}
		void OnClickLog(BubbleEventBase bEvent)
		{
            API.UIService.Open<AllianceLogPanelService>(null);
		}
		void OnClickAuthor(BubbleEventBase bEvent)
		{
            API.UIService.Open<AllianceAuthorService>(null);
		}

        void OnClickCity(BubbleEventBase bEvent)
        {
            API.UIService.Open<AllianceCityPanelService>(null);
        }
        void OnClickDiplomacy(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null)
            {
                if (evt.data != null)
                {
                    // As with members, the diplomacy panel opens only when the click carries data,
                    // which is passed through unchanged.
                    API.UIService.Open<AllianceDiplomacyPanelService>(evt.data);
                }
            }
        }
        void OnClickNation(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The nation service gets a single bool, true when the role's guild state is above 1.
            varStore.AddBool(API.Role.GuildState > 1);
            API.UIService.Open<AllianceBuildNationService>(varStore);
        }
        void OnClickAlliBattle(BubbleEventBase bEvent)
        {
            API.UIService.Open<AllianceBattlePanelService>(null);
        }
		void OnSendCustomMsgAlliance( BubbleEventBase bEvent )
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if( uiEvent != null )
			{
                // Whatever the panel put in the event data is sent unchanged as a guild custom
                // message; only the event type is checked.
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, uiEvent.data);
			}
		}
		void OnNoticeResult(ObjectEvent oEvent)
		{
			if (oEvent == null)
			{
				return ;
			}
			
        	VarStore varStore = oEvent.data;
            if (varStore == null || mPanel == null)
			{
				return ;	
			}
            // Index 3 holds the result code; the notice text, when present, is at index 4.
            int len = 3;

            int result = varStore.GetInt(len++);
			// A result of 0 shows the failure box, 1 updates the panel and shows the success box,
			// and any other value is ignored without a message.
			if (result == 0)
			{
				LogHelper.Log("Publish Notice Failare");
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel8"), MessageBoxType.OK);
				return ;
			}
			
			if (result == 1)
			{
				string notice = varStore.GetWideStr(len++);
			    mPanel.OnNoticeResult(notice);
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel7"), MessageBoxType.OK);
			}			

		}
		
        void OnAfterShow(BubbleEventBase bEvent)
        {
            //拉取数据
            QueryCityInfo();
        }

        public void QueryCityInfo()
        {
            // Clearing first is needed because both replies append; without it, showing the panel
            // again would duplicate every entry.
            CityList.Clear();
            //请求城池列表
            QueryCityInfos();
            //请求资源块列表
            QueryGridInfos();
        }
        //---查询军团信息
        public void OnQueryAllianceInfo()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_INFO);
            // The request is only the query-info sub-command id sent on the guild custom channel.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }

        //---查询城池信息
        void QueryCityInfos()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_CITY_INFO);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }
        void QueryGridInfos()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_GUILD_GRID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }

        void OnAlliancePosition(ObjectEvent oEvent)
        {
            // Unlike the other replies, neither oEvent nor mPanel is checked here, so the reply
            // must arrive while the panel is shown.
            VarStore varStore = oEvent.data;
            if (varStore == null)
            {
                return;
            }

            mPanel.OnAlliancePosition(varStore);
        }

		void OnAllianceInfo(ObjectEvent oEvent)
		{			
        	VarStore varStore = oEvent.data;
            if (varStore == null)
			{
				return ;	
			}
            // Fields are read in a fixed order: Name at 3, LeaderName at 4, and so on up to
            // AllianceOrderAmount at 21, leaving len at 22.
            int len = 3;
			
			AllianceInfo allianceInfo 	= new AllianceInfo();
			allianceInfo.Name 			= varStore.GetWideStr(len++);
			allianceInfo.LeaderName 	= varStore.GetWideStr(len++); 
			allianceInfo.Level 			= varStore.GetInt(len++);	
			allianceInfo.CurrentNum 	= varStore.GetInt(len++);
			allianceInfo.MaxNum 		= varStore.GetInt(len++);		
			// CurrentExp is read as a 64-bit value while MaxExp is read as an int, so the sender
			// must use those widths at indexes 8 and 9.
			allianceInfo.CurrentExp 	= varStore.GetInt64(len++);
			allianceInfo.MaxExp 		= varStore.GetInt(len++);
            allianceInfo.Notice = varStore.GetWideStr(len++);
			allianceInfo.ApplyNum       = varStore.GetInt(len++);
            allianceInfo.UnderLeaderTrans = varStore.GetInt(len++);
            allianceInfo.State = varStore.GetInt(len++);
            allianceInfo.DiplomacyApplyNum = varStore.GetInt(len++);
            allianceInfo.ColorId = varStore.GetInt(len++);
            allianceInfo.shortName = varStore.GetWideStr(len++);
            allianceInfo.CityCount = varStore.GetInt(len++);
            allianceInfo.Region = varStore.GetInt(len++);
            allianceInfo.PlayerApplyLv = varStore.GetInt(len++);
            allianceInfo.CloseDiplomacy = varStore.GetInt(len++);
            allianceInfo.AllianceOrderAmount = varStore.GetInt(len++);
		    // With len at 22, this needs a count of at least 23, meaning index 22 exists; older,
		    // shorter replies leave AncientCountry at its default.
		    if (varStore.GetCount() >= len + 1)
		    {
		        allianceInfo.AncientCountry = varStore.GetInt(len++);
		    }

            if (mPanel != null)
		    {
		        mPanel.OnAllianceInfo(allianceInfo);
            }
		}

        void OnResponseCityList(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            // If AllianceService is not running, the reply is dropped and CityList is left as it
            // was.
            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }

            AllianceService allService = API.DataService.Get<AllianceService>();
            if (allService == null)
            {
                return;
            }

            VarStore varStore = oEvent.data;
            if (varStore == null || mPanel == null)
            {
                return;
            }
            // Index 3 holds the count, and each city takes six fields; with a count of 2, the
            // first city spans indexes 4 to 9 and the second 10 to 15.
            int len = 3;
           
            int count = varStore.GetInt(len++);
            // A negative count is dropped, but zero still reaches the panel, which then receives
            // the current list, possibly holding grid entries.
            if (count < 0)
            {
                return;
            }

            AllianceCityInfo cityInfo;
            for (int i = 0; i < count; i++)
            {
                cityInfo = new AllianceCityInfo();

                cityInfo.ID = varStore.GetInt(len++);
                cityInfo.Name = varStore.GetWideStr(len++);
                cityInfo.Type = varStore.GetInt(len++);
                cityInfo.CoordX = varStore.GetInt(len++);
                cityInfo.CorrdY = varStore.GetInt(len++);
                cityInfo.Level = varStore.GetInt(len++);
                // The type text comes from AllianceService rather than from the reply.
                cityInfo.strType = allService.GetStrTypeByCityType(cityInfo.Type);

                //犹豫联盟领地不加载资源点中文名称,所以这里需要单独获取联盟领地
                if (cityInfo.Type == 8 || cityInfo.Type == 6 || cityInfo.Type == 7)
                {
                    // For types 6, 7 and 8 the name from the reply is replaced by
                    // AllianceService's lookup by ID.
                    cityInfo.Name = allService.GetCityNameByID(cityInfo.ID);
                }
                
                CityList.Add(cityInfo);
            }
            // The whole shared list is sent, including any grid entries that arrived first.
            mPanel.OnResponseCityList(CityList);
        }

        void OnResponseGridList(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }

            AllianceService allService = API.DataService.Get<AllianceService>();
            if (allService == null)
            {
                return;
            }

            ResourcesBlockSerializer serializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            if (serializer == null)
            {
                return;
            }

            VarStore varStore = oEvent.data;
            if (varStore == null || mPanel == null)
            {
                return;
            }
            // Index 3 holds the count, and each grid entry takes four ints, ID, level, x and y;
            // with a count of 2, these are indexes 4 to 7 and 8 to 11.
            int len = 3;

            int count = varStore.GetInt(len++);
            if (count < 0)
            {
                return;
            }

            AllianceCityInfo cityInfo;
            for (int i = 0; i < count; i++)
            {
                //资源点类型
                cityInfo = new AllianceCityInfo();

                int ID = varStore.GetInt(len++);
                int Lv = varStore.GetInt(len++);
                int x = varStore.GetInt(len++);
                int y = varStore.GetInt(len++);

                // The resource-block table is looked up by both ID and level.
                ResourcesblockInfo info = serializer.GetRessourceInfo(ID, Lv);
                // When no table entry is found, the default-constructed entry is still added to
                // CityList, and the panel receives it with its fields unset.
                if (info != null)
                {
                    cityInfo.ID = info.ID;//资源块ID
                    cityInfo.Type = info.ResType;//资源块类型
                    
                    cityInfo.CoordX = x;//坐标X
                    cityInfo.CorrdY = y;//坐标Y

                    //如果type小于4说明为普通资源,需要翻译成kim=金钱，food=粮食
                    cityInfo.strType = allService.GetStrTypeByCityType(cityInfo.Type);
                    //从资源块表里读取名字单词，翻译成中文.
                    cityInfo.Name = API.Text.GetUIString(info.Remark);

                    //buff描述
                    if (API.UITools.BeAllianceUnlockRes(info))
                    {
                        // The text key is OccupyDesc, a dash and the role's world type; with world
                        // type 2 the key ends in "-2".
                        cityInfo.BuffDesc = API.Text.GetUIString(info.OccupyDesc + "-" + API.Role.WorldType);
                    }
                    else if (API.UITools.BeAllianceGold(info))
                    {
                        // The same occupy description gets a "BuffDesTitle#" prefix for
                        // alliance-gold blocks.
                        cityInfo.BuffDesc = API.Text.GetUIString("BuffDesTitle#" + info.OccupyDesc);
                    }
                    else
                    {
                        cityInfo.BuffDesc = API.Text.GetUIString(info.OccupyDesc);
                    }

                    cityInfo.resBlockInfo = info;
                    // Grid entries are marked as not buildings, which sets them apart from the
                    // cities read in OnResponseCityList.
                    cityInfo.isBuilding = false;
                    cityInfo.Level = Lv;  //资源块等级
                }

                CityList.Add(cityInfo);
            }
            // As with the city reply, the whole combined list is pushed, so the panel redraws
            // after each of the two replies.
            mPanel.OnResponseCityList(CityList);
        }
		

        public void UpdateMemberRedPoint(S2C_ALI_NOITIFY_TYPE notifyType, bool bShow)
        {
            // Forwards to the panel with no null check, so it must be called only while the panel
            // is shown.
            mPanel.UpdateMemberRedPoint(notifyType, bShow);
        }

        /// <summary>
        /// 国家升级重绘界面
        /// </summary>
        public void OnUpstateNation(VarStore varStore = null)
        {
            // Passes the optional store straight to the panel's redraw; like the method above, it
            // needs mPanel to be set.
            mPanel.UpdatePanel(varStore);
        }
	}	
}
