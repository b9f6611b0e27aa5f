/*
 * Panel for building a new inner-city building or upgrading an existing one. OnShow reads a build
 * type, a build ID and a BuildUpGrade mode, then loads the building model. It rebuilds mList in
 * this order: build-queue slots, prerequisite buildings, then resource costs; that list fills the
 * requirement scroll. The main button runs bSatisfyConditions over the same mList and bubbles the
 * result. Clicking a requirement cell that needs a speed-up or a prerequisite opens a dialog,
 * bubbles an event and moves the city camera to the building. SetEffect is public and fills the
 * level-up effect list separately.
 */
using Civilization.Launch.Delegate;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using UnityEngine.UI;
using Civilization.Core.Interface;

using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;

using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using Civilization.Lanuch;
using Civilization.Core.Helpers;
using ClientNet;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Plain data holder for one upgrade condition: a type, an icon string, a value string and a
    /// bool flag.
    /// </summary>
    public class UpgradeCityConditionItem
    {
        public UpgradeCityConditionItemType mType;
        public string IconStr;
        public string Value;
        public bool bAttain;

        public UpgradeCityConditionItem()
        {
           
        }
    }

    public class UpgradeBuildPanel :FFBasePanel
    {
        /// <summary>
        /// The same id is raised by the main button and listened for on the requirement scroll,
        /// where it carries cell clicks.
        /// </summary>
        public const int ClickUpgradeBuild_Self = 1001;
        public const int DoSpeedUp_Other = 1002;
        public const int DoUpgrade_Other = 1003;

        Button mClose;
        CText mNameLevel;
        CText mNextLevel;
        CText mDes = null;
        LoopScrollRect mLoopScrollRect = null;
        Button mCButton = null;
        CText mNeedTimer;
        CText mTile = null;
        CRawImage mLeftIcon = null;
        CText mCButtonText = null;
        LoopScrollRect UpgradeEffect = null;
        GameObject mCanLevel = null;
        GameObject mMaxLevel = null;
        GameObject mModel = null;

        /// <summary>
        /// Filled by OnShow and read by bSatisfyConditions, so the button's verdict always reflects
        /// the last shown requirements. It is cleared at the start of each OnShow.
        /// </summary>
        List<UpgradeItemCellData> mList = new List<UpgradeItemCellData>();

        public UpgradeBuildPanel() : base("UpgradeBuildPanel", true) 
        {
          
        }

        /// <summary>
        /// mMaxLevel starts hidden. BindCallBack must run after the scroll rects are fetched,
        /// because it configures them.
        /// </summary>
        public override void OnStart()
        {
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mNameLevel = GetChild<CText>("NameLevel");
            mNextLevel = GetChild<CText>("FF/CanLevel/NextLevel");
            mDes = GetChild<CText>("Des");
            UpgradeEffect = GetChild<LoopScrollRect>("FF/CanLevel/UpgradeEffect");
            mLoopScrollRect = GetChild<LoopScrollRect>("FF/CanLevel/LoopScrollRect");
            mCButton = GetChild<Button>("FF/CanLevel/CButton");
            mCButtonText = GetChild<CText>("FF/CanLevel/CButton/Text");
            mNeedTimer = GetChild<CText>("FF/CanLevel/CButton/Timer");
            mTile = GetChild<CText>("Tile");
            mLeftIcon = GetChild<CRawImage>("Left/Icon");
            mCanLevel = GetChild("FF/CanLevel");
            mMaxLevel = GetChild("FF/MaxLevel");
            mMaxLevel.SetActive(false);
            mCButton.onClick.AddListener(OnClickCButtonHandler);
            BindCallBack();
        }

        /// <summary>
        /// Sets the cell classes for both lists and subscribes to requirement-cell clicks.
        /// </summary>
        void BindCallBack()
        {
            if (UpgradeEffect != null)
            {
                UpgradeEffect.SetCellClass<BuildLevelUpEffectCell>();
            }

            if (mLoopScrollRect != null)
            {
                mLoopScrollRect.SetCellClass<UpgradeItemCell>();
                mLoopScrollRect.SelectedIndex = 0;
                mLoopScrollRect.AddEventListener(ClickUpgradeBuild_Self, OnUpgradeItemClickCellClick);
            }
        }

        /// <summary>
        /// Undoes BindCallBack and nulls both scroll fields. It is called only from OnDestroy,
        /// because OnShow uses mLoopScrollRect.
        /// </summary>
        void UnBindCallBack()
        {
            if (mLoopScrollRect != null)
            {
                mLoopScrollRect.RemoveEventListener(ClickUpgradeBuild_Self, OnUpgradeItemClickCellClick);
                mLoopScrollRect.ClearCells();
                mLoopScrollRect = null;
            }
            if (UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells();
                UpgradeEffect = null;
            }
            
        }

        /// <summary>
        /// Object 0 of the event data is the clicked cell's UpgradeItemCellData. Only the SPEED_UP
        /// and PRE_BUILD states act; any other state is ignored.
        /// </summary>
        void OnUpgradeItemClickCellClick(BubbleEventBase bEvent)
        {
            BubbleEvent mEvent = bEvent as BubbleEvent;
            UpgradeItemCellData mUpgradeItemCellData = mEvent.data.GetObject(0) as UpgradeItemCellData;
            if (mUpgradeItemCellData != null)
            {
                if(mUpgradeItemCellData.State == UPGRADEITEM_STATE.SPEED_UP)
                {
                    VarStore mVarStore = VarStore.CreateVarStore();
                    mVarStore.AddInt(mUpgradeItemCellData.BuildType);
                    mVarStore.AddInt(mUpgradeItemCellData.BuildID);

                    API.UITools.OnShowDialogue(mVarStore, mUpgradeItemCellData.BuildType, mUpgradeItemCellData.BuildLevel, mUpgradeItemCellData.BuildID, DCDialogInnerBuildKVInfo.EnumFunType.SpeedUp);

                    DoSpeedUp(mUpgradeItemCellData.BuildType, mUpgradeItemCellData.BuildID);

                }
                else if (mUpgradeItemCellData.State == UPGRADEITEM_STATE.PRE_BUILD)
                {
                    VarStore mVarStore = VarStore.CreateVarStore();
                    mVarStore.AddInt(mUpgradeItemCellData.BuildType);
                    mVarStore.AddInt(mUpgradeItemCellData.BuildID);
                    // The extra int 1 gives this store the same three-int layout that OnShow
                    // reads: type, ID, mode.
                    mVarStore.AddInt(1);

                    API.UITools.OnShowDialogue(mVarStore, mUpgradeItemCellData.BuildType, mUpgradeItemCellData.BuildLevel, mUpgradeItemCellData.BuildID, DCDialogInnerBuildKVInfo.EnumFunType.Upgrade);

                    DoUpgrade(mUpgradeItemCellData.BuildType, mUpgradeItemCellData.BuildID);
                }
            }
        }
        /// <summary>
        /// Bubbles the building's type and ID with DoSpeedUp_Other. The camera jump happens only
        /// while the main city scene service runs and the building exists in the scene.
        /// </summary>
        void DoSpeedUp(int mBuildType, int mBuildID)
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(mBuildType);
            mVarStore.AddInt(mBuildID);
            DispatchEvent(new BubbleEvent(DoSpeedUp_Other, mVarStore));

            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                if (mMainCitySceneService != null)
                {
                    BuildUnit buildUnit = mMainCitySceneService.buildingHelper.GetBuildUnit(mBuildID);
                    if (buildUnit != null)
                    {
                        JumpToBuild(buildUnit);
                    }
                }
            }
        }

        /// <summary>
        /// Bubbles type, ID and 1 with DoUpgrade_Other. It needs both the data and scene services
        /// running. If the building is not in the scene, it shows the UpgradeBeforeBuild text with
        /// the building's name instead of jumping.
        /// </summary>
        void DoUpgrade(int mBuildType, int mBuildID)
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(mBuildType);
            mVarStore.AddInt(mBuildID);
            mVarStore.AddInt(1);
            DispatchEvent(new BubbleEvent(DoUpgrade_Other, mVarStore));

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mMainCityDataService != null && API.SceneService.StateRunning<MainCitySceneService>())
                {
                    MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                    if (mMainCitySceneService != null)
                    {
                        BuildUnit buildUnit = mMainCitySceneService.buildingHelper.GetBuildUnit(mBuildID);
                        if (buildUnit != null)
                        {
                            JumpToBuild(buildUnit);
                        }
                        else
                        {
                            InnerCityBuildInfo cityBuildInfo = mMainCityDataService.GetBuildInfo(mBuildType);
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UpgradeBeforeBuild", cityBuildInfo.BuildName), Civilization.Lanuch.SystemText.SystemType.Text, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an RtsCameraControl to the main city camera if it has none, then jumps to the
        /// building's world position.
        /// </summary>
        void JumpToBuild(BuildUnit buildUnit)
        {
            RtsCameraControl rtsCameraControl = API.Camera.MainCityCamera.GetComponent<RtsCameraControl>();
            if (rtsCameraControl == null)
            {
                rtsCameraControl = API.Camera.MainCityCamera.gameObject.AddComponent<RtsCameraControl>();
            }

            if (rtsCameraControl != null && buildUnit != null)
            {
                rtsCameraControl.JumpTo(buildUnit.transform.position);
            }
        }

        /// <summary>
        /// Expects a non-null store holding three ints: type, ID, mode. A mode other than Upgrade
        /// or Build leaves the titles unchanged and the list holding only queue slots. If the data
        /// service is not running, the list stays empty.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            varStore.Position = 0;
            int mBuildType = varStore.GetInt();
            int mBuildID = varStore.GetInt();
            BuildUpGrade mBuildUpGrade = (BuildUpGrade)varStore.GetInt();

            mList.Clear();
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mMainCityDataService != null)
                {
                    InnerCityBuildInfo mBuildInfo = mMainCityDataService.GetBuildInfo(mBuildType);
                    if (mBuildInfo != null)
                    {
                        LoadModel(mBuildInfo);
                    }

                    InnerCityBuildQueueRecord mInnerCityBuildQueueRecord = mMainCityDataService.GetCityBuildQueueRecord();
                    // Queue slots are listed only when the record has exactly two entries. Each
                    // slot takes a 1-based number from its position, so slot 2 is still numbered 2
                    // even when entry 0 is null and skipped.
                    if (mInnerCityBuildQueueRecord != null && mInnerCityBuildQueueRecord.Data != null && mInnerCityBuildQueueRecord.Data.Count == 2)
                    {
                        BuildQueueData mBuildQueueData = null;
                        for (int index = 0; index < mInnerCityBuildQueueRecord.Data.Count; index++)
                        {
                            mBuildQueueData = mInnerCityBuildQueueRecord.Data[index];
                            if(mBuildQueueData != null)
                            {
                                UpgradeItemCellData cityCellData = new UpgradeItemCellData();
                                cityCellData.SetQueueCellData(mBuildQueueData.mBlankID, index + 1);
                                mList.Add(cityCellData);
                            }
                        }
                    }

                    if (mBuildUpGrade == BuildUpGrade.Upgrade)
                    {
                        mTile.text = API.Text.GetUIString("UIUnLockRegion015");
                        mCButtonText.text = API.Text.GetUIString("UIUnLockRegion015");
                        SetUpGradeData(mMainCityDataService, mBuildType, mBuildID, mList);
                    }
                    else if (mBuildUpGrade == BuildUpGrade.Build)
                    {
                        mTile.text = API.Text.GetUIString("UIUnLockRegion008");
                        mCButtonText.text = API.Text.GetUIString("UIUnLockRegion008");
                        SetBuildData(mMainCityDataService, mBuildType, mBuildID, mList);
                    }
                }
            }
            // The scroll gets an ArrayList copy, while mList itself stays for bSatisfyConditions.
            // base.OnShow runs only after the list is filled.
            mLoopScrollRect.SetObjectsToFill(new ArrayList(mList));
            mLoopScrollRect.RefillCells();
            base.OnShow(null);
        }

        /// <summary>
        /// A null list leaves the effect list empty after the refill.
        /// </summary>
        public void SetEffect(List<BuildLevelUpEffect> list)
        {
            if (UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells();
                if (list != null)
                {
                    UpgradeEffect.SetObjectsToFill(new ArrayList(list));
                }

                UpgradeEffect.RefillCells();
            }
        }

        /// <summary>
        /// Packs ViewPosition, then ViewScale, for OnLoadComplete and destroys any previous model
        /// before loading. The path is BuildModelPath + city style name + "/" + ModelPath. The left
        /// icon is hidden even when no model path is set.
        /// </summary>
        void LoadModel(InnerCityBuildInfo mBuildInfo)
        {
            if (mBuildInfo != null)
            {
                if (!string.IsNullOrEmpty(mBuildInfo.ModelPath))
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddVector3(mBuildInfo.ViewPosition);
                    varStore.AddVector3(mBuildInfo.ViewScale);
                    if (mModel != null)
                    {
                        Civilization.Core.Helpers.Helper.Asset.Destroy(mModel);
                    }
                    Civilization.Core.Helpers.Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.BuildModelPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", mBuildInfo.ModelPath), OnLoadComplete, varStore);
                }
            }

            if(mLeftIcon != null)
            {
                mLeftIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The model takes the left icon's parent, so it sits where the icon would be. It plays
        /// Idle at full opacity and is set to the UI layer.
        /// </summary>
        void OnLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            if (oAsset != null)
            {
                mModel = Civilization.Core.Helpers.Helper.Asset.Instantiate(oAsset) as GameObject;
                if (mModel != null)
                {
                    Vector3 vPosition = Vector3.zero;
                    // Defaults apply unless the store holds exactly two entries: position zero and
                    // scale 100.
                    Vector3 vScale = Vector3.one * 100;
                    if (varStore != null)
                    {
                        if (varStore.GetCount() == 2)
                        {
                            vPosition = varStore.GetVector3(0);
                            vScale = varStore.GetVector3(1);
                        }
                    }

                    NonoDirData nonoDirData = mModel.GetComponent<NonoDirData>();
                    SpriteRenderer sr = mModel.GetComponent<SpriteRenderer>();
                    NoDirController nonoController = new NoDirController(nonoDirData);
                    nonoController.Init();
                    if(mLeftIcon != null)
                    {
                        mModel.transform.parent = mLeftIcon.transform.parent;
                    }

                    mModel.transform.localPosition = vPosition;
                    mModel.transform.localScale = vScale;

                    nonoController.Play("Idle");
                    nonoController.SetColor(new Color(1f, 1f, 1f, 1f));
                    if (sr != null)
                    {
                        sr.sortingLayerName = "Normal";
                        // Sorting order follows the panel's depth values, so the sprite draws with
                        // the panel.
                        sr.sortingOrder = Deep + Child_Deep;
                    }
                    API.Tools.SetLayer(mModel, "UI");
                }
            }
        }

        /// <summary>
        /// Always uses the level 1 config, so both the header and the next-level label show 1. This
        /// path leaves the button's interactable state and the CanLevel/MaxLevel views untouched.
        /// </summary>
        void SetBuildData(MainCityDataService MainCityData, int mBuildType, int mBuildID, List<UpgradeItemCellData> mList)
        {
            InnerCityBuildInfo cityBuildInfo = MainCityData.GetBuildInfo(mBuildType);
            InnercityLevelupInfo cityLevelUpInfo = MainCityData.GetInnercityLevelupInfo(mBuildType, 1);
            if (cityBuildInfo != null && cityLevelUpInfo != null)
            {
                mNameLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString(cityBuildInfo.BuildName), "     ", API.Text.GetUIString("UIBuildUpGrade0", 1));
                mNextLevel.text = API.Text.GetUIString("UIBuildUpGrade1", 1);
                mDes.text = API.Text.GetUIString(cityBuildInfo.BuildDescribe);
            }

            InnercityLevelupInfo cityLevelInfo = MainCityData.GetInnercityLevelupInfo(mBuildType, 1);
            if (cityLevelInfo != null)
            {
                // The build time is in seconds and is converted to display text.
                mNeedTimer.text = API.Tools.ConvertSecondToDate(cityLevelInfo.Time);

                if (cityLevelInfo.PreBuild != null && cityLevelInfo.PreBuild.Count > 0)
                {
                    II_ItemInfo mPreBuildItemInfo = null;

                    for (int index = 0; index < cityLevelInfo.PreBuild.Count; index++)
                    {
                        mPreBuildItemInfo = cityLevelInfo.PreBuild[index];
                        if(mPreBuildItemInfo != null)
                        {
                            UpgradeItemCellData mUpgradeItemCellData = new UpgradeItemCellData();
                            mUpgradeItemCellData.SetBuildingCellData(mPreBuildItemInfo.ItemName, mPreBuildItemInfo.ItemVaule);
                            mList.Add(mUpgradeItemCellData);
                        }
                    }
                }

                SetCost(cityLevelInfo, mList);
            }
        }

        /// <summary>
        /// The header uses the building's current level, and the requirements use the next level's
        /// config. For a building at level 5: the header shows 5, the label shows 6, and time,
        /// prerequisites and costs come from level 6. If no level 6 config exists, the max-level
        /// view shows, the button is disabled and nothing is added to the list.
        /// </summary>
        void SetUpGradeData(MainCityDataService MainCityData, int mBuildType, int mBuildID, List<UpgradeItemCellData> mList)
        {
            SBuildingInfo buildInfo = MainCityData.GetSBuildingInfo(mBuildID);
            if (buildInfo != null)
            {
                InnerCityBuildInfo cityBuildInfo = MainCityData.GetBuildInfo(mBuildType);
                InnercityLevelupInfo cityLevelUpInfo = MainCityData.GetInnercityLevelupInfo(mBuildType, buildInfo.mBuildLevel);
                if (cityBuildInfo != null && cityLevelUpInfo != null)
                {
                    mNameLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString(cityBuildInfo.BuildName), "     ", API.Text.GetUIString("UIBuildUpGrade0", cityLevelUpInfo.Level));
                    mNextLevel.text = API.Text.GetUIString("UIBuildUpGrade1", cityLevelUpInfo.Level + 1);
                    mDes.text = API.Text.GetUIString(cityBuildInfo.BuildDescribe);
                }

                InnercityLevelupInfo cityLevelInfo = MainCityData.GetInnercityLevelupInfo(mBuildType, buildInfo.mBuildLevel + 1);
                if (cityLevelInfo != null)
                {
                    mCButton.interactable = true;
                    mNeedTimer.text = API.Tools.ConvertSecondToDate(cityLevelInfo.Time);
                    if (cityLevelInfo.PreBuild != null && cityLevelInfo.PreBuild.Count > 0)
                    {
                        II_ItemInfo mPreBuildItemInfo = null;
                        for (int index = 0; index < cityLevelInfo.PreBuild.Count; index++)
                        {
                            mPreBuildItemInfo = cityLevelInfo.PreBuild[index];
                            if(mPreBuildItemInfo != null)
                            {
                                UpgradeItemCellData mUpgradeItemCellData = new UpgradeItemCellData();
                                mUpgradeItemCellData.SetBuildingCellData(mPreBuildItemInfo.ItemName, mPreBuildItemInfo.ItemVaule);
                                mList.Add(mUpgradeItemCellData);
                            }
                        }
                    }

                    SetCost(cityLevelInfo, mList);
                    mMaxLevel.SetActive(false);
                    mCanLevel.SetActive(true);
                }
                else
                {
                    mMaxLevel.SetActive(true);
                    mCanLevel.SetActive(false);
                    mCButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// Adds one cell for each resource with a positive cost, ids 1 to 4 in the order crop,
        /// wood, metal, stone, passing the cost and the current stock. Nothing is added unless
        /// ResourceInfoService is running.
        /// </summary>
        void SetCost(InnercityLevelupInfo mLevelInfo, List<UpgradeItemCellData> mList)
        {
            if (mList != null && mLevelInfo != null && mLevelInfo.CostProperty != null && API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService ResourceData = API.DataService.Get<ResourceInfoService>();
                if (ResourceData != null)
                {
                    if (mLevelInfo.CostProperty.Crop > 0)
                    {
                        UpgradeItemCellData mUpgradeItemCellData = new UpgradeItemCellData();
                        mUpgradeItemCellData.SetResCellData(1, mLevelInfo.CostProperty.Crop, ResourceData.Crop);
                        mList.Add(mUpgradeItemCellData);
                    }

                    if (mLevelInfo.CostProperty.Wood > 0)
                    {
                        UpgradeItemCellData mUpgradeItemCellData = new UpgradeItemCellData();
                        mUpgradeItemCellData.SetResCellData(2, mLevelInfo.CostProperty.Wood, ResourceData.Wood);
                        mList.Add(mUpgradeItemCellData);
                    }

                    if (mLevelInfo.CostProperty.Metal > 0)
                    {
                        UpgradeItemCellData mUpgradeItemCellData = new UpgradeItemCellData();
                        mUpgradeItemCellData.SetResCellData(3, mLevelInfo.CostProperty.Metal, ResourceData.Metal);
                        mList.Add(mUpgradeItemCellData);
                    }

                    if (mLevelInfo.CostProperty.Stone > 0)
                    {
                        UpgradeItemCellData mUpgradeItemCellData = new UpgradeItemCellData();
                        mUpgradeItemCellData.SetResCellData(4, mLevelInfo.CostProperty.Stone, ResourceData.Stone);
                        mList.Add(mUpgradeItemCellData);
                    }
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            UnBindCallBack();
            if(mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if (mCButton != null)
            {
                mCButton.onClick.RemoveListener(OnClickCButtonHandler);
                mCButton = null;
            }

            base.OnDestroy();
        }

        void OnClickCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Payload: the bool verdict, then the notice key, which stays empty when every requirement
        /// is met.
        /// </summary>
        void OnClickCButtonHandler()
        {
            VarStore varStore = VarStore.CreateVarStore();
            string strNotice = string.Empty;
            bool bSatisfy = bSatisfyConditions(ref strNotice);
            varStore.AddBool(bSatisfy);
            varStore.AddString(strNotice);
            DispatchEvent(new BubbleEvent(ClickUpgradeBuild_Self, varStore));
        }

        /// <summary>
        /// Walks mList in order, and the first unmet cell decides the result. Queue slots come
        /// first, so a busy queue is reported before a missing building or resource. An empty list
        /// returns true. States other than the four checked are skipped like SATISFY.
        /// </summary>
        bool bSatisfyConditions(ref string strNotice)
        {
            if (mList != null && mList.Count > 0)
            {
                UpgradeItemCellData mUpgradeItemCellData = null;
                for (int index = 0; index < mList.Count; index++)
                {
                    mUpgradeItemCellData = mList[index];
                    if (mUpgradeItemCellData != null)
                    {
                        if (mUpgradeItemCellData.State == UPGRADEITEM_STATE.SATISFY)
                        {
                            continue;
                        }
                        else if (mUpgradeItemCellData.State == UPGRADEITEM_STATE.GET_MORE)
                        {
                            strNotice = "UILessRes";
                            return false;
                        }
                        else if (mUpgradeItemCellData.State == UPGRADEITEM_STATE.SPEED_UP)
                        {
                            // A SPEED_UP cell from any other source still returns false, but with
                            // an empty notice.
                            if (mUpgradeItemCellData.FromSouce == eFromSouce.PreBuild)
                            {
                                strNotice = "UIPreBuildNotBuild";
                            }
                            else if (mUpgradeItemCellData.FromSouce == eFromSouce.BuildQueue)
                            {
                                strNotice = "UIBuildQueueBusy";
                            }
                            return false;
                        }
                        else if (mUpgradeItemCellData.State == UPGRADEITEM_STATE.PRE_BUILD)
                        {
                            strNotice = "UIPreBuildNotBuild";
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
