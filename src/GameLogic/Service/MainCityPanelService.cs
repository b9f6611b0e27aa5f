/*
 * Runs the main city screen. Create opens FreeSpeedUpService, and Destroy closes it. Start reads
 * the free speed-up time limit from game config. When MainCityDataService is running, it also
 * fills a VarStore with technology info and the build-queue buildings, shows MainCityPanel, and
 * subscribes to panel and global events. Stop hides the panel and removes the same subscriptions.
 * Taps on city objects are sorted by unit type into region unlock, building function or free
 * speed-up, chunk construction, and NPC panels. Record-change events refresh one panel item. App
 * resume and Reset both restart the service by calling Stop and then Start.
 */
using UnityEngine;
using UnityEngine.UI;

using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;

using Civilization.Logic.InnerCity;

using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.Service
{
//-----------------------------------------------------------------------
    public class MainCityPanelService : BaseService
    {
        /// <summary>
        /// Set only when Start finds MainCityDataService running. Stop, Destroy,
        /// BuildingRecord_Change and BuildQueueRecord_Change null-check it.
        /// </summary>
        private MainCityPanel mPanel;
        /// <summary>
        /// Free speed-up limit read from config in Start. OnClickBuildUnit compares a building's
        /// Timer against it. Destroy sets it back to 0.
        /// </summary>
        private long mFreeTime;

//-----------------------------------------------------------------------
        public MainCityPanelService() : base()
        {
        }

//-----------------------------------------------------------------------
        public override bool Create()
        {
            // FreeSpeedUpService is opened only after base creation succeeds, so a failed Create
            // leaves it closed.
            if (base.Create())
            {
                // Opened here and closed in Destroy, so it stays open across Stop/Start cycles.
                // OnClickFreeSpeedUp and OnClickBuildUnit look it up in that window.
                API.DataService.Open<FreeSpeedUpService>();
                return true;
            }
            return false;
        }
//-----------------------------------------------------------------------
        #region 所有状态

//-----------------------------------------------------------------------
        /**
         * Start(VarStore varStore).
         */
        public override bool Start(VarStore varStore = null)
        {
            // Everything below needs base.Start to succeed. The free-time config string falls back
            // to 0 if it is missing or does not parse. With a limit of 0, OnClickBuildUnit can
            // never choose free speed-up, because Timer > 0 and Timer <= 0 cannot both be true.
            if (base.Start(varStore))
            {
                //免费时长
                mFreeTime = API.StringHelper.LongParse(API.Text.GetGameConfigString(Define.GameConfigDefine.FreeTime), 0);
                // Without a running MainCityDataService, no panel is shown and mPanel keeps
                // whatever value it already had. The global event listeners below are still added.
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();

                    if (mainCityDataService != null)
                    {
                        InnerCityBuildQueueRecord mInnerCityBuildQueueRecord = mainCityDataService.GetCityBuildQueueRecord();

                        SBuildingInfo mInfo = null;

                        // Panel data layout: index 0 holds the technology info, or the int 0
                        // placeholder, and each later index holds one queued building's
                        // SBuildingInfo. MainCityPanel reads this order.
                        VarStore mVar2 = VarStore.CreateVarStore();

                        //玩家信息
                        mVar2.AddObject(0);

                        // If TechnologyDataService is not running or is missing, index 0 keeps the
                        // int 0 placeholder.
                        if (API.DataService.StateRunning<TechnologyDataService>())
                        {
                            TechnologyDataService technologyDataService = API.DataService.Get<TechnologyDataService>();
                            if (technologyDataService != null)
                            {
                                mVar2.SetObject(0, technologyDataService.GetScieTechInfo(API.Role.ScieTechID));
                            }
                        }

                        // Each queue entry is looked up by its mBlankID, and entries with no
                        // building info are skipped. For example, a queue of 3 with one unknown
                        // blank gives a store of 3 items: the placeholder or tech info plus 2
                        // building infos.
                        if (mInnerCityBuildQueueRecord != null && mInnerCityBuildQueueRecord.Data != null && mInnerCityBuildQueueRecord.Data.Count > 0)
                        {
                            for (int i = 0; i < mInnerCityBuildQueueRecord.Data.Count; i++)
                            {
                                mInfo = mainCityDataService.GetSBuildingInfo(mInnerCityBuildQueueRecord.Data[i].mBlankID);
                                if (mInfo != null)
                                {
                                    mVar2.AddObject(mInfo);
                                }
                            }
                        }

                        // The returned panel is stored so its listeners can be removed in Stop.
                        // The record-change handlers also use it to update single items.
                        mPanel = Helper.GUI.ShowPanelLow<MainCityPanel>(mVar2, true);

                        // These three bubble listeners must match the three removals in Stop.
                        // Otherwise repeated Stop/Start cycles would stack handlers.
                        mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                        mPanel.AddEventListener(1001, OnClickFreeSpeedUp);
                        mPanel.AddEventListener(1002, OnLocalHanlder);
                    }
                }

                // The global listeners are added even when no panel was shown, and Stop removes
                // all five.
                API.Event.Add(EventDefine.BuildOnClick, OnBuildClickHandler);
                API.Event.Add(EventDefine.BuildBackGroudClick, OnBuildBackGroudClickHandler);
                API.Event.Add(EventDefine.BuildQueueRecord_Change, BuildQueueRecord_Change);
                API.Event.Add(EventDefine.BuildingRecord_Change, BuildingRecord_Change);

                API.Event.Add(EventDefine.ApplicationPause_Change, OnApplicationPause);
                return true;
            }
            return false;
        }

//-----------------------------------------------------------------------
        void OnApplicationPause(ObjectEvent oEvent)
        {
            // Slot 0 of the event data is read as the pause flag. Only a resume (false) acts; a
            // pause is ignored.
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                bool pauseStatus = oEvent.data.GetBool(0);
                if (pauseStatus == false)
                {
                    // Stop runs first so the listeners Start adds again are not doubled. Start
                    // then rebuilds the panel from the current data.
                    Stop();
                    Start();
                }
            }
        }

