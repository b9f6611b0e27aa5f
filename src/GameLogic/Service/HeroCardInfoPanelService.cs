/*
 * Runs the hero card detail screen: it opens the HeroCardInfoPanel for one General, turns the
 * panel's UI events into sub-panel openings or server requests, and routes server replies back
 * into the panel. Start takes the General from slot 0 of the incoming VarStore and pads the store
 * before showing the panel. It then wires panel listeners, three custom network callbacks and two
 * data-view events, and Stop removes each of them. Outgoing requests go through
 * Helper.Net.SendCustom with a sub-message int first. Replies are read from position 2 with a
 * sub-message int, then decoded in the order the server wrote them. mGeneral is the shared state
 * that most handlers read and that OnSwitchHero and OnGeneralInfoChange replace.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Timer;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Launch.Event;
using Civilization.Launch;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Lifecycle is Create, Start, Stop, Destroy; the panel and every callback exist only between
    /// Start and Stop.
    /// </summary>
    public class HeroCardInfoPanelService : BaseService
    {
        /// <summary>
        /// Sub-message ids read from replies on the hero card response channel. They line up number
        /// for number with the request ids in CS_SUB_MSG, and value 7 is not used here.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_STAGE_UP = 0,

            SC_SUB_MSG_LEVEL_UP_EXP = 1,

            SC_SUB_MSG_SKILL_UP = 2,

            SC_SUB_MSG_SOLDIER_UNLOCK = 3,

            SC_SUB_SOLDIER_CHANGE = 4,

            SC_SUB_MSG_SOLDIER_TYPE_LEVEL_UP = 5,

            SC_SUB_MSG_RESPONSE_SOLDIER_TYPE = 6,

            SC_SUB_MSG_CHANGE_RESET_HERO = 8,

            SC_SUB_MSG_TURN_TO_SOLDIER_EXP = 9,

            SC_SUB_MSG_CHANGE_LOCK_STATE = 10,
            //进化
            SC_SUB_MSG_SOLDIER_EVOLUTION = 11,
            //学习
            SC_SUB_MSG_SOLDIER_STUDY = 12,
            //替换
            SC_SUB_MSG_SOLDIER_REPLACE = 13,

            SC_SUB_MSG_FORMATION_UP_SUCESS = 16,

            SC_SUB_MSG_FORMATION_RESET_SUCESS = 17,

        }

        /// <summary>
        /// Sub-message ids written as the first int of requests sent on BASEMESSAGE.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_SUB_MSG_STAGE_UP = 0,

            CS_SUB_MSG_LEVEL_UP_EXP = 1,

            CS_SUB_MSG_SKILL_UP = 2,

            CS_SUB_MSG_UNLOCK_SOLIDIER = 3,

            CS_SUB_MSG_CHANGE_SOLIDER = 4,

            CS_SUB_MSG_SOLDIER_TYPE_LEVEL_UP = 5,

            /// <summary>
            /// These three aliases reuse the values 3, 4 and 5, so either spelling writes the same
            /// int to the wire.
            /// </summary>
            CS_SUB_MSG_SOLDIER_UNLOCK = CS_SUB_MSG_UNLOCK_SOLIDIER,
            CS_SUB_MSG_SOLDIER_CHANGE = CS_SUB_MSG_CHANGE_SOLIDER,
            CS_SUB_MSG_SOLDIER_UPGRADE = CS_SUB_MSG_SOLDIER_TYPE_LEVEL_UP,

            CS_SUB_MSG_REQUEST_SOLDIER_TYPE = 6,

            CS_SUB_MSG_CHANGE_RESET_HERO = 8,

            CS_SUB_MSG_TURN_TO_SOLDIER_EXP = 9,

            CS_SUB_MSG_CHANGE_LOCK_STATE = 10,

            CS_SUB_MSG_SOLDIER_EVOLUTION = 11,
            //学习
            CS_SUB_MSG_SOLDIER_STUDY = 12,
            //替换
            CS_SUB_MSG_SOLDIER_REPLACE = 13,
            //替换确认
            CS_SUB_MSG_SOLDIER_REPLACE_OK = 14,
            //突破
            CS_SUB_MSG_LEVEL_BREAH = 15,

            CS_SUB_MSG_FORMATION_UP = 16,

            CS_SUB_MSG_FORMATION_RESET = 17,

        }

        /// <summary>
        /// Sub-message ids for the talent tree channel. They are plain ints because
        /// OnTalentTreeInfoHandler switches on a raw int, not on SC_SUB_MSG.
        /// </summary>
        public const int SC_SUB_MSG_LEVEL_UP_POINT = 0;

        public const int SC_SUB_MSG_QUERY_TREE_INFO = 2;

        /// <summary>
        /// Shares the value 2 with the reply id.
        /// </summary>
        public const int CS_SUB_MSG_QUERY_TREE_INFO = 2;

        /// <summary>
        /// Set in Start by ShowPanel and cleared in Stop. Handlers that can run after a reply
        /// arrives check it for null before use.
        /// </summary>
        private HeroCardInfoPanel mPanel;

        /// <summary>
        /// The hero currently on screen. Its strUID keys most requests, strID matches material
        /// cards and config rows, and objIndex matches equipment records.
        /// </summary>
        private General mGeneral;
        //全局红点，因为免费天赋树的完成
        private bool mShowRedPointByFreeTalent;

        /// <summary>
        /// The soldier type a replacement is expected for. This class only reads it, in the
        /// SOLDIER_REPLACE reply, where it has to be non-null and its SoldierLvType has to equal
        /// the new type the server reports.
        /// </summary>
        public SoldierLvTypeInfo toSwitchSoldierInfo;

        /// <summary>
        /// One talent point as decoded from the stream: tree id, point id and point value, in that
        /// order.
        /// </summary>
        public class PointServerDate
        {
            public int nTreeID;

            public int nPointID;

            public int nPointValue;

            public PointServerDate(int treeID, int pointID, int pointValue)
            {
                nTreeID = treeID;
                nPointID = pointID;
                nPointValue = pointValue;
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour and returns its result.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the base result even when slot 0 holds no General. In that case no panel is
        /// shown and nothing is registered.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mGeneral = varStore.GetObject(0) as General;
                if (null != mGeneral)
                {
                    // Asks the equipment data service to load this hero's equipment records by
                    // objIndex. Later changes come back through EquipDataChange with the same
                    // objIndex.
                    HeroEquipDataService mHeroEquipService = API.DataService.Get<HeroEquipDataService>();
                    if (null != mGeneral && null != mHeroEquipService)
                    {
                        mHeroEquipService.QueryHeroEquipRecordData(mGeneral.objIndex);
                    }
                    // Pads the store so the panel always receives three slots: the General, an int
                    // and the list of all generals. A store of count 1 becomes [General, 0, list].
                    // A store of count 2 keeps its caller's int and gains the list.
                    if (varStore.GetCount() < 3)
                    {
                        List<General> mAllGeneral = new List<General>();
                        // If GeneralInfoService is not running, the padded list stays empty
                        // instead of null.
                        if (API.DataService.StateRunning<GeneralInfoService>())
                        {
                            mAllGeneral = API.DataService.Get<GeneralInfoService>().GetGeneralAll();
                        }

                        if (varStore.GetCount() == 1)
                        {
                            varStore.AddInt(0);
                            varStore.AddObject(mAllGeneral);
                        }
                        else
                        {
                            varStore.AddObject(mAllGeneral);
                        }
                    }

                    // The panel is shown before its listeners are attached, so the load-complete
                    // event that triggers the first requests arrives after registration.
                    mPanel = Helper.GUI.ShowPanel<HeroCardInfoPanel>(varStore);

                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.CLOSE, OnCloseHandler);
                    mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE, OnLoadPanelComplete);

                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_ADVANCE, OnAdvanceHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_PREVIEW, OnEvoPreviewHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_LOCK_HERO, OnHeroLockHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_RESET_HERO, OnHeroResetHandler);

                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_TALENT_TREE, OnTalentTreeHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_LEVEL_UP, OnLevelUpHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_SKILL_UP, OnSkillUpHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_CHANGE, OnSoldierChangeHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_UPGRADE, OnSoldierUpgradeHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_EVO, OnSoldierEvoHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_UNLOCK, OnSoldierUnLockHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_FORMATION_INFO, OnFormationHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_GETTHINGWAY, OnGetWayHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_PROP_ICON, OnPropIconHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_CLICK_POLICY, OnClickPolicyHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_SHOW_SOLDIER_INFO, OnShowSoldierInfoHandler);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.ON_QUERY_INFO, OnQueryInfo);
                    mPanel.AddEventListener((int)HeroCardInfoPanel.EventType.SWITCH_HERO, OnSwitchHero);

                    // Three server channels are handled here: talent tree points, hero card
                    // operations and free-talent state. Each one is unregistered in Stop.
                    API.Recived.RegistCustomCallback((int)LogicEvent.LOGICGETTALENTTREEINFORESPONSE, OnTalentTreeInfoHandler);
                    API.Recived.RegistCustomCallback((int)LogicEvent.LOGICHEROCARDRESPONSE, OnHeroCardInfoHandler);
                    API.Recived.RegistCustomCallback((int)LogicEvent.LOGICFREETALENTSTATERESPONSE, OnFreeTalentTreeInfoHandler);

                    // Data-view events keep mGeneral and the upgrade red point in step with
                    // changes made elsewhere.
                    API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                    API.Event.Add(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Initial server queries wait until the panel has loaded. They are sent only for heroes
        /// present in the player's general data, so a config-only preview sends none.
        /// </summary>
        void OnLoadPanelComplete(BubbleEventBase bEvent)
        {
            if (mGeneral.InGeneralData)
            {
                RequestSoldierInfo(mGeneral);
                QueryFreeTalentState();
            }
        }


        /// <summary>
        /// Sends sub-type 5 with the hero UID. OnFreeTalentTreeInfoHandler listens for the same 5
        /// on the response channel.
        /// </summary>
        void QueryFreeTalentState()
        {
            if (mGeneral == null)
            {
                return;
            }
            VarStore mData = VarStore.CreateVarStore();
            mData.AddInt(5);
            mData.AddString(mGeneral.strUID);
            Helper.Net.SendCustom((int)LogicEvent.LOGICFREETALENTSTATEREQUEST, mData);
        }

        /// <summary>
        /// Undoes Start. It clears mGeneral, detaches every panel listener, hides the panel, then
        /// drops the network and event callbacks so no late reply touches a hidden panel.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mGeneral = null;

                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_PREVIEW, OnEvoPreviewHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_ADVANCE, OnAdvanceHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE, OnLoadPanelComplete);

                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_LEVEL_UP, OnLevelUpHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_TALENT_TREE, OnTalentTreeHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_SKILL_UP, OnSkillUpHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_LOCK_HERO, OnHeroLockHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_RESET_HERO, OnHeroResetHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_CHANGE, OnSoldierChangeHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_UPGRADE, OnSoldierUpgradeHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_EVO, OnSoldierEvoHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_SOLDIER_UNLOCK, OnSoldierUnLockHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_FORMATION_INFO, OnFormationHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_GETTHINGWAY, OnGetWayHandler);

                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.SWITCH_HERO, OnSwitchHero);

                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_PROP_ICON, OnPropIconHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_CLICK_POLICY, OnClickPolicyHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_SHOW_SOLDIER_INFO, OnShowSoldierInfoHandler);
                mPanel.RemoveEventListener((int)HeroCardInfoPanel.EventType.ON_QUERY_INFO, OnQueryInfo);
                // Hiding keeps the panel object alive; Destroy is what destroys it.
                Helper.GUI.HidePanel<HeroCardInfoPanel>();
                mPanel = null;

                API.Recived.UnRegistCustomCallback((int)LogicEvent.LOGICHEROCARDRESPONSE, OnHeroCardInfoHandler);
                API.Recived.UnRegistCustomCallback((int)LogicEvent.LOGICFREETALENTSTATERESPONSE, OnFreeTalentTreeInfoHandler);
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.Event.Remove(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);

                API.Recived.UnRegistCustomCallback((int)LogicEvent.LOGICGETTALENTTREEINFORESPONSE, OnTalentTreeInfoHandler);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like most UI handlers below, it forwards the panel event's VarStore unchanged to the
        /// sub-panel service it opens and ignores events that are not UIEvent.
        /// </summary>
        void OnShowSoldierInfoHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroSoldierInfoPanelService>(item.data);
            }
        }

        /// <summary>
        /// Sends a reset request built as [RESET_HERO id, hero UID, type]. The type is fixed at 3
        /// on the scale described below, and the outcome arrives as a hero card reply.
        /// </summary>
        void OnHeroResetHandler(BubbleEventBase bEvent)
        {
            VarStore mData = VarStore.CreateVarStore();
            mData.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_CHANGE_RESET_HERO);
            mData.AddString(mGeneral.strUID);
            //type 1、白色 2、绿色  3 、特殊绿色  4、蓝色  5、紫色  6、传说 
            mData.AddInt(3);

            Helper.Net.SendCustom((int)LogicEvent.BASEMESSAGE, mData);
        }

        void OnSoldierUnLockHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroSoldierUnLockPanelService>(item.data);
            }
        }

        /// <summary>
        /// The acquisition-way panel receives the same store the card panel raised.
        /// </summary>
        void OnGetWayHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                VarStore mStore = item.data;
                API.UIService.Open<AcquiringWayPanelService>(mStore);
            }
        }

        /// <summary>
        /// Switching heroes changes only mGeneral; the panel has already changed its display before
        /// raising this event. Only the soldier info is re-requested here, and only for heroes held
        /// in general data.
        /// </summary>
        void OnSwitchHero(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                VarStore gStore = item.data;
                if (gStore.GetCount() > 0)
                {
                    // Slot 0 must hold a General. Any other object leaves the current hero in
                    // place.
                    General v = gStore.GetObject(0) as General;
                    if (v != null)
                    {
                        mGeneral = v;
                        if (mGeneral.InGeneralData)
                        {
                            RequestSoldierInfo(mGeneral);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the prop detail service when it is already running, so clicking another prop
        /// refreshes the open window instead of opening a second one.
        /// </summary>
        void OnPropIconHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                VarStore mStore = item.data;
                if (API.UIService.StateRunning<HeroPropDetailService>())
                {
                    API.UIService.Get<HeroPropDetailService>().UpdateUI(mStore);
                }
                else
                {
                    API.UIService.Open<HeroPropDetailService>(mStore);
                }

            }
        }

        /// <summary>
        /// A hero with assist job AJT_NONE gets the learn panel; any other assist job opens the
        /// info panel.
        /// </summary>
        void OnClickPolicyHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                if (mGeneral.AssistJob == Define.HeroAssistDef.AssistJobType.AJT_NONE)
                {
                    API.UIService.Open<AssistLearnPanelService>(item.data);
                }
                else
                {
                    API.UIService.Open<AssistInfoPanelService>(item.data);
                }

            }
        }

        void OnSoldierChangeHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroSoldierChangePanelService>(item.data);
            }
        }

        void OnSoldierUpgradeHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroSoldierUpgradePanelService>(item.data);

            }
        }

        void OnSoldierEvoHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroSoldierEvoPanelService>(item.data);

            }
        }

        /// <summary>
        /// Unlike its neighbours, this one also requires non-null data before opening the formation
        /// panel.
        /// </summary>
        void OnFormationHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null && item.data != null)
            {
                API.UIService.Open<HeroFormationInfoPanelService>(item.data);
            }
        }

        /// <summary>
        /// Sends [CHANGE_LOCK_STATE, UID] with no target state. The reply carries the resulting
        /// state, which OnLockHeroSucceed passes to the panel.
        /// </summary>
        void OnHeroLockHandler(BubbleEventBase bEvent)
        {
            if (mGeneral != null)
            {
                VarStore mData = VarStore.CreateVarStore();
                mData.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_CHANGE_LOCK_STATE);
                mData.AddString(mGeneral.strUID);
                Helper.Net.SendCustom((int)LogicEvent.BASEMESSAGE, mData);
            }
        }

        /// <summary>
        /// Payload layout is [ViewMode, object]. Only updates whose strUID equals the current hero
        /// are applied. The stored General is replaced by the new instance so later requests use
        /// fresh data.
        /// </summary>
        void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            VarStore mData = oEvent.data;
            if (mData != null && mGeneral != null)
            {

                ViewMode mode = (ViewMode)mData.GetInt(0);
                if (mode == ViewMode.UPDATEVIEWOBJ)
                {
                    General mNode = mData.GetObject(1) as General;
                    if (mNode != null && mNode.strUID == mGeneral.strUID)
                    {
                        mGeneral = mNode;
                        if (mPanel != null)
                        {
                            mPanel.UpdateGeneral(mNode);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Refreshes the upgrade red point when a material card's stock changes. For update and
        /// add, the card's strID must match the hero's strID. For removal the object is not
        /// inspected and the red point is always refreshed.
        /// </summary>
        void OnMaterialInfoDataChange(ObjectEvent oEvent)
        {
            VarStore mData = oEvent.data;
            if (mData != null && mGeneral != null)
            {

                ViewMode mode = (ViewMode)mData.GetInt(0);
                if (mode == ViewMode.UPDATEVIEWOBJ || mode == ViewMode.ADDVIEWOBJ)
                {
                    MaterialCard mNode = mData.GetObject(1) as MaterialCard;
                    if (mNode != null && mNode.strID == mGeneral.strID)
                    {
                        if (mPanel != null)
                        {
                            mPanel.UpdateUpStageRedPoint();
                        }

                    }
                }
                else if (mode == ViewMode.REMOVEOBJ)
                {
                    if (mPanel != null)
                    {
                        mPanel.UpdateUpStageRedPoint();
                    }
                }

            }
        }

        /// <summary>
        /// Destroys the panel that Stop only hid. Calling Stop first keeps the listener removal in
        /// Stop effective.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroCardInfoPanel>();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends [REQUEST_SOLDIER_TYPE, UID]. The answer comes back as RESPONSE_SOLDIER_TYPE and is
        /// handed whole to the panel.
        /// </summary>
        void RequestSoldierInfo(General general)
        {
            VarStore mData = VarStore.CreateVarStore();
            mData.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_REQUEST_SOLDIER_TYPE);
            mData.AddString(general.strUID);
            Helper.Net.SendCustom((int)LogicEvent.BASEMESSAGE, mData);
        }

        void OnTalentTreeHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroTalentTreePanelService>(item.data);
            }
        }

        void OnLevelUpHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroUpPanelService>(item.data);
            }
        }

        void OnSkillUpHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroSkillUpPanelService>(item.data);
            }
        }

        /// <summary>
        /// Opens the advancement panel. OnAdvanceSucceed closes it again when the reported stage
        /// equals the hero's colour.
        /// </summary>
        void OnAdvanceHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null)
            {
                API.UIService.Open<HeroCardAdvancePanelService>(item.data);
            }
        }

        /// <summary>
        /// Slot 0 of the event data is a hero id string looked up in the hero config. A throwaway
        /// General built from that row is shown with mode int 2. The local variable shadows the
        /// field, so the current hero in mGeneral is left unchanged.
        /// </summary>
        void OnEvoPreviewHandler(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null && item.data != null)
            {
                HeroSerializer mSerializer = API.Serial.GetSerializer<HeroSerializer>();
                if(mSerializer != null)
                {
                    HeroInfo info = mSerializer.GetHeroInfoByHeroId(item.data.GetString(0));
                    if (info != null && mPanel != null)
                    {
                        General mGeneral = new General(info, true);
                        VarStore mStore = VarStore.CreateVarStore();
                        mStore.AddObject(mGeneral);

                        mStore.AddInt(2);
                        mPanel.OnShow(mStore);
                    }
                }
                
            }
        }

        /// <summary>
        /// Closing goes through the UI service, which in turn runs Stop for this service.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroCardInfoPanelService>();
        }

        /// <summary>
        /// Skips the first two values of the reply, then reads the sub-message id. Each case reads
        /// exactly the values the server wrote for that sub-message, in order.
        /// </summary>
        void OnHeroCardInfoHandler(VarStore args)
        {
            args.Position = 2;

            SC_SUB_MSG type = (SC_SUB_MSG)args.GetInt();

            switch (type)
            {
                case SC_SUB_MSG.SC_SUB_MSG_STAGE_UP:
                    {
                        // The stage reached. It is compared with the hero's colour before the
                        // advancement panel closes.
                        int lvType = args.GetInt();
                        OnAdvanceSucceed(lvType);
                        break;
                    }
                case SC_SUB_MSG.SC_SUB_MSG_RESPONSE_SOLDIER_TYPE://兵种信息通知
                    {
                        OnReciveSoldierInfo(args);
                        break;
                    }
                case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_UNLOCK:
                    {
                        OnUnLockSucceed();
                        break;
                    }
                case SC_SUB_MSG.SC_SUB_SOLDIER_CHANGE:
                    {
                        // The soldier type now active, passed on so the panel can mark it.
                        int targetType = args.GetInt();
                        OnChangeSucceed(targetType);
                        break;
                    }
                case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_TYPE_LEVEL_UP: // 兵种升级
                    {
                        OnUpgradeSucceed();
                        break;
                    }
                case SC_SUB_MSG.SC_SUB_MSG_CHANGE_LOCK_STATE:
                    {
                        // 1 lock 2 unlock
                        OnLockHeroSucceed(args.GetInt());
                        break;
                    }
                // The evolution reply carries no payload here; the soldier info is fetched again
                // to show the evolved type.
                case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_EVOLUTION:
                    {
                        if (mGeneral != null && mGeneral.InGeneralData)
                        {
                            RequestSoldierInfo(mGeneral);
                        }
                        break;
                    }
                // Reads type, success flag and a value, in that order. Only a success flag of 1
                // leads further, and any missing config row ends the case silently. Otherwise it
                // shows an OK box naming the hero and the learned soldier type.
                case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_STUDY:
                    {
                        int nSoldierType = args.GetInt();
                        
                        bool bState = args.GetInt() == 1;
                        
                        int nValue = args.GetInt();

                        if (!bState)
                        {
                            return;
                        }

                        HeroSerializer mSerializer = API.Serial.GetSerializer<HeroSerializer>();
                        if (mSerializer == null)
                        {
                            return;
                        }
                        HeroInfo heroInfo = mSerializer.GetHeroInfoByHeroId(mGeneral.strID);
                        if (heroInfo == null)
                        {
                            return;
                        }
                        
                        string generalName = API.Text.GetNameString(heroInfo.Name);
                        SoldierSubTypeLvSerializer mSubSeriz = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                        if (mSubSeriz == null)
                        {
                            return;
                        }

                        SoldierLvTypeInfo info = mSubSeriz.GetSoldierInfoByType(nSoldierType);
                        if (info == null)
                        {
                            return;
                        }
                        // The soldier display name is looked up by a key made of "SoldierUpgrade"
                        // plus the sub-type.
                        string soldierName = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", info.SubType));
                        
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_LearnSoldier07", generalName, soldierName), MessageBoxType.OK);
                    }
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_SOLDIER_REPLACE:
                    {
                        // The reply carries the new type first and the old type second. It is
                        // ignored unless toSwitchSoldierInfo names that same new type.
                        int newSoldierType = args.GetInt();

                        int oldSoldierType = args.GetInt();

                        if (toSwitchSoldierInfo == null || toSwitchSoldierInfo.SoldierLvType != newSoldierType)
                        {
                            return;
                        }


                        // The confirm panel receives [General, new type, old type, level of the
                        // pending soldier].
                        VarStore vStore = VarStore.CreateVarStore();
                        vStore.AddObject(mGeneral);

                        vStore.AddInt(newSoldierType);

                        vStore.AddInt(oldSoldierType);

                        vStore.AddInt(toSwitchSoldierInfo.Level);
                        //打开替换确认界面
                        API.UIService.Open<ConfirmChangeSoldierPanelService>(vStore);

                    }
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_FORMATION_UP_SUCESS:
                    {

                        // Previous and target formation types are packed as [pre, to] and shown
                        // 0.3 seconds later through a named timer. The reset case below does the
                        // same with its own timer name.
                        int preFType = args.GetInt();
                        int toFType = args.GetInt();
                        VarStore vStore = VarStore.CreateVarStore();
                        vStore.AddInt(preFType);
                        vStore.AddInt(toFType);
                        Helper.Timer.CreateNormalTimer("SC_SUB_MSG_FORMATION_UP_SUCESS", 0.3f, DelayShowFormationChangeEffect, vStore);
                    }
                    break;

                case SC_SUB_MSG.SC_SUB_MSG_FORMATION_RESET_SUCESS:
                    {
                        int preFType = args.GetInt();
                        int toFType = args.GetInt();
                        VarStore vStore = VarStore.CreateVarStore();
                        vStore.AddInt(preFType);
                        vStore.AddInt(toFType);
                        Helper.Timer.CreateNormalTimer("SC_SUB_MSG_FORMATION_RESET_SUCESS", 0.3f, DelayShowFormationChangeEffect, vStore);
                    }
                    break;
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Unpacks the [pre, to] pair from the formation cases. The effect is skipped if the panel
        /// has been closed during the delay.
        /// </summary>
        void DelayShowFormationChangeEffect(VarStore var)
        {
            if (var == null)
            {
                return;
            }
            int preFType = var.GetInt(0);
            int toFType = var.GetInt(1);
            if (mPanel != null)
            {
                mPanel.ShowFormationChangeEffect(preFType, toFType);
            }
        }

        /// <summary>
        /// Skips the same two leading values. Sub-type 5 answers QueryFreeTalentState, and other
        /// sub-types are ignored.
        /// </summary>
        void OnFreeTalentTreeInfoHandler(VarStore args)
        {
            args.Position = 2;
            int nSubType = args.GetInt();
            switch (nSubType)
            {
                case 5:
                    {
                        // The UID is read so that the following int is taken from the right
                        // position.
                        string strUId = args.GetString();
                        int bCanStudy = args.GetInt();

                        // A value of 1 means a free talent can be studied and turns the red point
                        // on; any other value turns it off.
                        mShowRedPointByFreeTalent = bCanStudy == 1;
                        if (mPanel != null)
                        {
                            mPanel.UpdateRedpoint(mShowRedPointByFreeTalent);
                        }

                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// The state from the reply is passed on as is: 1 lock, 2 unlock.
        /// </summary>
        void OnLockHeroSucceed(int state)
        {
            if (mPanel != null)
            {
                mPanel.SetHeroLockState(state);
            }
        }

        /// <summary>
        /// The reply is handed on with its read position just after the sub-message id, so the
        /// panel decodes the rest itself.
        /// </summary>
        void OnReciveSoldierInfo(VarStore args)
        {
            if (mPanel != null)
            {
                mPanel.SetSoldierInfo(args);
            }
        }

        /// <summary>
        /// Closes the advancement panel only when the new stage equals the hero's nColor. With
        /// nColor 4, a reply of 4 closes it and a reply of 3 leaves it open. The stage and a
        /// success toast are then shown whenever the panel and hero exist.
        /// </summary>
        void OnAdvanceSucceed(int lv)
        {
            if (API.UIService.StateRunning<HeroCardAdvancePanelService>() && mGeneral.nColor == lv)
            {
                API.UIService.Close<HeroCardAdvancePanelService>();
            }
            if (mPanel != null && mGeneral != null)
            {
                mPanel.SetHeroStageLevel(mGeneral.nCardType, lv);
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroCardAdvancePanel_Successed"), Civilization.Lanuch.SystemText.SystemType.Text);
            }
        }

        /// <summary>
        /// Success of an unlock only closes the unlock panel; the panel's soldier display is not
        /// touched here.
        /// </summary>
        void OnUnLockSucceed()
        {
            if (API.UIService.StateRunning<HeroSoldierUnLockPanelService>())
            {
                API.UIService.Close<HeroSoldierUnLockPanelService>();
            }
        }

        /// <summary>
        /// Closes the change panel, then marks the new soldier type on the card.
        /// </summary>
        void OnChangeSucceed(int targetType)
        {
            if (API.UIService.StateRunning<HeroSoldierChangePanelService>())
            {
                API.UIService.Close<HeroSoldierChangePanelService>();
            }
            if (mPanel != null)
            {
                mPanel.SetSoldierState(targetType);
            }
        }

        /// <summary>
        /// Closes HeroSoldierUpgradeCardService, a different service from the
        /// HeroSoldierUpgradePanelService opened by OnSoldierUpgradeHandler.
        /// </summary>
        void OnUpgradeSucceed()
        {
            if (API.UIService.StateRunning<HeroSoldierUpgradeCardService>())
            {
                API.UIService.Close<HeroSoldierUpgradeCardService>();
            }

        }

        /// <summary>
        /// Builds [QUERY_CARDVIEW, then every value from the panel's store] and sends it on the
        /// card view channel.
        /// </summary>
        void OnQueryInfo(BubbleEventBase bEvent)
        {
            UIEvent item = bEvent as UIEvent;
            if (item != null && item.data != null)
            {
                VarStore mStore = VarStore.CreateVarStore();
                mStore.AddInt((int)ResponseState.QUERY_CARDVIEW);
                mStore.Append(item.data);
                Helper.Net.SendCustom((int)LogicEvent.CARDVIEW, mStore);
            }
        }


        /// <summary>
        /// Talent tree replies also start at position 2. The three ints of each point are passed as
        /// constructor arguments, which C# evaluates left to right, so they land as tree, point and
        /// value in stream order.
        /// </summary>
        void OnTalentTreeInfoHandler(VarStore args)
        {
            args.Position = 2;
            int nSub = args.GetInt();
            switch (nSub)
            {
                case SC_SUB_MSG_LEVEL_UP_POINT:
                    {
                        if (mPanel != null)
                        {
                            PointServerDate mDate = new PointServerDate(args.GetInt(), args.GetInt(), args.GetInt());
                            mPanel.SetTalent(mDate, true);
                        }
                    }
                    break;

                // The count comes first, then that many triples. A count of 0 still sends an empty
                // list to the panel.
                case SC_SUB_MSG_QUERY_TREE_INFO:
                    {
                        if (mPanel != null)
                        {
                            int iCount = args.GetInt();
                            List<PointServerDate> mList = new List<PointServerDate>();
                            for (int i = 0; i < iCount; i++)
                            {
                                PointServerDate mDate = new PointServerDate(args.GetInt(), args.GetInt(), args.GetInt());
                                mList.Add(mDate);
                            }

                            mPanel.SetTalent(mList, true);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Payload layout is [RecordMode, objIndex, HeroEquipRecordInfo]. Only the current hero's
        /// objIndex is acted on. UPDATE and ADD pass the record to the panel, and any other mode
        /// passes null so the panel clears it.
        /// </summary>
        public void EquipDataChange(VarStore var)
        {
            if (var == null)
            {
                return;
            }
            RecordMode recordMode = (RecordMode)var.GetInt(0);
            int nObjIndex = var.GetInt(1);
            HeroEquipRecordInfo mRordInfo = var.GetObject(2) as HeroEquipRecordInfo;
            if (mGeneral != null && mGeneral.objIndex == nObjIndex)
            {
                if (mPanel != null)
                {
                    mPanel.RefreshEquipByRecord(recordMode == RecordMode.UPDATE || recordMode == RecordMode.ADD ? mRordInfo : null);
                }

            }
        }
    }
}
