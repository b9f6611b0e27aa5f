/*
 * Scene object for one inner-city building. Init reads its position, model path, id, level and
 * type from a VarStore, SetModel takes the model from a pool or loads it, and OnModelLoad
 * subscribes to record events and spawns the building's NPCs. Upgrading and recruiting flags are
 * seeded from MainCityDataService, kept current by building and recruit record events, and every
 * change recomputes Free and broadcasts OnBuildState_Change. An upgrade effect loads
 * asynchronously and is shown only while upgrading. OnReset, also run when the application
 * resumes, refreshes the head info panel and re-reads state, and OnRemove returns the model to the
 * pool it came from.
 */
using UnityEngine;

using System;

using Civilization.Launch.Event;

using Civilization.Launch.Helpers;

using Civilization.Lanuch.Serializer;

using Civilization.GameLogic.Service;

using Civilization.GameLogic.Define;

using Civilization.GameLogic.Delegate;

using Civilization.GameLogic.ServerData;

using Civilization.Core.Pools;

using Civilization.Core.Var;

using Civilization.Core.Helpers;

using API = Civilization.GameLogic.API;

using System.Collections.Generic;

using Civilization.Core.Net;

namespace Civilization.Logic.InnerCity
{
    public sealed class BuildUnit : BaseBuildUint
    {
        /// <summary>
        /// True while the building is neither upgrading nor recruiting; only UpdateFree writes it.
        /// </summary>
        private bool mFree = true;

        /// <summary>
        /// Building type; it also selects which shared pool supplies the model, which recruit
        /// record applies and which config rows are read.
        /// </summary>
        [SerializeField]
        private BuildType mBuildType;

        /// <summary>
        /// Plot id used to look up chunk info and the server building info, and matched against
        /// SBuildingInfo.mChunkID in record events.
        /// </summary>
        [SerializeField]
        private int mBuildID;

        /// <summary>
        /// Current level; refreshed from server building info and used for the head panel when no
        /// server record exists.
        /// </summary>
        [SerializeField]
        private int mLevel;

        /// <summary>
        /// NPC ids copied from the chunk info in InitBuildState; OnModelLoad creates one NPC object
        /// per entry.
        /// </summary>
        [SerializeField]
        private List<int> mNpcID;

        /// <summary>
        /// Upgrade effect instance; null until OnEffectLoadComplet finishes, after which its active
        /// state follows Upgrading.
        /// </summary>
        GameObject mUpGradeEffect = null;

        bool mUpgrading = false;

        bool mRecruiting = false;

        /// <summary>
        /// Set in OnDestroy so an effect-load callback arriving later does nothing for a destroyed
        /// building.
        /// </summary>
        bool Destroyed = false;

        /// <summary>
        /// World position read in Init and applied again in OnModelLoad once the model is attached.
        /// </summary>
        Vector3 Position;
        public BuildUnit() : base()
        {

        }
        /// <summary>
        /// The setter acts only on a real change: it toggles the effect and calls UpdateFree, so
        /// repeated records with the same timer state send no extra event.
        /// </summary>
        public bool Upgrading
        {
            get { return mUpgrading; }
            private set
            {
                if (mUpgrading != value)
                {
                    mUpgrading = value;
                    if (mUpGradeEffect != null)
                    {
                        mUpGradeEffect.SetActive(mUpgrading);
                    }
                    UpdateFree();
                }
            }
        }

        /// <summary>
        /// Like Upgrading, the setter only calls UpdateFree when the value actually changes.
        /// </summary>
        public bool Recruiting
        {
            get { return mRecruiting; }
            private set
            {
                if (mRecruiting != value)
                {
                    mRecruiting = value;
                    UpdateFree();
                }
            }
        }

        public bool Free
        {
            get { return mFree; }
            private set
            {
                if (mFree != value)
                {
                    mFree = value;
                }
            }
        }

        /// <summary>
        /// Recomputes Free and announces the state as (build type, BuildState). When both flags are
        /// set, two events go out, Upgrading first, then Recruiting; e.g. a recruit building that
        /// is also upgrading sends (type, Upgrading) and then (type, Recruiting). When Free, a
        /// single (type, None) event is sent.
        /// </summary>
        private void UpdateFree()
        {
            Free = !Upgrading && !Recruiting;

            if (Free)
            {
                VarStore varstore = VarStore.CreateVarStore();
                varstore.AddInt((int)mBuildType);
                varstore.AddInt((int)BuildState.None);

                API.Event.Send(EventDefine.OnBuildState_Change, varstore);
            }
            else
            {
                if (Upgrading)
                {
                    VarStore varstore = VarStore.CreateVarStore();
                    varstore.AddInt((int)mBuildType);
                    varstore.AddInt((int)BuildState.Upgrading);

                    API.Event.Send(EventDefine.OnBuildState_Change, varstore);
                }

                if (Recruiting)
                {
                    VarStore varstore = VarStore.CreateVarStore();
                    varstore.AddInt((int)mBuildType);
                    varstore.AddInt((int)BuildState.Recruiting);

                    API.Event.Send(EventDefine.OnBuildState_Change, varstore);
                }
            }
        }

