/*
 * Attaches floating head labels for main-city buildings and city characters to a HeadInfoPanel,
 * and turns clicks on those labels into opened UI services or events. Start shows the panel and
 * subscribes to panel events, to building, recruit and region-unlock record changes, and to a
 * server callback; Stop removes the same subscriptions, and Destroy drops the panel. While no
 * panel exists, the public Init methods queue their objects in two cache lists, which
 * OnPanelShowHanlder and Reset replay through the same Init methods. Each building label gets a
 * state, a running timer and a total time from one of three CheckBuildState overloads, which read
 * the MainCityDataService records.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Logic.InnerCity;
using ClientNet.VirtualObejct;
using UnityEngine;
using UnityEngine.Events;

namespace Civilization.GameLogic.Service
{	
	/// <summary>
	/// Runs through the BaseService lifecycle of Create, Start, Stop and Destroy. Each override
	/// here does its own work only when the base call returns true, and otherwise returns false
	/// unchanged.
	/// </summary>
	public class HeadInfoPanelService : BaseService
	{
	    /// <summary>
	    /// Building labels queued while mPanel is null. Each entry is a VarStore that InitBuildHead
	    /// fills with the BuildUnit, the InnercityLevelupInfo and the InnerCityBuildInfo, in that
	    /// order.
	    /// </summary>
	    List<VarStore> mBuildHeadchace = new List<VarStore>();

	    /// <summary>
	    /// Character objects queued by the Init methods while mPanel is null. OnPanelShowHanlder
	    /// replays them by their CharacterType.
	    /// </summary>
	    List<PathingObject> mCharacterchace = new List<PathingObject>();
	    
		/// <summary>
		/// Set in Start and cleared only in Destroy. After Stop it still holds the hidden panel, so
		/// Init calls keep adding labels to it instead of caching them.
		/// </summary>
		private HeadInfoPanel mPanel;

	    private HeroSerializer _heroSerializer = null;
	    /// <summary>
	    /// Looks up the serializer on the first read and returns the same instance on every later
	    /// read.
	    /// </summary>
	    private HeroSerializer heroSerializer
	    {
	        get
	        {
	            if (null == _heroSerializer)
	                _heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
	            return _heroSerializer;
	        }
	    }
        
        private RecruitingRedifSerializer _mRecruitingRedif = null;
        /// <summary>
        /// Same lazy lookup as heroSerializer. GetEndTimer reads recruit rates through it.
        /// </summary>
        private RecruitingRedifSerializer mRecruitingRedif
        {
            get
            {
                if (null == _mRecruitingRedif)
                    _mRecruitingRedif = API.Serial.GetSerializer<RecruitingRedifSerializer>();
                return _mRecruitingRedif;
            }
        }
        
		private bool isShow;
		
		public HeadInfoPanelService() : base()
		{
		}

		/// <summary>
		/// Adds nothing to the base result.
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
		/// The panel is shown at the lowest layer with the start data before any listener is
		/// attached, so AddEventListener always has a target. Each subscription here has a matching
		/// removal in Stop. If one list is changed without the other, handlers stay attached after
		/// Stop or fail to attach.
		/// </summary>
		public override bool Start(VarStore varStore = null)
		{
			if (base.Start(varStore))
			{			    		    
				mPanel = Helper.GUI.ShowPanelLowest<HeadInfoPanel>(varStore, true);
				mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.Quit, OnCloseHandler);

                mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.OnPanelShow,OnPanelShowHanlder);
			    mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.ClickFreeSpeedUp, OnClickFreeSpeedUp);
                mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.RegionClick, OnRegionClick);
                mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.TaskNpcClick, OnTaskNpcClick);
                mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.OnClickSpeedUp, OnClickSpeedUp);
			    mPanel.AddEventListener((int)HeadInfoPanel.HeadInfoEvent.OnClickCharacter, OnClickCharacterHandler);
                // These global subscriptions refresh existing labels when the building, recruit or
                // unlock records change on the data side.
                API.Event.Add(EventDefine.BuildingRecord_Change, BuildingRecord_Change);
			    API.Event.Add(EventDefine.BuildingRecruitRecord_Change, BuildingRecruitRecord_Change);
                API.Event.Add(EventDefine.UnLockAreaRecord_Change, UnLockAreaRecord_Change);
                // The server callback reports added recruits. OnReciveAddRedifMsg turns it into
                // floating text over the building.
                API.Recived.RegistCustomCallback(SubOperationType.AddRecruitingredifMsg, OnReciveAddRedifMsg);
                return true;
			}
			return false;
		}

        /// <summary>
        /// Drains both caches. Each list is copied to an array and cleared before the replay,
        /// because every Init method adds its object back to the same list while mPanel is still
        /// null. Looping over the copy means the list is never changed while it is being walked,
        /// and only the entries that were queued again are left behind. bEvent is never read, so
        /// Reset can pass null.
        /// </summary>
        void OnPanelShowHanlder(BubbleEventBase bEvent)
        {
            if (null != mBuildHeadchace)
            {
                // The null check on the list only guards the field, which is assigned at
                // construction and never set to null in this class.
                var builds = mBuildHeadchace.ToArray();
                mBuildHeadchace.Clear();
                foreach (var varStore in builds)
                {
                    // Reads the three objects back in the order InitBuildHead stored them. An
                    // object of the wrong type becomes null, and InitBuildHead then drops that
                    // entry.
                    var Build = varStore.GetObject() as BuildUnit;
                    var level = varStore.GetObject() as InnercityLevelupInfo;
                    var BuildInfo = varStore.GetObject() as InnerCityBuildInfo;
                    InitBuildHead(Build,level,BuildInfo);
                }
            }
            if (null != mCharacterchace)
            {
                var characters = mCharacterchace.ToArray();
                mCharacterchace.Clear();
                foreach (var pth in characters)
                {
                    // Null entries are skipped without being queued again.
                    if (null == pth)
                        continue;

                    // Only character types queued by an Init method that this switch covers are
                    // replayed here.
                    switch (pth.GetCharacterType())
                    {
                        case CharacterType.TaskNpc:
                            InitTaskObjectHeadInfo((TaskObject)pth);
                            break;
                        case CharacterType.UnLockNpc:
                            InitUnLockObjectHeadInfo((UnLockObject)pth);
                            break;
                        case CharacterType.Challenge:
                            InitChallengeObjectHeadInfo((ChallengeObject)pth);
                            break;
                        case CharacterType.Formation:
                            InitFormationObjectHeadInfo((FormationObject)pth);
                            break;
                        case CharacterType.Transfer:
                            InitTransferObjectHeadInfo((TransferObject)pth);
                            break;
                        case CharacterType.BattleArenaNpc:
                            InitBattleArenaObjectHeadInfo((BattleArenaObject)pth);
                            break;
                        case CharacterType.TrainGeneralNpc:
                            InitTrainGeneralObjectHeadInfo((TrainGeneralObject)pth);
                            break;
                        case CharacterType.RuinsBattleNpc:
                            InitRuinsBattleObjectHeadInfo((RuinsBattleObject)pth);
                            break;
                      
                    }
                }
            }
        }

        /// <summary>
        /// The payload carries the CharacterType at int 0 and the object id at int 1. Nothing
        /// happens unless MainCitySceneService is running and can be fetched. After the
        /// BuildOnClick broadcast, each type looks up its own scene object by a fixed name and id,
        /// then opens its own service.
        /// </summary>
        void OnClickCharacterHandler(BubbleEventBase bEvent)
	    {
            if (null != bEvent)
            {
                var dEvent = bEvent as BubbleEvent;
                if (null != dEvent)
                {
                    // The int is cast without a range check. A value that matches no case still
                    // sends the broadcast, and the switch then does nothing.
                    var mType = (CharacterType)dEvent.data.GetInt(0);
                    var mID = dEvent.data.GetInt(1);
                    if (!API.SceneService.StateRunning<MainCitySceneService>())
                        return;
                    var mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                    if (null == mainCitySceneService)
                        return;
                    {
                        // Broadcast with a fixed leading int followed by the type and the id. It
                        // is sent before the switch, so it also fires for types that have no
                        // action of their own below.
                        var buildonclick = VarStore.CreateVarStore();
                        buildonclick.AddInt(4);
                        buildonclick.AddInt((int)mType);
                        buildonclick.AddInt(mID);
                        API.Event.Send(EventDefine.BuildOnClick, buildonclick);
                    }

                    switch (mType)
                    {
                        case CharacterType.TaskNpc:
                            // Opens the daily task panel only when the scene object exists and
                            // HaskTask is true. The store carries the task id, the row and the npc
                            // info in that order, the same layout OnTaskNpcClick builds.
                            var task = mainCitySceneService.SceneHelper.GetPathingObject("TaskNpc",mID) as TaskObject;
                            if (null != task && task.HaskTask)
                            {
                                var _taskNpcInfo = VarStore.CreateVarStore();
                                _taskNpcInfo.AddInt(task.TaskID);
                                _taskNpcInfo.AddInt(task.Row);
                                _taskNpcInfo.AddObject(task.npcInfo);
                                API.UIService.Open<DailyTaskPanelService>(_taskNpcInfo);
                            }
                            break;

                       case CharacterType.UnLockNpc:
                            // Opens the region unlock panel with the object's region area id, the
                            // same panel OnRegionClick opens.
                            var unlock = mainCitySceneService.SceneHelper.GetPathingObject("UNLockAreaNpc", mID) as UnLockObject;
                            if (null != unlock)
                            {
                                var regioninfo = VarStore.CreateVarStore();
                                regioninfo.AddInt(unlock.mRegionAreaID);
                                API.UIService.Open<UnLockRegionPanelService>(regioninfo);
                            }
                            break;

                        case CharacterType.Challenge:
                            var challenge = mainCitySceneService.SceneHelper.GetPathingObject("ChallengeNpc", mID) as ChallengeObject;
                            if (null != challenge)
                            {
                                // Checks run in order: era, then castle level, then whether the
                                // challenge type is available. The first check that fails shows
                                // its condition text and returns, so later checks and the open are
                                // skipped. For example, EraOpen 3 with CurAgeId 2 shows
                                // EraCondition. The era check and the availability check are
                                // skipped when their data service is not running.
                                if (API.DataService.StateRunning<WorldTrendDataService>() && challenge.EraOpen > (int)API.DataService.Get<WorldTrendDataService>().CurAgeId)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetSysString(challenge.EraCondition), SystemType.Text);
                                    return;
                                }
                                // MainCityLevel 4 against CastleLvOpen 5 shows CastleLvCondition
                                // and returns.
                                if (API.Role.MainCityLevel < challenge.CastleLvOpen)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetSysString(challenge.CastleLvCondition), SystemType.Text);
                                    return;
                                }
                                if (API.DataService.StateRunning<ChallengeDataService>() && !API.DataService.Get<ChallengeDataService>().HasChallenge(challenge.ChallengeType))
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetSysString(challenge.OpenCondition), SystemType.Text);
                                    return;
                                }
                                // Reached only when none of the checks above returned. The
                                // challenge opens through the data service rather than through a
                                // UI service.
                                if (API.DataService.StateRunning<ChallengeDataService>())
                                {
                                    var _challengeService = API.DataService.Get<ChallengeDataService>();
                                    if (null != _challengeService)
                                        _challengeService.OpenChallenge(challenge.ChallengeType);
                                }
                            }
                            break;

                        case CharacterType.Formation:
                            var formation = mainCitySceneService.SceneHelper.GetPathingObject("FormationNpc", mID) as FormationObject;
                            // Does not open a second FormationService while one is already
                            // running. The store passes the city UID and then the army UID.
                            if (null != formation && !API.UIService.StateRunning<FormationService>())
                            {
                                if (API.DataService.StateRunning<MainCityDataService>())
                                {
                                    var _mainCityService = API.DataService.Get<MainCityDataService>();
                                    if (null != _mainCityService)
                                    {
                                        var formationInfo = VarStore.CreateVarStore();
                                        formationInfo.AddString(_mainCityService.strCityUID);
                                        formationInfo.AddString(formation.ArmyUID);
                                        API.UIService.Open<FormationService>(formationInfo);
                                    }
                                }
                            }
                            break;
                        // Transfer, common and build NPCs have no click action here beyond the
                        // BuildOnClick broadcast.
                        case CharacterType.Transfer:
							break;
						case CharacterType.CommonNpc:
                            break;
                        case CharacterType.BuildNpc:
                            break;
                        case CharacterType.BattleArenaNpc:
                            {
                                // Battle arena opens OperationActivityService with one fixed int.
                                // The ruins battle case below does the same with a different int.
                                var op = VarStore.CreateVarStore();
                                op.AddInt(19);
                                API.UIService.Open<OperationActivityService>(op);
                            }
                            break;
                        case CharacterType.TrainGeneralNpc:
                            // If the dialog serializer has an entry for the train NPC type, a
                            // dialog opens with its id and title and the method returns. The
                            // two-choice prompt below runs only when the serializer or that entry
                            // is missing.
                            var dctrain = API.Serial.GetXmlSerializer<Xml.Serializer.DCDialogInnerNPCKVSer>();
                            if(null != dctrain)
                            {
                                var dcInfoTrain = dctrain.GetByInnerNPCType((int)CommonUI.CDialogInnerNPCType.CDIN_TrainNpc);
                                if(null != dcInfoTrain)
                                {
                                    var dataCenter = VarStore.CreateVarStore();
                                    dataCenter.AddObject(new CDialogDataFromOuter(dcInfoTrain.ID, dcInfoTrain.Title, null, null));
                                    API.UIService.Open<CDialogPanelService>(dataCenter);
                                    return;
                                }
                            }                     
                            {
                                var trainOpenLv = API.Text.GetGameConfigString("TrainOpenLvl");
                                // The TrainOpenLvl game config string is parsed with 0 passed as
                                // the default.
                                int trainOpenLvl = API.StringHelper.IntParse(trainOpenLv, 0);
                                // Unlike the other branches, this one fetches MainCityDataService
                                // without first checking StateRunning. When the fetch gives null,
                                // no prompt is shown.
                                var _mainCityService = API.DataService.Get<MainCityDataService>();
                                if (null != _mainCityService)
                                {
                                    // The first choice checks the level again when it is clicked,
                                    // and shows a message instead of opening when MainCityLevel is
                                    // below trainOpenLvl. The flag passed after it is true only
                                    // when HeroLvTrainCount is under 8 and the level is met. For
                                    // example, a count of 8 gives false at any level. The second
                                    // choice opens STrainGeneralPanelService with no check.
                                    API.CommonUI.ShowSelUI(
                                                API.Text.GetUIString("UI_TrainGeneral_01"),
                                                    () =>
                                                    {
                                                        if (API.Role.MainCityLevel < trainOpenLvl)
                                                        {
                                                            API.CommonUI.ShowSystemText(API.Text.GetUIString("TrainGeneralPanel001"), SystemType.Text);
                                                            return;
                                                        }
                                                        API.UIService.Open<TrainGeneralPanelService>();
                                                    }, API.Role.HeroLvTrainCount < 8 && API.Role.MainCityLevel >= trainOpenLvl,
                                                    API.Text.GetUIString("UI_STrainGeneral_01"),
                                                    () =>
                                                    {
                                                        API.UIService.Open<STrainGeneralPanelService>();
                                                    }, false);
                                }   
                            }                                                               
                            break;
						case CharacterType.RuinsBattleNpc:
							{
								var op = VarStore.CreateVarStore();
								op.AddInt(17);
								API.UIService.Open<OperationActivityService>(op);
							}
							break;
                    }
                }
            }
        }

        /// <summary>
        /// The payload holds the build id at int 0. The speed-up panel receives the build type and
        /// then the build id. Nothing opens when the scene is not running, or when the id has no
        /// BuildUnit.
        /// </summary>
        void OnClickSpeedUp(BubbleEventBase bEvent)
        {
            if (null != bEvent)
            {
                BubbleEvent dEvent = bEvent as BubbleEvent;
                if (null != dEvent && null != dEvent.data && dEvent.data.GetCount() > 0)
                {
                    int mBuildID = dEvent.data.GetInt(0);
                    var mainCitySceneService = API.SceneService.StateRunning<MainCitySceneService>() ? API.SceneService.Get<MainCitySceneService>() : null;
                    if (null != mainCitySceneService)
                    {
                        var build = mainCitySceneService.buildingHelper.GetBuildUnit(mBuildID);
                        if (null != build)
                        {
                            var data = VarStore.CreateVarStore();
                            data.AddInt((int)build.GetBuildType());
                            data.AddInt(mBuildID);
                            API.UIService.Open<BuildSpeedUpPanelService>(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reading starts at position 2, so the first two entries are skipped, and only the message
        /// kind 5 is handled. After the kind, the store holds the build type, one entry that
        /// Position++ skips, and then the count of added recruits. The floating text is placed at
        /// the chunk of the highest-level building of that type.
        /// </summary>
        void OnReciveAddRedifMsg(VarStore varstore)
        {
            if (null == varstore || varstore.GetCount() == 0)
                return;

            varstore.Position = 2;
            int mType = varstore.GetInt();
            if (mType == 5)
            {
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    var _mainCityService = API.DataService.Get<MainCityDataService>();
                    if (null != _mainCityService)
                    {
                        int mBuildType = varstore.GetInt();
                        // GetBuildMaxLevelDataByType picks the building to show text on. When no
                        // building of that type exists, nothing is shown.
                        SBuildingInfo _sBuildingInfo = _mainCityService.GetBuildMaxLevelDataByType(mBuildType);
                        if (null != _sBuildingInfo)
                        {
                            varstore.Position++;
                            int mRedifNum = varstore.GetInt();
                            if (null != mPanel)
                                mPanel.FlowText(BuildUintType.Build, _sBuildingInfo.mChunkID, mRedifNum);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The payload holds the npc id at int 0. Ints 1 and 2 are forwarded as the first two
        /// entries of the daily task store, followed by the npc info. Whatever GetNpcInfo returns,
        /// including null, is passed on.
        /// </summary>
        void OnTaskNpcClick(BubbleEventBase bEvent)
        {
            if (null != bEvent)
            {
                var dEvent = bEvent as BubbleEvent;
                if (null != dEvent && null != dEvent.data && dEvent.data.GetCount() > 0)
                {
                    var _vs = VarStore.CreateVarStore();
                    int mID = dEvent.data.GetInt(0);
                    var mainCitySceneService = API.SceneService.StateRunning<MainCitySceneService>() ? API.SceneService.Get<MainCitySceneService>() : null;
                    if (null != mainCitySceneService)
                    {
                        var _npcinfo = mainCitySceneService.SceneHelper.GetNpcInfo(mID);
                        _vs.AddInt(dEvent.data.GetInt(1));
                        _vs.AddInt(dEvent.data.GetInt(2));
                        _vs.AddObject(_npcinfo);
                        API.UIService.Open<DailyTaskPanelService>(_vs);
                    }
                }
            }
        }

        /// <summary>
        /// Each Init method ignores a null object. It adds the label at once when the panel exists
        /// and queues the object in mCharacterchace otherwise.
        /// </summary>
        public void InitTaskObjectHeadInfo(TaskObject unit)
        {
            if (null == unit) return;
            if (null != mPanel)
            {
                mPanel.AddTaskObjectHeadInfo(unit.transform, unit);
            }
            else
            {
                mCharacterchace.Add(unit);
            }
        }

        /// <summary>
        /// The hero name and icon background stay empty strings when the formation has no
        /// HeroConfigID, or when no hero entry matches it.
        /// </summary>
        public void InitFormationObjectHeadInfo(FormationObject unit)
        {
            if (null == unit) return;
            if (null != mPanel)
            {
                string strHeroName = string.Empty;
                string strHeroIconBg=string.Empty;
                if (!string.IsNullOrEmpty(unit.HeroConfigID))
                {
                    var mDataStu = Xml.Serializer.DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(unit.HeroConfigID);
                    if (null != mDataStu)
                    {
                        strHeroName = mDataStu.Name;
                        strHeroIconBg = mDataStu.ImgBg;
                    }
                }
                mPanel.AddFormationObjectHeadInfo(unit.transform, unit, strHeroName, strHeroIconBg);
            }
            else
            {
                mCharacterchace.Add(unit);
            }
        }

		/// <summary>
		/// Without armyData nothing is shown or queued. The label shows the army's player name and
		/// takes only the icon background from the main general's hero entry.
		/// </summary>
		public void InitTransferObjectHeadInfo(TransferObject unit)
		{
			if(null == unit)return ;
			if(null == unit.armyData)return ;
			if(null != mPanel)
			{
				string strHeroName = unit.armyData.PlayerName;
			    string strHeroIconBg = string.Empty;
                if (!string.IsNullOrEmpty(unit.armyData.MainGeneralConfigID))
                {
                    var mDataStu = Xml.Serializer.DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(unit.armyData.MainGeneralConfigID);
                    if (null != mDataStu)
                    {
                        strHeroIconBg = mDataStu.ImgBg;
                    }
                }
				mPanel.AddTransferObjectHeadInfo(unit.transform, unit, strHeroName, strHeroIconBg);
			}
			else
			{
				mCharacterchace.Add(unit);
			}
		}
		/// <summary>
		/// Same show-or-queue pattern as InitTaskObjectHeadInfo, with no extra data.
		/// </summary>
		public void InitUnLockObjectHeadInfo(UnLockObject unit)
		{
			if(null == unit)return ;
			if(null != mPanel)
			{
				mPanel.AddUnLockObjectHeadInfo(unit.transform, unit);
			}
			else
			{
				mCharacterchace.Add(unit);
			}
		}

		/// <summary>
		/// Same show-or-queue pattern. The click conditions for challenges are checked later, in
		/// OnClickCharacterHandler.
		/// </summary>
		public void InitChallengeObjectHeadInfo(ChallengeObject unit)
		{
			if(null == unit)return;
			if(null != mPanel)
			{
				mPanel.AddChallengeObjectHeadInfo(unit.transform,unit);
			}
			else
			{
				mCharacterchace.Add(unit);
			}
		}
		/// <summary>
		/// Same show-or-queue pattern for the battle arena object.
		/// </summary>
		public void InitBattleArenaObjectHeadInfo(BattleArenaObject unit)
		{
			if(null == unit)return;
			if(null != mPanel)
			{
				mPanel.AddBattleArenaObjectHeadInfo(unit.transform, unit);
			}
			else
			{
				mCharacterchace.Add(unit);
			}
		}
		/// <summary>
		/// Same show-or-queue pattern for the train general object.
		/// </summary>
		public void InitTrainGeneralObjectHeadInfo(TrainGeneralObject unit)
		{
			if(null == unit)return;
			if(null != mPanel)
			{
				mPanel.AddTrainGeneralObjectHeadInfo(unit.transform, unit);
			}
			else
			{
				mCharacterchace.Add(unit);
			}
		}
		/// <summary>
		/// Same show-or-queue pattern for the ruins battle object.
		/// </summary>
		public void InitRuinsBattleObjectHeadInfo(RuinsBattleObject unit)
		{
			if(null == unit)return;
			if(null != mPanel)
			{
				mPanel.AddRuinsBattleObjectHeadInfo(unit.transform, unit);
			}
			else
			{
				mCharacterchace.Add(unit);
			}
		}
		/// <summary>
		/// All three arguments are required. If any is null, the building is neither shown nor
		/// cached.
		/// </summary>
		public void InitBuildHead(BuildUnit unit, InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo)
        {
            if (null == unit || null == Info || null == BuildInfo) return;

            BuildState state = BuildState.None;
            long mEndTimer = 0;
            long timer = 0;
            var varstore = CheckBuildState(unit, Info, BuildInfo);
            // CheckBuildState returns an empty store when MainCityDataService is not running. The
            // count check then leaves the state None and both times 0. Otherwise the state, the
            // timer and the total time are read in the order they were written.
            if (null != varstore && varstore.GetCount() == 3)
            {
                varstore.Position = 0;
                state = (BuildState)varstore.GetInt();
                timer = varstore.GetInt64();
                mEndTimer = varstore.GetInt64();
            }

            //没打开界面将数据缓冲起来，当界面打开时再显示
            if (null != mPanel)
                AddBuildHeadInfo(unit.transform, unit, BuildInfo.BuildName, Info.Level, state, mEndTimer, timer);
            else
            {
                // Only the three source objects are cached, not the computed state, so the state
                // and times are worked out again when the cache is replayed.
                VarStore cachedInfo = VarStore.CreateVarStore();
                cachedInfo.AddObject(unit);
                cachedInfo.AddObject(Info);
                cachedInfo.AddObject(BuildInfo);
                mBuildHeadchace.Add(cachedInfo);
            }
        }

        /// <summary>
        /// Used when the recruit record changes. The building record's mTimer is checked first.
        /// When it is positive, the state is Upgrading, the timer comes from Timer, and the total
        /// comes from the Time of the next level's entry. For example, level 4 reads the entry for
        /// level 5. Otherwise a positive recruit timer gives Recruiting with that record's
        /// TotalTime. The method returns null when any argument is null, an empty store when the
        /// data service is not running, and three entries otherwise.
        /// </summary>
        VarStore CheckBuildState(BuildUnit unit, InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo, BuildingRecruitData mData, SBuildingInfo sBuildingInfo)
        {
            if (null == unit || null == Info || null == BuildInfo || null == mData || null == sBuildingInfo) return null;

            VarStore buildState = VarStore.CreateVarStore();
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var _mainCityService = API.DataService.Get<MainCityDataService>();
                if (null != _mainCityService)
                {
                    BuildState state = BuildState.None;
                    long timer = 0;
                    long mEndTimer = 0;
                    //是否在升级队列中
                    if (sBuildingInfo.mTimer > 0)
                    {
                        state = BuildState.Upgrading;
                        timer = sBuildingInfo.Timer;
                        InnercityLevelupInfo level = _mainCityService.GetInnercityLevelupInfo(sBuildingInfo.mBuildType, sBuildingInfo.mBuildLevel + 1);
                        if (null != level)
                            mEndTimer = (long)level.Time;
                    }
                    //是否在招募队列中
                    else if (mData.Timer > 0)
                    {
                        state = BuildState.Recruiting;
                        timer = mData.Timer;
                        mEndTimer = mData.TotalTime;
                    }

                    buildState.AddInt((int)state);
                    buildState.AddInt64(timer);
                    buildState.AddInt64(mEndTimer);
                }
            }
            return buildState;
        }

        /// <summary>
        /// Works out a recruit duration from the recruit-rate entry for the build type and level.
        /// With no entry, the result is 0.
        /// </summary>
        long GetEndTimer(int RedifNum, int mCropType, int mBuildType, int BuildLeevl)
        {
            var redif = mRecruitingRedif.GetRecruitingredifInfo(mBuildType, BuildLeevl);
            if (null != redif)
            {
                int mRecruitPerMin = redif.RecruitPerMin;
                // Rates below 1 return 0, which also keeps 60f / mRecruitPerMin from dividing by
                // zero.
                if (mRecruitPerMin < 1)
                    return 0;
                
                float mAddRate = 0;
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    var _mainCityService = API.DataService.Get<MainCityDataService>();
                    if (null != _mainCityService)
                    {
                        var vo = _mainCityService.GetVirtualCityObject();
                        if (null != vo)
                        {
                            // The bonuses are stored in ten-thousandths and divided by 10000. Crop
                            // types other than the three listed keep a bonus of 0.
                            switch (mCropType)
                            {
                                case 101://步兵
                                    mAddRate = vo.InfRecruitSpeedAdd * 1f / 10000;
                                    break;
                                case 102://骑兵
                                    mAddRate = vo.CavRecruitSpeedAdd * 1f / 10000;
                                    break;
                                case 103://弓兵
                                    mAddRate = vo.ArcRecruitSpeedAdd * 1f / 10000;
                                    break;
                            }
                        }
                    }
                }     
                 // Example: 120 units at 30 per minute gives 120 × 2 = 240. A 2500 infantry bonus
                 // (0.25) then gives 240 × 0.75 = 180, and CeilToInt rounds any fraction up.
                 return (long)Mathf.CeilToInt((RedifNum * (60f / mRecruitPerMin)) * (1 - mAddRate));
            }
            return 0;
        }

        /// <summary>
        /// Used by InitBuildHead. The branch is chosen by the BuildUnit's own Upgrading and
        /// Recruiting flags rather than by the timers, and the state falls back to None when the
        /// matching timer is not positive. When no building record matches the build id, the store
        /// holds None, 0 and 0.
        /// </summary>
        VarStore CheckBuildState(BuildUnit unit, InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo)
        {
            if (null == unit || null == Info || null == BuildInfo) return null;

            VarStore buildState = VarStore.CreateVarStore();
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var _mainCityService = API.DataService.Get<MainCityDataService>();
                if (null != _mainCityService)
                {
                    BuildState state = BuildState.None;
                    long timer = 0;
                    long mEndTimer = 0;
                    SBuildingInfo mSBuildingInfo = _mainCityService.GetSBuildingInfo(unit.GetBuildID());
                    if (null != mSBuildingInfo)
                    {
                        if (unit.Upgrading)
                        {
                            // The timer and total time are still filled in when mTimer is not
                            // positive, so the panel may receive times together with a None state.
                            state = mSBuildingInfo.mTimer > 0 ? BuildState.Upgrading : BuildState.None;
                            timer = mSBuildingInfo.Timer;
                            InnercityLevelupInfo level = _mainCityService.GetInnercityLevelupInfo(mSBuildingInfo.mBuildType, mSBuildingInfo.mBuildLevel + 1);
                            if (null != level)
                                mEndTimer = (long)level.Time;
                        }
                        else if (unit.Recruiting)
                        {
                            // Recruit data is looked up by build type in the city's recruit
                            // record. A null result leaves the state None.
                            var mBuildingRecruitRecord = _mainCityService.GetVirtualCityObject().GetBuildingRecruitRecord;
                            var mData = mBuildingRecruitRecord.InTimerCountDown(BuildInfo.BuildType);
                            if (null != mData)
                            {
                                state = mData.Timer > 0 ? BuildState.Recruiting : BuildState.None;
                                timer = mData.Timer;
                                mEndTimer = mData.TotalTime;
                            }
                        }
                    }

                    buildState.AddInt((int)state);
                    buildState.AddInt64(timer);
                    buildState.AddInt64(mEndTimer);
                }
            }
            return buildState;
        }

        /// <summary>
        /// Used by BuildingRecord_Change. Upgrading is decided by the record's mTimer, as in the
        /// five-argument overload. Recruiting is decided by the unit's Recruiting flag, with the
        /// recruit record looked up by build type, as in the three-argument overload.
        /// </summary>
        VarStore CheckBuildState(BuildUnit unit, InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo, SBuildingInfo sBuildingInfo)
        {
            if (null == unit || null == Info || null == BuildInfo || null == sBuildingInfo) return null;
            VarStore buildState = VarStore.CreateVarStore();
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var _mainCityService = API.DataService.Get<MainCityDataService>();
                if (null != _mainCityService)
                {
                    BuildState state = BuildState.None;
                    long timer = 0;
                    long mEndTimer = 0;
                    //是否在升级队列中
                    if (sBuildingInfo.mTimer > 0)
                    {
                        state = BuildState.Upgrading;
                        timer = sBuildingInfo.Timer;
                        InnercityLevelupInfo level = _mainCityService.GetInnercityLevelupInfo(sBuildingInfo.mBuildType, sBuildingInfo.mBuildLevel + 1);
                        if (null != level)
                            mEndTimer = (long)level.Time;
                    }
                    else if (unit.Recruiting)
                    {
                        //是否在招募队列中
                        var mBuildingRecruitRecord = _mainCityService.GetVirtualCityObject().GetBuildingRecruitRecord;
                        var mData = mBuildingRecruitRecord.InTimerCountDown(BuildInfo.BuildType);
                        if (null != mData)
                        {
                            state = mData.Timer > 0 ? BuildState.Recruiting : BuildState.None;
                            timer = mData.Timer;
                            mEndTimer = (long)mData.TotalTime;
                        }
                    }

                    buildState.AddInt((int)state);
                    buildState.AddInt64(timer);
                    buildState.AddInt64(mEndTimer);
                }
            }
            return buildState;
        }

        /// <summary>
        /// The region id comes from payload int 0. The `as` cast makes a null or non-bubble event
        /// fail the first check.
        /// </summary>
        void OnRegionClick(BubbleEventBase bEvent)
        {
            var dEvent = bEvent as BubbleEvent;
            if (null != dEvent && null != dEvent.data && dEvent.data.GetCount() > 0)
            {
                var _vs = VarStore.CreateVarStore();
                _vs.AddInt(dEvent.data.GetInt(0));
                API.UIService.Open<UnLockRegionPanelService>(_vs);
            }
        }

        /// <summary>
        /// Forwards the whole payload to FreeSpeedUpService, and only when that service is running.
        /// </summary>
        void OnClickFreeSpeedUp(BubbleEventBase Event)
        {
            if (API.DataService.StateRunning<FreeSpeedUpService>())
            {
                var _FreeSpeedUpservice = API.DataService.Get<FreeSpeedUpService>();
                if (null != _FreeSpeedUpservice)
                {
                    var _BubbleEvent = Event as BubbleEvent;
                    if (null != _BubbleEvent)
                        _FreeSpeedUpservice.OnClickFreeSpeedUp(_BubbleEvent.data);
                }
            }
        }

        /// <summary>
        /// The payload holds an int and then the BuildingRecruitData. The loop finds the first
        /// existing building whose type equals RedifType and breaks after that match, even when the
        /// scene or the unit is missing. So at most one building's timer is refreshed. false is
        /// passed as the first argument of ShowBuildTimer, while BuildingRecord_Change passes true.
        /// </summary>
        void BuildingRecruitRecord_Change(ObjectEvent oEvent)
        {
            if (null == oEvent || null == oEvent.data || oEvent.data.GetCount() == 0)
                return;

            oEvent.data.Position = 0;
            int mType = oEvent.data.GetInt();
            BuildingRecruitData mData = oEvent.data.GetObject() as BuildingRecruitData;
            if (null != mData && API.DataService.StateRunning<MainCityDataService>())
            {
                var _mainCityService = API.DataService.Get<MainCityDataService>();
                if (null != _mainCityService)
                {
                    List<SBuildingInfo> _sBuildingInfo = _mainCityService.GetAllExsitBuildings();
                    if (null != _sBuildingInfo && _sBuildingInfo.Count > 0)
                    {
                        SBuildingInfo _sBuildInfo = null;
                        for (int i = 0; i < _sBuildingInfo.Count; i++)
                        {
                            _sBuildInfo = _sBuildingInfo[i];
                            if (null != _sBuildInfo && _sBuildInfo.mBuildType == mData.RedifType)
                            {
                                if (API.SceneService.StateRunning<MainCitySceneService>())
                                {
                                    var _mBuildingScene = API.SceneService.Get<MainCitySceneService>();
                                    if (null != _mBuildingScene && _mBuildingScene.buildingHelper != null)
                                    {
                                        var io = _mBuildingScene.buildingHelper.GetBuildUnit(_sBuildInfo.mChunkID);
                                        if (null != io)
                                        {
                                            InnerCityBuildInfo BuildInfo = _mainCityService.GetBuildInfo(_sBuildInfo.mBuildType);
                                            // Level info is looked up for the current level here,
                                            // unlike BuildingRecord_Change, which uses the next
                                            // level while the unit is upgrading.
                                            InnercityLevelupInfo Info = _mainCityService.GetInnercityLevelupInfo(_sBuildInfo.mBuildType, _sBuildInfo.mBuildLevel);
                                            if (null != BuildInfo && null != Info)
                                            {
                                                BuildState state = BuildState.None;
                                                long mEndTimer = 0;
                                                long timer = 0;
                                                var varstore = CheckBuildState(io, Info, BuildInfo, mData, _sBuildInfo);
                                                if (null != varstore && varstore.GetCount() == 3)
                                                {
                                                    varstore.Position = 0;
                                                    state = (BuildState)varstore.GetInt();
                                                    mEndTimer = varstore.GetInt64();
                                                    timer = varstore.GetInt64();
                                                }
                                                mPanel.ShowBuildTimer(false,_sBuildInfo.mChunkID,state, mEndTimer, timer);
                                            }
                                        }                                       
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All can-level-up flags are refreshed first, because a change to one building can meet
        /// the prerequisites of others. The changed SBuildingInfo is then read at position 1. The
        /// timer is refreshed only while the scene runs, but the level label is updated whenever
        /// the record and the data service exist.
        /// </summary>
        void BuildingRecord_Change(ObjectEvent oEvent)
        {
            if (null == oEvent || null == oEvent.data || oEvent.data.GetCount() == 0)
                return;
            UpdateBuildHeadInfo();
            oEvent.data.Position = 1;

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var _mainCityService = API.DataService.Get<MainCityDataService>();
                if (null != _mainCityService)
                {
                    SBuildingInfo sdata = oEvent.data.GetObject() as SBuildingInfo;
                    if (null != sdata)
                    {
                        if (API.SceneService.StateRunning<MainCitySceneService>())
                        {
                            var _mBuildingScene = API.SceneService.Get<MainCitySceneService>();
                            if (null != _mBuildingScene && _mBuildingScene.buildingHelper != null)
                            {

                                var io = _mBuildingScene.buildingHelper.GetBuildUnit(sdata.mChunkID);
                                if (null != io)
                                {
                                    InnerCityBuildInfo BuildInfo = _mainCityService.GetBuildInfo(sdata.mBuildType);
                                    // An upgrading unit reads the entry for the level it is
                                    // heading to. For example, level 6 reads the entry for 7.
                                    // Otherwise the entry for the current level is read.
                                    InnercityLevelupInfo Info = _mainCityService.GetInnercityLevelupInfo(sdata.mBuildType, io.Upgrading ? sdata.mBuildLevel + 1 : sdata.mBuildLevel);
                                    if (null != BuildInfo && null != Info)
                                    {
                                        BuildState state = BuildState.None;
                                        long mEndTimer = 0;
                                        long timer = 0;
                                        var varstore = CheckBuildState(io, Info, BuildInfo, sdata);
                                        if (null != varstore && varstore.GetCount() == 3)
                                        {
                                            varstore.Position = 0;
                                            state = (BuildState)varstore.GetInt();
                                            mEndTimer = varstore.GetInt64();
                                            timer = varstore.GetInt64();
                                        }
                                        mPanel.ShowBuildTimer(true, sdata.mChunkID, state, mEndTimer, timer);
                                    }
                                }
                            }
                        }                       
                        mPanel.UpdateBuildLevel(sdata.mChunkID, sdata.mBuildLevel);
                    }
                }
            }
        }

        /// <summary>
        /// For every building in the record, the prerequisites of its next level are checked and
        /// the panel's flag is set. A building with no next-level entry is marked false. Each
        /// PreBuild item pairs a build type in ItemName with a required level in ItemVaule, and the
        /// first item that fails stops the walk.
        /// </summary>
        void UpdateBuildHeadInfo()
		{
            MainCityDataService _MainCityDataService = API.DataService.Get<MainCityDataService>();
            if (null != _MainCityDataService)
            {
                var _VirtualCityObject = _MainCityDataService.GetVirtualCityObject();
                if (null != _VirtualCityObject && null != _VirtualCityObject.GetBuildingRecord && _VirtualCityObject.GetBuildingRecord.Data.Count > 0)
                {
                    SBuildingInfo sBuildInfo = null;
                    for (int i = 0; i < _VirtualCityObject.GetBuildingRecord.Data.Count; i++)
                    {
                        sBuildInfo = _VirtualCityObject.GetBuildingRecord.Data[i];
                        if (null != sBuildInfo)
                        {
                            InnercityLevelupInfo mInnercityLevelUp = _MainCityDataService.GetInnercityLevelupInfo(sBuildInfo.mBuildType, sBuildInfo.mBuildLevel + 1);
                            if (null != mInnercityLevelUp)
                            {
                                bool mIsCanLevelUp = true;
                                II_ItemInfo info = null;

                                for (int idx = 0; idx < mInnercityLevelUp.PreBuild.Count; idx++)
                                {
                                    info = mInnercityLevelUp.PreBuild[idx];
                                    if (null != info)
                                    {
                                        int BuildType = info.ItemName;
                                        int BuildLevel = info.ItemVaule;
                                        if (!CanLevelUp(BuildType, BuildLevel))
                                        {
                                            mIsCanLevelUp = false;
                                            break;
                                        }
                                    }
                                }

                                if (null != mPanel)
                                    mPanel.UpdateCanLevelUp(sBuildInfo.mChunkID, mIsCanLevelUp);
                            }
                            else
                            {
                                if (null != mPanel)
                                    mPanel.UpdateCanLevelUp(sBuildInfo.mChunkID, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false whenever the build queue record holds more than one entry, whatever the
        /// levels. Otherwise it is true when the highest building of that type is at least at the
        /// given level. For example, a requirement of level 5 with a highest level of 4 gives
        /// false. It is also false when no building of that type exists or the data service is not
        /// running.
        /// </summary>
        bool CanLevelUp(int BuildType, int BuildLevel)
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var _mainCityService = API.DataService.Get<MainCityDataService>();
                if (null != _mainCityService)
                {
                    VirtualCityObject vo = _mainCityService.GetVirtualCityObject();
                    if (null != vo)
                    {
                        //升级队列
                        if (null != vo.GetInnerCityBuildQueueRecord && null != vo.GetInnerCityBuildQueueRecord.Data && vo.GetInnerCityBuildQueueRecord.Data.Count > 1)
                            return false;
                    }

                    SBuildingInfo sData = _mainCityService.GetBuildMaxLevelDataByType(BuildType);
                    if (null != sData)
                        return (sData.mBuildLevel >= BuildLevel);
                }
            }
            return false;
        }

        /// <summary>
        /// The payload holds an int kind and then the UnLockData. Only kind 1 removes the region's
        /// label, by its region id.
        /// </summary>
        void UnLockAreaRecord_Change(ObjectEvent oEvent)
        {
            if (null == oEvent || null == oEvent.data || oEvent.data.GetCount() == 0)
                return;

            oEvent.data.Position = 0;
            int mType = oEvent.data.GetInt();
            UnLockData mData = oEvent.data.GetObject() as UnLockData;
            if (mType == 1)
                RemoveHeadInfo(BuildUintType.Region, mData.mRegionID);     
        }

		/// <summary>
		/// Removes the global subscriptions and the server callback, then the panel listeners, then
		/// hides the panel. mPanel is kept, so a later Start shows and binds the panel again, and
		/// the labels already on it stay in place.
		/// </summary>
		public override bool Stop()
		{
			if (base.Stop())
			{
			    API.Event.Remove(EventDefine.BuildingRecord_Change, BuildingRecord_Change);
			    API.Event.Remove(EventDefine.BuildingRecruitRecord_Change, BuildingRecruitRecord_Change);
                API.Event.Remove(EventDefine.UnLockAreaRecord_Change, UnLockAreaRecord_Change);
                API.Recived.UnRegistCustomCallback(SubOperationType.AddRecruitingredifMsg, OnReciveAddRedifMsg);
				if (null != mPanel)
				{
					mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.Quit, OnCloseHandler);
                    mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.OnPanelShow, OnPanelShowHanlder);
                    mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.ClickFreeSpeedUp, OnClickFreeSpeedUp);
                    mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.RegionClick, OnRegionClick);
                    mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.TaskNpcClick, OnTaskNpcClick);
                    mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.OnClickSpeedUp, OnClickSpeedUp);
                    mPanel.RemoveEventListener((int)HeadInfoPanel.HeadInfoEvent.OnClickCharacter, OnClickCharacterHandler);
				}
				Helper.GUI.HidePanel<HeadInfoPanel>();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Destroys the panel and sets mPanel to null, so later Init calls queue their objects in
		/// the caches again until a new panel is shown.
		/// </summary>
		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<HeadInfoPanel>();
				mPanel = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replays both caches after a base reset, and re-queues any entries that cannot be shown
		/// yet.
		/// </summary>
		public override bool Reset()
		{
			if (base.Reset())
			{
                OnPanelShowHanlder(null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The panel's Quit event stops the service but does not destroy it.
		/// </summary>
		void OnCloseHandler(BubbleEventBase bEvent)
		{
			Stop();
		}

		/// <summary>
		/// The can-level-up flag is worked out now from the unit's build id. The call does nothing
		/// when there is no panel.
		/// </summary>
		void AddBuildHeadInfo(Transform vPos,BuildUnit unit, string strName, int mlevel, BuildState state, long mEndTimer, long timer = 0)
		{
			if (null != mPanel)
			{
                mPanel.AddBuildHeadInfo(vPos, unit, strName, mlevel, state, mEndTimer, CanLevelUpBuild(unit.GetBuildID()), timer);
			}
		}

		/// <summary>
		/// The same prerequisite walk as UpdateBuildHeadInfo, for one building. It returns false
		/// when the building record is empty, when the id is unknown, or when there is no
		/// next-level entry.
		/// </summary>
		bool CanLevelUpBuild(int mBuildID)
		{
			MainCityDataService _MainCityDataService = API.DataService.Get<MainCityDataService>();
			if (null != _MainCityDataService)
			{
				var _VirtualCityObject = _MainCityDataService.GetVirtualCityObject();
				if (null != _VirtualCityObject && null != _VirtualCityObject.GetBuildingRecord && _VirtualCityObject.GetBuildingRecord.Data.Count > 0)
				{
					SBuildingInfo sBuildInfo = _MainCityDataService.GetSBuildingInfo(mBuildID);
					if (null != sBuildInfo)
					{
						InnercityLevelupInfo mInnercityLevelUp = _MainCityDataService.GetInnercityLevelupInfo(
                                                                    sBuildInfo.mBuildType,
                                                                    sBuildInfo.mBuildLevel + 1);
						if (null != mInnercityLevelUp)
						{
							II_ItemInfo info = null;
							bool mIsCanLevelUp = true;
							for (int i = 0; i < mInnercityLevelUp.PreBuild.Count; i++)
							{
								info = mInnercityLevelUp.PreBuild[i];
								if (null != info)
								{
									int BuildType = info.ItemName;
									int BuildLevel = info.ItemVaule;
									if (!CanLevelUp(BuildType, BuildLevel))
									{
										mIsCanLevelUp = false;
										break;
									}
								}
							}
							return mIsCanLevelUp;
						}
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Passes the call through to the panel and does nothing while mPanel is null.
        /// UnLockAreaRecord_Change uses it to remove region labels.
        /// </summary>
        public void RemoveHeadInfo(BuildUintType mType, int index)
        {
            if (null != mPanel)
                mPanel.RemoveHeadInfo(mType, index);
        }
	}
}