//-----------------------------------------------------------------------
        private void OnLocalHanlder(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                // Only a BubbleEvent carries data. Any other BubbleEventBase subclass is ignored.
                BubbleEvent tevent = bEvent as BubbleEvent;

                if (tevent != null && tevent.data != null)
                {
                    // The building id is read from index 1, skipping index 0. Panel event 1002
                    // must put the id in that slot.
                    tevent.data.Position = 1;
                    int buildID = tevent.data.GetInt();

                    JumpToBuild(buildID);
                }
            }
        }
        /// <summary>
        /// 跳转到建筑ID;
        /// </summary>
        private void JumpToBuild(int mBuildID)
        {
            // A camera control is added to the main city camera the first time one is missing, so
            // later jumps reuse it.
            RtsCameraControl mCameraControl = API.Camera.MainCityCamera.GetComponent<RtsCameraControl>();

            if (mCameraControl == null)
            {
                mCameraControl = API.Camera.MainCityCamera.gameObject.AddComponent<RtsCameraControl>();
            }

            if (mCameraControl != null)
            {
                // Each step must succeed in order: data service running, scene service running,
                // unit found. Any failure leaves the camera where it is, without a message.
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();

                    if (mMainCityDataService != null)
                    {
                        if (API.SceneService.StateRunning<MainCitySceneService>())
                        {
                            MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();

                            if (mMainCitySceneService != null)
                            {
                                // The scene's buildingHelper maps the building id to the BuildUnit
                                // in the scene. Its transform position is the jump target.
                                BuildUnit mBuildUnit = mMainCitySceneService.buildingHelper.GetBuildUnit(mBuildID);

                                if (mBuildUnit != null)
                                {
                                    mCameraControl.JumpTo(mBuildUnit.transform.position, false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 尝试关闭功能面板;
        /// </summary>
        private void TryToCloseBuildFunc()
        {
            // Closing only when the service is running avoids closing a panel that is not open.
            // Several tap paths call this before opening something else.
            if (API.UIService.StateRunning<BuildFunctionPanelService>())
            {
                API.UIService.Close<BuildFunctionPanelService>();
            }
        }
        /// <summary>
        /// 建筑点击背景;
        /// </summary>
        private void OnBuildBackGroudClickHandler(ObjectEvent oEvent)
        {
            // A tap on empty background only dismisses an open building function panel.
            TryToCloseBuildFunc();
        }

//-----------------------------------------------------------------------
        /// <summary>
        /// 点击立即 加速；
        /// </summary>
        void OnClickFreeSpeedUp(BubbleEventBase Event)
        {
            // The camera first moves to the building id at index 1, the same layout as event 1002.
            if (Event != null)
            {
                BubbleEvent mBubbleEvent = Event as BubbleEvent;

                if (mBubbleEvent != null && mBubbleEvent.data != null)
                {
                    mBubbleEvent.data.Position = 1;
                    int buildID = mBubbleEvent.data.GetInt();

                    JumpToBuild(buildID);
                }
            }

            // The full event data is then passed on to FreeSpeedUpService. If that service is not
            // running, only the camera jump happens.
            if (API.DataService.StateRunning<FreeSpeedUpService>())
            {
                FreeSpeedUpService mFreeSpeedUpService = API.DataService.Get<FreeSpeedUpService>();
                if(mFreeSpeedUpService != null)
                {
                    BubbleEvent tevent = Event as BubbleEvent;
                    if (tevent != null) mFreeSpeedUpService.OnClickFreeSpeedUp(tevent.data);
                    
                }
            }
        }
        /// <summary>
        /// A panel close only stops this service, which hides the panel and removes its listeners.
        /// Nothing is destroyed, and FreeSpeedUpService stays open until Destroy.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            Stop();
        }

//-----------------------------------------------------------------------
        /**
         * Release.
         */
        public override bool Stop()
        {
            // Event removal runs only when base.Stop succeeds. It uses the same handler references
            // that Start added.
            if (base.Stop())
            {
                //隐藏
                Helper.GUI.HidePanel<MainCityPanel>();

                // mPanel can be null if Start never showed the panel. The global listeners are
                // still removed below.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(1001, OnClickFreeSpeedUp);
                    mPanel.RemoveEventListener(1002, OnLocalHanlder);
                }

                API.Event.Remove(EventDefine.BuildOnClick, OnBuildClickHandler);
                API.Event.Remove(EventDefine.BuildBackGroudClick, OnBuildBackGroudClickHandler);
                API.Event.Remove(EventDefine.BuildQueueRecord_Change, BuildQueueRecord_Change);
                API.Event.Remove(EventDefine.BuildingRecord_Change, BuildingRecord_Change);

                API.Event.Remove(EventDefine.ApplicationPause_Change, OnApplicationPause);
                return true;
            }
            return false;
        }

//-----------------------------------------------------------------------
        private void OnBuildClickHandler(ObjectEvent oEvent)
        {
            // Expected data: index 0 holds a BuildUintType as an int, followed by the unit object.
            // Empty data and any type without a case do nothing.
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }

            oEvent.data.Position = 0;
            BuildUintType mBuildUintType = (BuildUintType)oEvent.data.GetInt();

            switch (mBuildUintType)
            {
                // Region taps close any building function panel before trying to open the unlock
                // screen.
                case BuildUintType.Region:
                    {
                        RegionUnit mRegionUnit = oEvent.data.GetObject() as RegionUnit;
                        if (mRegionUnit != null)
                        {
                            TryToCloseBuildFunc();
                            OnClickRegionUnit(mRegionUnit);
                        }
                    }
                    break;
                // Building taps do not close the function panel here. OnClickBuildUnit decides
                // whether to keep or reopen it.
                case BuildUintType.Build:
                    {
                        BuildUnit mBuildUnit = oEvent.data.GetObject() as BuildUnit;
                        if (mBuildUnit != null)
                        {
                            OnClickBuildUnit(mBuildUnit);
                        }
                    }
                    break;
                case BuildUintType.Chunk:
                    {
                        ChunkUnit mChunkUnit = oEvent.data.GetObject() as ChunkUnit;
                        if (mChunkUnit != null)
                        {
                            TryToCloseBuildFunc();
                            OnClickChunkUint(mChunkUnit);
                        }
                    }
                    break;
                // The function panel is closed for every character tap, before the NPC type is
                // checked, even if no panel opens afterwards.
                case BuildUintType.Character:
                    {
                        TryToCloseBuildFunc();

                        PathingObject mPathingObject = oEvent.data.GetObject() as PathingObject;

                        if (mPathingObject != null)
                        {
                            // Common NPCs open the daily task panel only when the affairs function
                            // switch is on and the TaskObject has a task.
                            if (mPathingObject.GetCharacterType() == CharacterType.CommonNpc)
                            {
                                if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_AFFAIRS))
                                {
                                    TaskObject mTaskObject = mPathingObject as TaskObject;

                                    if (mTaskObject != null && mTaskObject.HaskTask)
                                    {
                                        // DailyTaskPanelService store order: task id, row, then
                                        // the NPC info object.
                                        VarStore mVarStore = VarStore.CreateVarStore();
                                        mVarStore.AddInt(mTaskObject.TaskID);
                                        mVarStore.AddInt(mTaskObject.Row);
                                        mVarStore.AddObject(mTaskObject.npcInfo);
                                        API.UIService.Open<DailyTaskPanelService>(mVarStore);
                                    }
                                }
                            }
                            //解锁NPC;
                            else if (mPathingObject.GetCharacterType() == CharacterType.UnLockNpc)
                            {
                                // Unlock NPCs use the same UnLockRegionPanelService as region
                                // taps. The region area id is the only int in the store.
                                if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_AREA_UNLOCK))
                                {
                                    UnLockObject mUnLockObject = mPathingObject as UnLockObject;

                                    if (mUnLockObject != null)
                                    {
                                        VarStore mVarStore = VarStore.CreateVarStore();
                                        mVarStore.AddInt(mUnLockObject.mRegionAreaID);
                                        
                                        API.UIService.Open<UnLockRegionPanelService>(mVarStore);
                                    }
                                }
                            }
                            //挑战场NPC;
                            else if (mPathingObject.GetCharacterType() == CharacterType.Challenge)
                            {
                                ChallengeObject mChallengeObject = mPathingObject as ChallengeObject;

                                if (mChallengeObject != null)
                                {
                                    // Disabled challenge NPCs return at once, and no message is
                                    // shown.
                                    if (mChallengeObject.DisableChallenge)
                                    {
                                        return;
                                    }

                                    if (API.DataService.StateRunning<ChallengeDataService>())
                                    {
                                        ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();

                                        if (mChallengeDataService != null)
                                        {
                                            // If the challenge type is available, it is opened.
                                            // Otherwise the system string named by OpenCondition
                                            // is shown to the player.
                                            if (mChallengeDataService.HasChallenge(mChallengeObject.ChallengeType))
                                            {
                                                mChallengeDataService.OpenChallenge(mChallengeObject.ChallengeType);
                                            }
                                            else
                                            {
                                                API.CommonUI.ShowSystemText(API.Text.GetSysString(mChallengeObject.OpenCondition));
                                            }
                                        }
                                    }

                                }
                            }
                            //比武场NPC;
                            else if (mPathingObject.GetCharacterType() == CharacterType.BattleArenaNpc)
                            {
                                // The operation activity panel is opened with the fixed int 19 as
                                // its only argument. The ruins battle branch uses 17 instead.
                                VarStore mVarStore = VarStore.CreateVarStore();
                                mVarStore.AddInt(19);
                                API.UIService.Open<OperationActivityService>(mVarStore);
                            }
                            //练兵场NPC;
                            else if (mPathingObject.GetCharacterType() == CharacterType.TrainGeneralNpc)
                            {
                                // The TrainOpenLvl config falls back to 0 if it is missing or does
                                // not parse. It is compared with the highest level among buildings
                                // of type 1. For example, a limit of 10 against level 8 shows the
                                // TrainGeneralPanel001 text, and level 10 opens the training
                                // panel.
                                string minTrainOpenLvl = API.Text.GetGameConfigString("TrainOpenLvl");
                                int trainOpenLvl = API.StringHelper.IntParse(minTrainOpenLvl , 0);

                                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                                if (mMainCityDataService != null)
                                {
                                    SBuildingInfo mInfo = mMainCityDataService.GetBuildMaxLevelDataByType(1);

                                    if(mInfo.mBuildLevel >= trainOpenLvl)
                                        API.UIService.Open<TrainGeneralPanelService>();
                                    else
                                        API.CommonUI.ShowSystemText(API.Text.GetUIString("TrainGeneralPanel001") , SystemType.Text);       //练兵场等级不足
                                }
                            }
                            //废墟战NPC;
                            else if (mPathingObject.GetCharacterType() == CharacterType.RuinsBattleNpc)
                            {
                                // Same activity panel as the battle arena branch, opened with 17.
                                VarStore mVarStore = VarStore.CreateVarStore();
                                mVarStore.AddInt(17);
                                API.UIService.Open<OperationActivityService>(mVarStore);
                            }
                        }
                    }
                    break;
            }
        }