        /// <summary>
        /// Farmland, mill, metal and stone types, plus their SUB_ variants, return the model to the
        /// shared pool with the same fixed name SetModel took it from; all other types go back to
        /// CityPool under strModelPath.
        /// </summary>
        public override void OnRemove()
        {
            if (mBuildType == BuildType.BUILD_TYPE_FARMLAND || mBuildType == BuildType.BUILD_TYPE_SUB_FARMLAND)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("Farm");
                ReturnModel(prefabPools);
            }
            else if (mBuildType == BuildType.BUILD_TYPE_Mill || mBuildType == BuildType.BUILD_TYPE_SUB_Mill)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("LumberYard");
                ReturnModel(prefabPools);
            }
            else if (mBuildType == BuildType.BUILD_TYPE_METAL || mBuildType == BuildType.BUILD_TYPE_SUB_METAL)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("MiningField");
                ReturnModel(prefabPools);
            }
            else if (mBuildType == BuildType.BUILD_TYPE_STONE || mBuildType == BuildType.BUILD_TYPE_SUB_STONE)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("Quarry");
                ReturnModel(prefabPools);
            }
            else
            {
                API.CityPool.PushItem(strModelPath, mModel);
            }
        }

        /// <summary>
        /// If the named pool cannot be found, the model is destroyed instead of pooled.
        /// </summary>
        private void ReturnModel(PrefabPools prefabPools)
        {
            if (prefabPools != null)
            {
                prefabPools.PushItem(mModel);
            }
            else if (mModel != null)
            {
                GameObject.Destroy(mModel);
            }
        }

        /// <summary>
        /// Clears Destroyed before base setup so effect-load callbacks are honored for this
        /// instance.
        /// </summary>
        protected override void Awake()
        {
            Destroyed = false;
            base.Awake();
        }

        /// <summary>
        /// Removes the three handlers added in OnModelLoad before the base teardown, and marks the
        /// unit destroyed for pending async callbacks.
        /// </summary>
        protected override void OnDestroy()
        {
            API.Event.Remove(EventDefine.BuildingRecord_Change, BuildingRecord_Change);

            API.Event.Remove(EventDefine.BuildingRecruitRecord_Change, BuildingRecruitRecord_Change);

            API.Event.Remove(EventDefine.ApplicationPause_Change, ApplicationPause);

            Destroyed = true;

            base.OnDestroy();
        }

        /// <summary>
        /// Event data holds a RecordMode int followed by an SBuildingInfo. Only ADD and UPDATE for
        /// this plot and this type are applied: the level is copied and a positive mTimer marks the
        /// building as upgrading, e.g. mTimer 0 on an upgrading building clears Upgrading and fires
        /// a (type, None) event.
        /// </summary>
        private void BuildingRecord_Change(GameLogic.Event.ObjectEvent oEvent)
        {

            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            // Rewinds the event data so the mode is read from the start regardless of earlier
            // readers of the same store.
            oEvent.data.Position = 0;
            int eventid = oEvent.data.GetInt();
            if (eventid == (int)RecordMode.ADD || eventid == (int)RecordMode.UPDATE)
            {
                SBuildingInfo sBuildingInfo = oEvent.data.GetObject() as SBuildingInfo;

                if (sBuildingInfo != null)
                {
                    if (sBuildingInfo.mChunkID.Equals(mBuildID) && sBuildingInfo.mBuildType == (int)mBuildType)
                    {
                        mLevel = sBuildingInfo.mBuildLevel;
                        Upgrading = sBuildingInfo.mTimer > 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as building records, but matched only on RedifType against the build type,
        /// since recruit records are kept per type; a positive RecruitEndTime means recruiting.
        /// </summary>
        private void BuildingRecruitRecord_Change(GameLogic.Event.ObjectEvent oEvent)
        {

            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            // Rewinds the shared event data before reading the mode.
            oEvent.data.Position = 0;
            int eventid = oEvent.data.GetInt();
            if (eventid == (int)RecordMode.ADD || eventid == (int)RecordMode.UPDATE)
            {
                BuildingRecruitData redifRecord = oEvent.data.GetObject() as BuildingRecruitData;

                if (redifRecord != null)
                {
                    if (redifRecord.RedifType == (int)mBuildType)
                    {
                        Recruiting = redifRecord.RecruitEndTime > 0;
                    }
                }
            }
        }

        /// <summary>
        /// Expects the VarStore in this order: a leading int that is skipped, the position Vector3,
        /// the model file name, build id, level and build type. The model path joins
        /// BuildModelPath, the current InnerCityStyle name, a slash and that file name. State and
        /// effect loading run even when varstore is null.
        /// </summary>
        public override bool Init(Rect rect, VarStore varstore = null)
        {
            if (mNpcID == null)
            {
                mNpcID = new List<int>();
            }
            // Emptied on every Init; InitBuildState refills it from chunk data.
            mNpcID.Clear();
            mBuildRect = rect;
            if (varstore != null)
            {
                varstore.Position = 0;
                int buildtype = varstore.GetInt();
                Position = varstore.GetVector3();
                strModelPath = API.StringHelper.StringBuilder(ResourceDefine.BuildModelPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", varstore.GetString());

                mBuildID = varstore.GetInt();
                mLevel = varstore.GetInt();
                mBuildType = (BuildType)varstore.GetInt();

                SetPosition(Position);
            }
            InitBuildState();
            LoadEffect();
            bInit = true;
            return true;
        }

        /// <summary>
        /// Does nothing unless MainCityDataService is running. It refills mNpcID from the chunk
        /// info and takes level and upgrading from the server building info, where no info means
        /// not upgrading. For the six infantry, cavalry and archer recruit types it reads the
        /// recruit record keyed by build type; every other type is set to not recruiting.
        /// </summary>
        private void InitBuildState()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mainCityDataService != null)
                {
                    if (mNpcID != null)
                    {
                        mNpcID.Clear();
                        InnerCityChunkInfo innerCityChunkInfo = mainCityDataService.GetInnerCityChunkInfo(mBuildID);
                        if (innerCityChunkInfo != null && innerCityChunkInfo.NpcID != null && innerCityChunkInfo.NpcID.Count > 0)
                        {
                            for (int i = 0; i < innerCityChunkInfo.NpcID.Count; i++)
                            {
                                mNpcID.Add(innerCityChunkInfo.NpcID[i]);
                            }
                        }
                    }

                    SBuildingInfo sBuildingInfo = mainCityDataService.GetSBuildingInfo(mBuildID);
                    if (sBuildingInfo != null)
                    {
                        mLevel = sBuildingInfo.mBuildLevel;
                        // Assigning through the property may fire OnBuildState_Change via
                        // UpdateFree.
                        Upgrading = sBuildingInfo.mTimer > 0;
                    }
                    else
                    {
                        Upgrading = false;
                    }
                    if (mBuildType == BuildType.BUILD_TYPE_REDIF_INFANTRY || mBuildType == BuildType.BUILD_TYPE_SUB_REDIF_INFANTRY
                        || mBuildType == BuildType.BUILD_TYPE_REDIF_CAVALRY || mBuildType == BuildType.BUILD_TYPE_SUB_REDIF_CAVALRY
                        || mBuildType == BuildType.BUILD_TYPE_REDIF_ARCHER || mBuildType == BuildType.BUILD_TYPE_SUB_REDIF_ARCHER)
                    {
                        ClientNet.VirtualObejct.VirtualCityObject virtualCityObject = mainCityDataService.GetVirtualCityObject();
                        // If the city object or its recruit record is missing, Recruiting keeps
                        // its current value.
                        if (virtualCityObject != null && virtualCityObject.GetBuildingRecruitRecord != null)
                        {
                            BuildingRecruitData buildingRecruitData = virtualCityObject.GetBuildingRecruitRecord.GetData((int)mBuildType);
                            if (buildingRecruitData != null)
                            {
                                Recruiting = buildingRecruitData.RecruitEndTime > 0;
                            }
                            else
                            {
                                Recruiting = false;
                            }
                        }
                    }
                    else
                    {
                        Recruiting = false;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the build type's UpgradeEffectID and starts an async load of that effect,
        /// passing the EffectInfo in the VarStore so the callback can place the instance.
        /// </summary>
        private void LoadEffect()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mMainCityDataService != null)
                {
                    InnerCityBuildInfo info = mMainCityDataService.GetBuildInfo((int)mBuildType);

                    if (info != null)
                    {
                        int id = info.UpgradeEffectID;

                        EffectInfo effectInfo = mMainCityDataService.GetEffectInfo(id);
                        if (effectInfo != null)
                        {
                            VarStore varstore = VarStore.CreateVarStore();
                            varstore.AddObject(effectInfo);
                            Helper.Asset.LoadAssetAsync(effectInfo.LoadPath, OnEffectLoadComplet, varstore);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// May arrive after the building is gone, hence the Destroyed check. The instance is
        /// parented to this building, given the configured local position, Euler rotation and
        /// scale, then shown only if currently upgrading.
        /// </summary>
        private void OnEffectLoadComplet(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            if (Destroyed)
            {
                return;
            }
            if (oAsset != null && transform != null && gameObject != null && varStore != null && varStore.GetCount() > 0)
            {
                EffectInfo info = varStore.GetObject(0) as EffectInfo;

                mUpGradeEffect = GameObject.Instantiate(oAsset) as GameObject;

                if (mUpGradeEffect != null && info != null)
                {
                    mUpGradeEffect.transform.SetParent(transform);
                    mUpGradeEffect.transform.localPosition = info.Position;
                    Quaternion q;
                    q = new Quaternion();

                    q.eulerAngles = info.Rotation;
                    mUpGradeEffect.transform.localRotation = q;
                    mUpGradeEffect.transform.localScale = info.Scale;
                    mUpGradeEffect.SetActive(Upgrading);
                }
            }
        }

        /// <summary>
        /// With no model path, loading is skipped and OnModelLoad runs directly. Otherwise the four
        /// resource types use their named pools and other types use CityPool. If no pooled instance
        /// is available, the asset is loaded directly and instantiated, and OnLoadComplete receives
        /// the result even when it is null.
        /// </summary>
        public override void SetModel(VarStore varStore = null)
        {
            if (string.IsNullOrEmpty(strModelPath))
            {
                LogHelper.LogWarning("Get Build Modle faild ,this Build:", mBuildID, " BuildType:", mBuildType.ToString(), "ModelPath:", strModelPath);
                OnModelLoad();
                return;
            }

            GameObject pTarget = null;

            if (mBuildType == BuildType.BUILD_TYPE_FARMLAND || mBuildType == BuildType.BUILD_TYPE_SUB_FARMLAND)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("Farm");
                if (prefabPools != null)
                {
                    pTarget = prefabPools.PopItem();
                }
            }
            else if (mBuildType == BuildType.BUILD_TYPE_Mill || mBuildType == BuildType.BUILD_TYPE_SUB_Mill)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("LumberYard");
                if (prefabPools != null)
                {
                    pTarget = prefabPools.PopItem();
                }
            }
            else if (mBuildType == BuildType.BUILD_TYPE_METAL || mBuildType == BuildType.BUILD_TYPE_SUB_METAL)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("MiningField");
                if (prefabPools != null)
                {
                    pTarget = prefabPools.PopItem();
                }
            }
            else if (mBuildType == BuildType.BUILD_TYPE_STONE || mBuildType == BuildType.BUILD_TYPE_SUB_STONE)
            {
                PrefabPools prefabPools = API.GlobalPool.PopPool("Quarry");
                if (prefabPools != null)
                {
                    pTarget = prefabPools.PopItem();
                }
            }
            else
            {
                pTarget = API.CityPool.PopItem(strModelPath);
            }
            if (pTarget == null)
            {
                LogHelper.LogWarning("Get Build Modle faild ,this Build:", mBuildID, " BuildType:", mBuildType.ToString(), "ModelPath:", strModelPath);
                UnityEngine.Object oAsset = Helper.Asset.LoadAsset(strModelPath);
                if (oAsset != null)
                {
                    pTarget = Instantiate(oAsset) as GameObject;
                }
            }
            OnLoadComplete(pTarget, varStore);
        }

        /// <summary>
        /// Plays the build type's NormalIdelSound on this object when MainCityDataService and the
        /// build info exist.
        /// </summary>
        public override void OnClcik()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mMainCityDataService != null)
                {
                    InnerCityBuildInfo info = mMainCityDataService.GetBuildInfo((int)mBuildType);

                    if (info != null)
                    {
                        PlaySound(info.NormalIdelSound);
                    }
                }
            }
        }

        void PlaySound(string strClip)
        {
            API.Sound.PlayObjectAudio(strClip, gameObject);
        }

        /// <summary>
        /// Runs once the model is attached: sets layer and Normal sort layer, subscribes to
        /// building, recruit and pause events, reapplies Position, creates NPCs for mNpcID, then
        /// calls OnReset to build the head panel and read state.
        /// </summary>
        protected override void OnModelLoad()
        {
            SetLayer();

            SetSpriteSortLayer("Normal");

            API.Event.Add(EventDefine.BuildingRecord_Change, BuildingRecord_Change);

            API.Event.Add(EventDefine.BuildingRecruitRecord_Change, BuildingRecruitRecord_Change);

            API.Event.Add(EventDefine.ApplicationPause_Change, ApplicationPause);

            SetPosition(Position);

            //初始化NPC
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mainCitySceneService = API.SceneService.Get<Civilization.GameLogic.Service.MainCitySceneService>();
                if (mainCitySceneService != null)
                {
                    if (mNpcID != null)
                    {
                        for (int i = 0; i < mNpcID.Count; i++)
                        {
                            mainCitySceneService.SceneHelper.CreatNpcObject(mNpcID[i]);
                        }
                    }
                }
            }
            OnReset();
        }

        /// <summary>
        /// The first bool in the event data is the pause flag; on resume (false) OnReset re-reads
        /// the head panel and building state from the data services.
        /// </summary>
        private void ApplicationPause(GameLogic.Event.ObjectEvent oEvent)
        {

            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            bool Pause = oEvent.data.GetBool(0);
            if (!Pause)
            {
                OnReset();
            }
        }

        /// <summary>
        /// Builds the head info panel from the server building record when one exists, using that
        /// record's type and level; the server-record branch also needs MainCitySceneService
        /// running, or no panel is set. Without a record it falls back to mBuildType and mLevel.
        /// Levels below 1 use the level-1 config, e.g. level 0 looks up level 1. Afterwards state
        /// is re-read and the effect is synced to Upgrading.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mMainCityDataService != null)
                {
                    if (API.UIService.StateRunning<Civilization.GameLogic.Service.HeadInfoPanelService>())
                    {

                        HeadInfoPanelService headInfoPanelService = API.UIService.Get<Civilization.GameLogic.Service.HeadInfoPanelService>();
                        if (headInfoPanelService != null)
                        {
                            SBuildingInfo sBuildingInfo = mMainCityDataService.GetSBuildingInfo(GetBuildID());
                            if (sBuildingInfo != null)
                            {
                                if (API.SceneService.StateRunning<MainCitySceneService>())
                                {
                                    MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();

                                    if (mainCitySceneService != null)
                                    {
                                        InnerCityBuildInfo info = mMainCityDataService.GetBuildInfo(sBuildingInfo.mBuildType);
                                        InnercityLevelupInfo levelinfo = null;
                                        if (sBuildingInfo.mBuildLevel < 1)
                                        {
                                            levelinfo = mMainCityDataService.GetInnercityLevelupInfo(sBuildingInfo.mBuildType, 1);
                                        }
                                        else
                                        {
                                            levelinfo = mMainCityDataService.GetInnercityLevelupInfo(sBuildingInfo.mBuildType, sBuildingInfo.mBuildLevel);
                                        }

                                        headInfoPanelService.InitBuildHead(this, levelinfo, info);
                                    }
                                }
                            }
                            else
                            {
                                InnerCityBuildInfo info = mMainCityDataService.GetBuildInfo((int)mBuildType);
                                InnercityLevelupInfo levelinfo = null;
                                if (mLevel < 1)
                                {
                                    levelinfo = mMainCityDataService.GetInnercityLevelupInfo((int)GetBuildType(), 1);
                                }
                                else
                                {
                                    levelinfo = mMainCityDataService.GetInnercityLevelupInfo((int)GetBuildType(), mLevel);
                                }

                                headInfoPanelService.InitBuildHead(this, levelinfo, info);
                            }
                        }
                    }
                }
            }
            InitBuildState();
            // The effect may still be loading, so it is only toggled once it exists.
            if (mUpGradeEffect != null)
            {
                mUpGradeEffect.SetActive(Upgrading);
            }
        }

        public override BuildUintType GetBuildUintType()
        {
            return BuildUintType.Build;
        }

        public BuildType GetBuildType()
        {
            return mBuildType;
        }
        public override int GetSpriteDepth()
        {
            return base.GetSpriteDepth();
        }
        public int GetBuildID()
        {
            return mBuildID;
        }
        public int GetLevel()
        {
            return mLevel;
        }
    }
}
