/*
 * Runs the hero card info panel for one General. RefreshShowing takes a VarStore whose slot 0 is
 * the General, asks the data services for equipment and talent records, and can append the full
 * list of generals before it shows the panel. Most panel UI events open a sub-panel and pass on
 * the event's data; a few send CS_MSG_GENERAIL requests. Replies on the general-info channel are
 * routed by a sub-message code. The shared field mGeneral is set on refresh and replaced on hero
 * switch, data-view updates and stage-up. Stop removes the panel listeners, hides the panel,
 * unregisters the callbacks and clears mGeneral.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System;
using Civilization.GameLogic.Net;
namespace Civilization.GameLogic.Service
{
	public class NewHeroCardInfoPanelSvr : BaseService
	{
		/// <summary>
		/// Sub-message codes sent as the first int of a CS_MSG_GENERAIL payload, followed by the
		/// general's UID, as RequestSoldierInfo and OnHeroLockHandler build it.
		/// </summary>
		public enum CS_SUB_MSG
		{
			CS_SUB_MSG_STAGE_UP = 0,//提升阶级
			CS_SUB_MSG_LEVEL_UP_EXP = 1,//升级
			CS_SUB_MSG_SKILL_UP = 2, //技能升级
			CS_SUB_MSG_UNLOCK_SOLIDIER = 3,//解锁兵种
			CS_SUB_MSG_CHANGE_SOLIDER = 4,//更换兵种
			CS_SUB_MSG_SOLDIER_TYPE_LEVEL_UP = 5,//升级兵种等级
			CS_SUB_MSG_REQUEST_SOLDIER_TYPE = 6,//请求信息干扰
			CS_SUB_MSG_CHANGE_RESET_HERO = 8,		//武将重生
			CS_SUB_MSG_TURN_TO_SOLDIER_EXP = 9,		//转兵魂
			CS_SUB_MSG_CHANGE_LOCK_STATE = 10,		//锁定英雄
			CS_SUB_MSG_SOLDIER_EVOLUTION = 11,//兵种进阶
			CS_SUB_MSG_SOLDIER_STUDY = 12,//学习兵种
			CS_SUB_MSG_SOLDIER_REPLACE = 13,//兵种替换
			CS_SUB_MSG_SOLDIER_REPLACE_OK = 14,//兵种替换OK
			CS_SUB_MSG_LEVEL_BREAH = 15,				//武将突破
			CS_SUB_MSG_FORMATION_UP = 16,			//升级阵法
			CS_SUB_MSG_FORMATION_RESET = 17,			//重置阵法
		}

		//服务器回复消息
		public enum SC_SUB_MSG
		{
			SC_SUB_MSG_STAGE_UP = 0,//提升阶级
			SC_SUB_MSG_LEVEL_UP_EXP = 1,//升级
			SC_SUB_MSG_SKILL_UP = 2, //技能升级
			SC_SUB_MSG_SOLDIER_UNLOCK = 3,//解锁兵种
			SC_SUB_SOLDIER_CHANGE = 4,//更换兵种
			SC_SUB_MSG_SOLDIER_TYPE_LEVEL_UP = 5,//升级兵种等级
			SC_SUB_MSG_RESPONSE_SOLDIER_TYPE = 6,//回复请求信息干扰
			SC_SUB_MSG_CHANGE_RESET_HERO = 8,		//武将重生
			SC_SUB_MSG_TURN_TO_SOLDIER_EXP = 9,		//转兵魂
			SC_SUB_MSG_CHANGE_LOCK_STATE = 10,		//锁定英雄
			SC_SUB_MSG_SOLDIER_EVOLUTION = 11,//兵种进阶
			SC_SUB_MSG_SOLDIER_STUDY = 12,//学习兵种
			SC_SUB_MSG_SOLDIER_REPLACE = 13,//兵种替换
			SC_SUB_MSG_FORMATION_UP_SUCESS = 16,			//升级阵法成功
			/// <summary>
			/// This alias has the same value, 16, as the entry above. A switch can label only one
			/// of the two names; a case for both would be a duplicate label and would not compile.
			/// </summary>
			SC_HERO_FORMATION_LEVEL_UP_SUCESS = SC_SUB_MSG_FORMATION_UP_SUCESS,
			SC_SUB_MSG_FORMATION_RESET_SUCESS = 17,			//重置阵法成功
		}

		/// <summary>
		/// Plain holder for a tree ID, a point ID and a point value, all set by the constructor.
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

		/// <summary>
		/// Null until the first RefreshShowing with a General. After that it is reused, so a later
		/// refresh calls OnShow instead of subscribing the listeners a second time.
		/// </summary>
		private NewHeroCardInfoPanel mPanel;
		/// <summary>
		/// Source type read from slot 1 of the refresh VarStore. ALLMY triggers the appended list
		/// of all generals.
		/// </summary>
		private Civilization.GameLogic.UI.HeroCardPhoto.Type mFromType;

		private General mGeneral;
		/// <summary>
		/// Set by OnFreeTalentTreeInfoHandler when a QUERYON reply carries a flag of 1.
		/// </summary>
		private bool mShowRedPointByFreeTalent = false;

		/// <summary>
		/// Set from outside this class. A SOLDIER_REPLACE reply is acted on only when this is
		/// non-null and its SoldierLvType equals the reply's sub type.
		/// </summary>
		public SoldierLvTypeInfo toSwitchSoldierInfo = null;

		public NewHeroCardInfoPanelSvr() : base()
		{
		}

		public override bool Create()
		{ 
			if (base.Create()){
				return true;
			}
			return false;
		}

		/// <summary>
		/// RefreshShowing runs before the callbacks are registered, so mGeneral and mPanel are
		/// already set when network replies or data-view events arrive.
		/// </summary>
		public override  bool Start(Civilization.Core.Var.VarStore varStore = null)
		{
			if(base.Start(varStore))
			{
				RefreshShowing(varStore);

				//网路事件监听
				API.Recived.RegistCustomCallback((int)NetDefine.SC_MSG_TYPE.SC_MSG_GENERAIL_INFO, OnHeroCardInfoHandler);
				API.Recived.RegistCustomCallback((int)NetDefine.SC_MSG_TYPE.SC_MSG_TALENT_TREE_DATA, OnFreeTalentTreeInfoHandler);

				//本地事件监听
				API.Event.Add(Civilization.Launch.Event.EventDefine.GeneralInfoDataView_Change,OnGeneralInfoChange);
				API.Event.Add(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change,OnMaterialInfoDataChange);

				return true; 
			}
			return false;
		}

		/// <summary>
		/// With a null store nothing changes. If slot 0 is not a General, mGeneral becomes null and
		/// the panel is not shown or updated.
		/// </summary>
		public void RefreshShowing(Civilization.Core.Var.VarStore varStore)
		{
			if(varStore==null)
			{
				return;
			}

		//基础数据
			mGeneral = varStore.GetObject(0) as General;

		//更多数据
			if(mGeneral!=null)
			{
				// Equipment and talent records are queried only for a general the player owns
				// (InGeneralData).
				if(mGeneral.InGeneralData)
				{
					//装备数据
					var svrEquip = API.DataService.Get<HeroEquipDataService>();
					if(svrEquip!=null)
					{
						svrEquip.QueryHeroEquipRecordData(mGeneral.objIndex);
					}
					//天赋数据
					var svrTalent = API.DataService.Get<HeroTalentDataService>();
					if(svrTalent !=null)
					{
						svrTalent.QueryHeroTalentRecordData(mGeneral.objIndex);
						svrTalent.QueryHeroFreeTalentRecordData(mGeneral.objIndex);
					}
				}

			//阵容武将数据

				if(varStore.GetCount() > 1)
				{
					// Slot 1 is cast straight to HeroCardPhoto.Type, so callers must put the
					// source type in slot 1.
					mFromType = (HeroCardPhoto.Type)varStore.GetInt(1);
					if(mFromType== HeroCardPhoto.Type.ALLMY)
					{
						// With fewer than 3 entries, a list of all generals is appended after the
						// type. If GeneralInfoService is not running, that list is empty.
						if(varStore.GetCount() < 3)
						{
							List<General> myGenerals = new List<General> ();

							if(API.DataService.StateRunning<GeneralInfoService>())
							{
								myGenerals = API.DataService.Get<GeneralInfoService>().GetGeneralAll();
							}
							if(varStore.GetCount() == 1){
								varStore.AddInt (0);
								varStore.AddObject (myGenerals);
							}else{
								// Example: a store of [General, ALLMY] becomes [General, ALLMY,
								// List<General>], with the list in slot 2.
								varStore.AddObject (myGenerals);
							}
						}
					}
				}

			//本地事件通知
				if(mPanel!=null)
				{
					// The panel already exists, so only its content is refreshed with the new
					// store.
					mPanel.OnShow(varStore);
				}
				else
				{
					// First show: the panel is created and each of its UI events is bound to a
					// handler. Stop removes these same bindings.
					mPanel = Core.Helpers.Helper.GUI.ShowPanel<NewHeroCardInfoPanel>(varStore);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_INFO_CLOSE,OnCloseHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_INFO_LOAD_COMPLETE,OnLoadPanelComplete);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_ADVANCE,OnAdvanceHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_EVOLUTION_PREVIEW,OnEvoPreviewHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_INFO_LOCK,OnHeroLockHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_INFO_RESET,OnHeroResetHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_TALENT_TREE,OnTalentTreeHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_LEVEL_UP,OnLevelUpHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_SKIL_UP,OnSkillUpHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_CHANGE,OnSoldierChangeHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_LEVEL_UP,OnSoldierUpgradeHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_EVOLUTION,OnSoldierEvoHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_LOCK,OnSoldierUnLockHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_FORMATION_UP,OnFormationHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERO_GET_WAY,OnGetWayHandler);
					mPanel.AddEventListener((int)ParamEvenType.SHOW_PROP_ICON,OnPropIconHandler);
					mPanel.AddEventListener((int)ParamEvenType.NEW_HERI_INFO_CLICK_AJ_CARD,OnClickAJHandler);
					mPanel.AddEventListener((int)ParamEvenType.SOLDIER_CHANGE_SHOW_INFO,OnShowSoldierInfoHandler);
					mPanel.AddEventListener((int)ParamEvenType.SWITCH_HERO_CARD_PHOTO,OnSwitchHero);
				}
			}
		}

		//加载面板完成之后的操作
		private void OnLoadPanelComplete(BubbleEventBase bEvent)
		{
			//武将拥有数据
			if(mGeneral.InGeneralData)
			{
				// Soldier info and the free-talent state are requested only for an owned general
				// once the panel has finished loading.
				RequestSoldierInfo(mGeneral);
				QueryFreeTalentState();
			}
		}

		/// <summary>
		/// Sends CS_MSG_TALENT_TREE with [QUERYON mode, UID]. OnFreeTalentTreeInfoHandler checks
		/// for the same mode in the talent-tree reply.
		/// </summary>
		private void QueryFreeTalentState()
		{
			if(mGeneral == null){
				return;
			}
			Civilization.Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();

			varStore.AddInt((int)TALENTMODE.TALENTMODE_QUERYON);
			varStore.AddString(mGeneral.strUID);

			Core.Helpers.Helper.Net.SendCustom((int)NetDefine.CS_MSG_TYPE.CS_MSG_TALENT_TREE, varStore);
		}

		/// <summary>
		/// Every step runs only if the base service agrees to stop.
		/// </summary>
		public override bool Stop()
		{
			if(base.Stop())
			{
				
				mGeneral=null;

				if(mPanel!=null)
				{
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_EVOLUTION_PREVIEW,OnEvoPreviewHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_ADVANCE,OnAdvanceHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_INFO_CLOSE,OnCloseHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_INFO_LOAD_COMPLETE,OnLoadPanelComplete);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_LEVEL_UP,OnLevelUpHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_TALENT_TREE,OnTalentTreeHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_SKIL_UP,OnSkillUpHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_INFO_LOCK,OnHeroLockHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_INFO_RESET,OnHeroResetHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_CHANGE,OnSoldierChangeHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_LEVEL_UP,OnSoldierUpgradeHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_EVOLUTION,OnSoldierEvoHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_SOLDIER_LOCK,OnSoldierUnLockHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_FORMATION_UP,OnFormationHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERO_GET_WAY,OnGetWayHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.SWITCH_HERO_CARD_PHOTO,OnSwitchHero);
				mPanel.RemoveEventListener((int)ParamEvenType.SHOW_PROP_ICON,OnPropIconHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.NEW_HERI_INFO_CLICK_AJ_CARD,OnClickAJHandler);
				mPanel.RemoveEventListener((int)ParamEvenType.SOLDIER_CHANGE_SHOW_INFO,OnShowSoldierInfoHandler);
				}
				// The panel is hidden even when mPanel is null. mPanel is then cleared, so the
				// next Start creates the panel and subscribes its listeners again.
				Core.Helpers.Helper.GUI.HidePanel<NewHeroCardInfoPanel>();
				mPanel = null;

				//网路事件监听
				API.Recived.UnRegistCustomCallback((int)NetDefine.SC_MSG_TYPE.SC_MSG_GENERAIL_INFO, OnHeroCardInfoHandler);
				API.Recived.UnRegistCustomCallback((int)NetDefine.SC_MSG_TYPE.SC_MSG_TALENT_TREE_DATA, OnFreeTalentTreeInfoHandler);

				//本地事件移除
				API.Event.Remove(Civilization.Launch.Event.EventDefine.GeneralInfoDataView_Change,OnGeneralInfoChange);
				API.Event.Remove(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change,OnMaterialInfoDataChange);
				return true;
			}
			return false;
		}
			
		private void OnShowSoldierInfoHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroSoldierInfoPanelService>(uiEvent.data);
			}
		}

		//重生武将
		private void OnHeroResetHandler(BubbleEventBase bEvent)
		{
			// Reset request payload: [CHANGE_RESET_HERO, UID, 3] sent on CS_MSG_GENERAIL.
			Civilization.Core.Var.VarStore vs = Core.Var.VarStore.CreateVarStore ();
			vs.AddInt ((int)CS_SUB_MSG.CS_SUB_MSG_CHANGE_RESET_HERO);
			vs.AddString (mGeneral.strUID);
			vs.AddInt (3);
			Core.Helpers.Helper.Net.SendCustom ((int)NetDefine.CS_MSG_TYPE.CS_MSG_GENERAIL, vs);
		}
		//解锁兵种

		private void OnSoldierUnLockHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroSoldierUnLockPanelService>(uiEvent.data);
			}
		}

		private void OnGetWayHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				Civilization.Core.Var.VarStore varStore = uiEvent.data;
				API.UIService.Open<AcquiringWayPanelService>(varStore);
			}
		}

		/// <summary>
		/// Switches the panel to another General taken from slot 0 of the event data. Only soldier
		/// info is re-requested here; equipment and talent queries run only in RefreshShowing.
		/// </summary>
		private void OnSwitchHero(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;

			if (uiEvent!=null) 
			{
				Civilization.Core.Var.VarStore varStore =  uiEvent.data;
				if(varStore.GetCount()>0)
				{
					General toGeneral = varStore.GetObject(0) as General;
					if(toGeneral!=null)
					{
						mGeneral = toGeneral;

						if(mGeneral.InGeneralData)
						{
							RequestSoldierInfo(mGeneral);
						}
					}
				}
			}
		}

		private void OnPropIconHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				Civilization.Core.Var.VarStore varStore = uiEvent.data;
				// If the detail service is already running, its UI is updated in place so a second
				// instance is not opened.
				if(API.UIService.StateRunning<HeroPropDetailService>())
				{
					API.UIService.Get<HeroPropDetailService>().UpdateUI(varStore);
				}
				else
				{
					API.UIService.Open<HeroPropDetailService>(varStore);
				}
			}
		}

		private void OnClickAJHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				// A general with no assist job (AJT_NONE) opens the learn panel; any other assist
				// job opens the info panel.
				if(mGeneral.AssistJob == Define.HeroAssistDef.AssistJobType.AJT_NONE)
				{
					API.UIService.Open<AssistLearnPanelService>(uiEvent.data);
				}
				else
				{
					API.UIService.Open<AssistInfoPanelService>(uiEvent.data);
				}
			}
		}

		private void OnSoldierChangeHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroSoldierChangePanelService>(uiEvent.data);
			}
		}

		private void OnSoldierUpgradeHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroSoldierUpgradePanelService>(uiEvent.data);
			}
		}

		private void OnSoldierEvoHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroSoldierEvoPanelService>(uiEvent.data);
			}
		}

		private void OnFormationHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			// Unlike most handlers here, this one also requires non-null event data before opening
			// the sub-panel.
			if(uiEvent!=null && uiEvent.data!=null)
			{
				API.UIService.Open<NewHeroFormationInfoPanelService>(uiEvent.data);
			}
		}

		//锁定武将
		private void OnHeroLockHandler(BubbleEventBase bEvent)
		{
			if(mGeneral != null)
			{
				// Lock request payload: [CHANGE_LOCK_STATE, UID]. Nothing is sent when no general
				// is shown.
				Civilization.Core.Var.VarStore vs = Core.Var.VarStore.CreateVarStore ();
				vs.AddInt ((int)CS_SUB_MSG.CS_SUB_MSG_CHANGE_LOCK_STATE);
				vs.AddString (mGeneral.strUID);
				Core.Helpers.Helper.Net.SendCustom ((int)NetDefine.CS_MSG_TYPE.CS_MSG_GENERAIL, vs);
			}
		}

		//武将数据改动
		private void OnGeneralInfoChange(ObjectEvent oEvent)
		{
			Civilization.Core.Var.VarStore data = oEvent.data;
			if(data!=null && mGeneral!=null)
			{
				// Slot 0 holds the view mode and slot 1 the changed General. Only UPDATEVIEWOBJ
				// for the same UID replaces mGeneral; all other modes and other generals are
				// ignored.
				Civilization.Core.Net.ViewMode vMode  =  (Civilization.Core.Net.ViewMode)data.GetInt(0);
				if(vMode ==  Civilization.Core.Net.ViewMode.UPDATEVIEWOBJ)
				{
					General upData  =  data.GetObject (1) as General;
					if(upData!=null && upData.strUID == mGeneral.strUID)
					{
						mGeneral = upData;
						if(mPanel!=null)
						{
							mPanel.UpdateGeneral(upData);
						}
					}
				}
			}
		}

		//材料改动
		private void OnMaterialInfoDataChange(ObjectEvent oEvent)
		{
			Civilization.Core.Var.VarStore data = oEvent.data;

			if(data != null && mGeneral!=null)
			{
				// Reads the view mode from slot 0 and, for update or add events, a MaterialCard
				// from slot 1.
				Civilization.Core.Net.ViewMode vMode  =  (Civilization.Core.Net.ViewMode)data.GetInt(0);

				if(vMode ==  Civilization.Core.Net.ViewMode.UPDATEVIEWOBJ ||
					vMode == Civilization.Core.Net.ViewMode.ADDVIEWOBJ)
				{
					MaterialCard oldInfo =  data.GetObject (1) as MaterialCard;
					if(oldInfo!=null && oldInfo.strID == mGeneral.strID && mPanel != null)
					{
					}

				}else if(vMode == Civilization.Core.Net.ViewMode.REMOVEOBJ)
				{
					if(mPanel != null)
					{
					}
				}
			}
		}

		//释放
		public override bool Destroy()
		{
			if(base.Destroy())
			{
				// Destroys the panel; Stop only hides it.
				Core.Helpers.Helper.GUI.DestroyPanel<NewHeroCardInfoPanel>();
				return true;
			}
			return false;
		}

		public override bool Reset()
		{
			if(base.Reset())
			{
				return true;
			}
			return false;
		}

		//网络请求
		//请求兵种信息
		private void RequestSoldierInfo(General general){
			// Payload: [REQUEST_SOLDIER_TYPE, UID]. The RESPONSE_SOLDIER_TYPE reply is passed to
			// the panel through OnReciveSoldierInfo.
			Civilization.Core.Var.VarStore vs = Core.Var.VarStore.CreateVarStore ();
			vs.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_REQUEST_SOLDIER_TYPE);
			vs.AddString (general.strUID);
			Core.Helpers.Helper.Net.SendCustom ((int)NetDefine.CS_MSG_TYPE.CS_MSG_GENERAIL, vs);
		}
			
		//打开天赋树
		private void OnTalentTreeHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroTalentTreePanelService>(uiEvent.data);
			}
		}

		/// <summary>
		/// Passes the store to the panel. Does nothing when the panel is not shown or the store is
		/// null.
		/// </summary>
		public void UpdateGeneral(Civilization.Core.Var.VarStore var)
		{
			if(mPanel != null && var != null)
			{
				mPanel.UpdateGeneral(var);
			}
		}

		public void EquipDataChange(Civilization.Core.Var.VarStore var)
		{
			if(var == null){
				return;
			}
		}

		//升级武将
		private void OnLevelUpHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
			}
		}
		//技能强化
		private void OnSkillUpHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				// Opens the skill-up sub-panel with the panel's event data as given.
				API.UIService.Open<HeroSkillUpPanelService>(uiEvent.data);
			}
		}
		//武将进阶
		private void OnAdvanceHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null)
			{
				API.UIService.Open<HeroCardAdvancePanelService>(uiEvent.data);
			}
		}
		//进阶预览
		private void OnEvoPreviewHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent =  bEvent as UIEvent;
			if(uiEvent!=null && uiEvent.data!=null)
			{
				var heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
				if(heroSerializer!=null)
				{
					// Slot 0 of the event data is a hero ID, which is looked up in HeroSerializer
					// to build a preview General.
					var destHero = heroSerializer.GetHeroInfoByHeroId(uiEvent.data.GetString(0));
					if(destHero != null && mPanel!=null)
					{
						// The preview General is shown through OnShow with [General, 2] only.
						// mGeneral is left unchanged, so later requests still target the hero that
						// was open.
						var destGeneral = new General(destHero, true, 1, 0);
						var data = Civilization.Core.Var.VarStore.CreateVarStore();
						data.AddObject(destGeneral);
						data.AddInt(2);

						mPanel.OnShow(data);
					}
				}
			}
		}
		//关闭
		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			// Closing goes through the UI service for this class and is not done by hiding the
			// panel directly.
			API.UIService.Close<NewHeroCardInfoPanelSvr>();
		}

		//接受服务器发来的hero的属性变动
		private void OnHeroCardInfoHandler(Core.Var.VarStore args)
		{
			// The sub-message code sits at index 2, and each case reads its own fields in order
			// after it. Example: STAGE_UP reads the code, then the new stage.
			args.Position = 2;
			SC_SUB_MSG subMsg=(SC_SUB_MSG)args.GetInt ();
			switch(subMsg)
			{
			case SC_SUB_MSG.SC_SUB_MSG_STAGE_UP:
			{
					//升阶成功
					int stage=args.GetInt();
					//作相应的客户端的处理
					OnAdvanceSucceed(stage);
				break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_RESPONSE_SOLDIER_TYPE:
			{
					//回复请求兵种信息干扰
					OnReciveSoldierInfo(args);
				break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_UNLOCK:
			{
					//解锁兵种成功
					//作相应的客户端的处理
					OnUnLockSucceed();
				break;
			}
			case SC_SUB_MSG.SC_SUB_SOLDIER_CHANGE:
			{
					//兵种切换成功
					int subType=args.GetInt();
					OnChangeSucceed(subType);
				break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_TYPE_LEVEL_UP:
			{
					//兵种升级，使其等级提升
					OnUpgradeSucceed();
				break;
			}
			// After an evolution, fresh soldier info is requested so the panel can show the
			// evolved type.
			case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_EVOLUTION:
			{
					//兵种进阶成功,请求兵种信息
					if(mGeneral != null && mGeneral.InGeneralData){
						RequestSoldierInfo(mGeneral);
					}
				break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_STUDY:
			{
					// SOLDIER_STUDY reads three ints: the sub type, a success flag (1 means
					// success) and a result. On failure the switch ends with no message.
					int subType  = args.GetInt();
					bool success = args.GetInt() == 1;
					int result   = args.GetInt();
					if(!success){
						break;
					}

					// Any missing serializer or lookup returns early. This has the same effect as
					// break because nothing follows the switch.
					var serializer = API.Serial.GetSerializer<HeroSerializer>();
					if(serializer == null){
						return;
					}

					var general = serializer.GetHeroInfoByHeroId(mGeneral.strID);
					if(general == null){
						return;
					}

					var heroName = API.Text.GetNameString(general.Name);
					var soldierSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();

					if(soldierSerializer == null){
						return;
					}

					var solInfo = soldierSerializer.GetSoldierInfoByType(subType);
					if(solInfo == null){
						return;
					}

					// The soldier's name comes from a text key built from "SoldierUpgrade" and the
					// soldier's SubType. The message box shows both the hero name and the soldier
					// name.
					var solName = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", solInfo.SubType));

					API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_LearnSoldier07", heroName, solName), MessageBoxType.OK);

					break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_REPLACE:
			{
					// SOLDIER_REPLACE reads the sub type, then the slot. The confirm panel
					// receives [mGeneral, subType, slot, pending soldier's Level] in that order.
					int subType  = args.GetInt();
					int  slot    = args.GetInt();

					if(toSwitchSoldierInfo == null || toSwitchSoldierInfo.SoldierLvType != subType){
						return;
					}

					var varStore = Core.Var.VarStore.CreateVarStore();
					varStore.AddObject(mGeneral);
					varStore.AddInt(subType);
					varStore.AddInt(slot);
					varStore.AddInt(toSwitchSoldierInfo.Level);

					API.UIService.Open<ConfirmChangeSoldierPanelService>(varStore);

					break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_FORMATION_UP_SUCESS:
			{
					// The formation ID and level are repacked in the same order and passed to
					// DelayShowFormationChangeEffect after a 0.3f timer delay. The reset case does
					// the same under its own timer name.
					int formationID=args.GetInt();
					int formationLv=args.GetInt();
					Civilization.Core.Var.VarStore vs = Core.Var.VarStore.CreateVarStore ();
					vs.AddInt (formationID);
					vs.AddInt (formationLv);
					Core.Helpers.Helper.Timer.CreateNormalTimer ("SC_SUB_MSG_FORMATION_UP_SUCESS", 0.3f, DelayShowFormationChangeEffect, vs);
					break;
			}
			case SC_SUB_MSG.SC_SUB_MSG_FORMATION_RESET_SUCESS:
			{
					int formationID=args.GetInt();
					int formationLv=args.GetInt();
					Civilization.Core.Var.VarStore vs = Core.Var.VarStore.CreateVarStore ();
					vs.AddInt (formationID);
					vs.AddInt (formationLv);
					Core.Helpers.Helper.Timer.CreateNormalTimer ("SC_SUB_MSG_FORMATION_RESET_SUCESS", 0.3f, DelayShowFormationChangeEffect, vs);
					break;
			}
			default:

				break;
			}
		}
			

		private void DelayShowFormationChangeEffect(Core.Var.VarStore var)
		{
			if (var == null)
				return;

			// Reads the ID from slot 0 and the level from slot 1, matching the order the formation
			// cases pack them.
			int formationId = var.GetInt (0);
			int formationLv = var.GetInt (1);

			if(mPanel!=null)
			{
			}
		}
			
		private void OnFreeTalentTreeInfoHandler(Core.Var.VarStore args)
		{
			// Same layout as the general-info replies: the talent mode is at index 2. For QUERYON,
			// a UID string and then a flag int follow.
			args.Position = 2;
			int t_mode = args.GetInt ();

			if(t_mode ==(int)TALENTMODE.TALENTMODE_QUERYON) 
			{				
				string uid = args.GetString();
				mShowRedPointByFreeTalent = args.GetInt()==1;
			}
		}

		//接受服务器发来的兵种信息
		private void OnReciveSoldierInfo(Civilization.Core.Var.VarStore args){
			// The reply store is passed on unchanged, so the panel reads the soldier fields
			// itself.
			if(mPanel != null){
				mPanel.SetSoldierInfo(args);
			}
		}

		//提升阶级成功
		private void OnAdvanceSucceed(int stage){
			// The advance panel closes only if it is running and mGeneral.nColor equals the stage
			// the server returned.
			if(API.UIService.StateRunning<HeroCardAdvancePanelService>() && mGeneral.nColor == stage)
			{
				API.UIService.Close<HeroCardAdvancePanelService>();
			}

			if (mPanel != null && mGeneral != null)
			{
			}
			// mGeneral is refreshed from GeneralInfoService by UID when a match exists, and its
			// nStage is set to the returned stage. Example: a reply stage of 3 leaves
			// mGeneral.nStage at 3.
			var genSvr = API.DataService.Get<GeneralInfoService>();
			if (mGeneral != null && genSvr != null) {
				var gen = genSvr.GetGeneralByUID (mGeneral.strUID);
				if (gen != null) {
					mGeneral = gen;
				}
				mGeneral.nStage = stage;
			}

			// The result panel receives [HeroUpgradeStage, mGeneral], so it shows the refreshed
			// General.
			var data = Core.Var.VarStore.CreateVarStore ();
			data.AddInt ((int)HeroCardSouce.HeroUpgradeStage);
			data.AddObject (mGeneral);
			API.UIService.Open<GetHeroCradPanelService>(data);
		}
		//解锁兵种成功
		private void OnUnLockSucceed(){
			// Each success handler closes the sub-panel that asked for the change, but only if
			// that panel is still running.
			if(API.UIService.StateRunning<HeroSoldierUnLockPanelService>()){
				API.UIService.Close<HeroSoldierUnLockPanelService>();
			}
		}
		//切换兵种成功
		private void OnChangeSucceed(int targetType){
			if(API.UIService.StateRunning<HeroSoldierChangePanelService>()){
				API.UIService.Close<HeroSoldierChangePanelService>();
			}
			if (mPanel != null) {
			}
		}

		//升级兵种成功
		private void OnUpgradeSucceed(){
			// Closes HeroSoldierUpgradeCardService if it is running after a soldier-level upgrade
			// succeeds.
			if(API.UIService.StateRunning<HeroSoldierUpgradeCardService>()){
				API.UIService.Close<HeroSoldierUpgradeCardService>();
			}
		}
	}
}