//-----------------------------------------------------------------------

        /// <summary>
        /// 点击地区建筑;
        /// </summary>
        /// <param name="mRegionUnit"></param>
        private void OnClickRegionUnit(RegionUnit mRegionUnit)
        {
            // Region taps only act when MainCityDataService is running and returns a state for the
            // region id.
            if (mRegionUnit == null)
            {
                return;
            }

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();

                if (mMainCityDataService != null)
                {
                    Civilization.Logic.InnerCity.RegionState mENUM_REGION_UNLOCK_RESULT = mMainCityDataService.bUnLockArea(mRegionUnit.GetRegionID());

                    // The unlock screen opens only when the region is still locked both in the
                    // data service and on the map. Any other state ignores the tap.
                    if (mENUM_REGION_UNLOCK_RESULT == Civilization.Logic.InnerCity.RegionState.NOTUNLOCK && mRegionUnit.GetRegionState() == Civilization.Logic.InnerCity.RegionState.NOTUNLOCK)
                    {
                        VarStore mVarStore = VarStore.CreateVarStore();
                        // The region id is the only argument UnLockRegionPanelService receives.
                        mVarStore.AddInt(mRegionUnit.GetRegionID());

                        API.UIService.Open<UnLockRegionPanelService>(mVarStore);
                    }
                }
            }
        }



        /// <summary>
        /// 点击建筑;
        /// </summary>
        /// <param name="mBuildUnit"></param>
        private void OnClickBuildUnit(BuildUnit mBuildUnit)
        {
            // Free speed-up takes priority when it applies. Otherwise the building's function
            // panel is opened, or kept open.
            if (mBuildUnit == null)
            {
                return;
            }

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();

                if (mMainCityDataService != null)
                {
                    SBuildingInfo mSBuildingInfo = mMainCityDataService.GetSBuildingInfo(mBuildUnit.GetBuildID());

                    // Free speed-up needs mTimer > 0 and Timer in the range (0, mFreeTime]. For
                    // example, with mFreeTime 300, a Timer of 120 qualifies, while 400 or 0 falls
                    // through to the function panel.
                    if (mSBuildingInfo != null && mSBuildingInfo.mTimer > 0 && mSBuildingInfo.Timer > 0 && mSBuildingInfo.Timer <= mFreeTime)
                    {
                        if (API.DataService.StateRunning<FreeSpeedUpService>())
                        {
                            FreeSpeedUpService mFreeSpeedUpService = API.DataService.Get<FreeSpeedUpService>();

                            if (mFreeSpeedUpService != null)
                            {
                                // Store order is build type, then building id, so index 1 holds
                                // the id, the same layout as the panel's 1001 event.
                                VarStore mVarStore = VarStore.CreateVarStore();
                                mVarStore.AddInt((int)mBuildUnit.GetBuildType());
                                mVarStore.AddInt(mBuildUnit.GetBuildID());

                                mFreeSpeedUpService.OnClickFreeSpeedUp(mVarStore);

                                // This returns only when the service exists. If FreeSpeedUpService
                                // is not running, the tap falls through to the function panel even
                                // when the timer qualifies.
                                return;
                            }
                        }
                    }

                    // Tapping the building whose function panel is already open leaves that panel
                    // as it is, so it neither toggles nor reopens.
                    bool isSame = false;
                    if (API.UIService.StateRunning<BuildFunctionPanelService>())
                    {
                        BuildFunctionPanelService mBuildFunctionPanelService = API.UIService.Get<BuildFunctionPanelService>();

                        if (mBuildFunctionPanelService != null)
                        {
                            if (mBuildFunctionPanelService.GetBuildID().Equals(mBuildUnit.GetBuildID()))
                            {
                                isSame = true;
                            }
                        }
                    }

                    if (!isSame)
                    {
                        // A different building's panel is closed before the new one opens, so only
                        // one function panel is shown at a time.
                        TryToCloseBuildFunc();
                        VarStore mVarStore = VarStore.CreateVarStore();
                        mVarStore.AddObject(mBuildUnit);

                        API.UIService.OpenGround<BuildFunctionPanelService>(mVarStore);
                    }
                }
            }
        }



        /// <summary>
        /// 点击区块建筑;
        /// </summary>
        /// <param name="mChunkUnit"></param>
        private void OnClickChunkUint(ChunkUnit mChunkUnit)
        {
            // When the build-levelup function switch is off, chunk taps are ignored before
            // anything else is checked.
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_LEVELUP))
            {
                if (mChunkUnit == null)
                {
                    return;
                }

                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();

                    if (mMainCityDataService != null)
                    {
                        InnerCityChunkInfo mInnerCityChunkInfo = mMainCityDataService.GetInnerCityChunkInfo(mChunkUnit.GetChunkID());

                        // Only the first entry of BuildTypeList is used, and a chunk with an empty
                        // list does nothing.
                        if (mInnerCityChunkInfo != null && mInnerCityChunkInfo.BuildTypeList != null && mInnerCityChunkInfo.BuildTypeList.Count > 0)
                        {
                            // UpgradeBuildPanelService store order: build type, chunk id, then 0.
                            VarStore mVarStore = VarStore.CreateVarStore();

                            mVarStore.AddInt(mInnerCityChunkInfo.BuildTypeList[0]);
                            mVarStore.AddInt(mInnerCityChunkInfo.ChunkID);
                            mVarStore.AddInt(0);

                            // 尝试自动对话;
                            if(API.UITools.OnShowDialogue(mVarStore ,mInnerCityChunkInfo.BuildTypeList[0] , 0 , 0 , DCDialogInnerBuildKVInfo.EnumFunType.Construct))
                                return;

                            // Reached only when OnShowDialogue returns false. If a dialogue was
                            // shown instead, the upgrade panel stays closed.
                            API.UIService.Open<UpgradeBuildPanelService>(mVarStore);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Expected data: an int at index 0 followed by an SBuildingInfo. The object carried in the
        /// event itself refreshes one panel item.
        /// </summary>
        private void BuildingRecord_Change(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }

            oEvent.data.Position = 0;

            int type = oEvent.data.GetInt();
            SBuildingInfo mBuildingInfo = oEvent.data.GetObject() as SBuildingInfo;

            // Updates are skipped while no panel is shown, such as after Start without
            // MainCityDataService.
            if (mBuildingInfo != null && mPanel != null)
            {
                mPanel.UpdateItem(mBuildingInfo);
            }
        }

        /// <summary>
        /// Expected data: queue type at index 0 and building id at index 1. The building info is
        /// looked up fresh from MainCityDataService, not taken from the event.
        /// </summary>
        private void BuildQueueRecord_Change(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();

                if (mMainCityDataService != null)
                {
                    oEvent.data.Position = 0;
                    int queueType = oEvent.data.GetInt();
                    // 正在刷新的建筑,包括自己
                    int buildID = oEvent.data.GetInt();

                    SBuildingInfo mSBuildingInfo = mMainCityDataService.GetSBuildingInfo(buildID);

                    if (mSBuildingInfo != null && mPanel != null)
                    {
                        mPanel.UpdateItem(mSBuildingInfo);
                    }
                }
            }
        }
        #endregion


//-----------------------------------------------------------------------
//-----------------------------------------------------------------------
        #region Destory与重置

//-----------------------------------------------------------------------
        /**
         * Destroy.
         */
        public override bool Destroy()
        {
            // Destroy clears the config value, destroys the panel, drops the reference, and closes
            // FreeSpeedUpService, which pairs with the open in Create.
            if (base.Destroy())
            {
                mFreeTime = 0;
                //销毁当前
                Helper.GUI.DestroyPanel<MainCityPanel>();

                mPanel = null;

                API.DataService.Close<FreeSpeedUpService>();

                return true;
            }
            return false;
        }

//-----------------------------------------------------------------------
        /**
        * Reset.
        */
        public override bool Reset()
        {
            // Same restart order as an app resume: Stop removes the listeners before Start adds
            // them again and rebuilds the panel data.
            if (base.Reset())
            {
                Stop();
                Start();

                return true;
            }
            return false;
        }
        #endregion
    }
}
