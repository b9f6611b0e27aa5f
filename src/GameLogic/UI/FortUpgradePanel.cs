/*
 * Shows a fort's upgrade state and requests an upgrade or its cancellation. OnShow reads the
 * fort's coordinates, type, level, upgrade end time and owned resources from a VarStore.
 * ShowLevelInfo then starts a countdown if the end time is still ahead, and ShowUpgradeLevel fills
 * the effect list and the cost list from the level config for the current and next level. The
 * action button bubbles an upgrade event after every cost row passes, or a cancel event while the
 * UpGrading flag is set. The UpGrading flag is set by ShowLevelInfo and OnUpgradeTimer. The file
 * also holds the cost-row data and cell classes, plus an alliance list cell that sends guild
 * custom messages.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 据点升级
    /// </summary>
    public class FortUpgradePanel : IPanel
    {
        //等级提升
        public const int CLICK_UPGRADE = 1001;
        //取消升级
        public const int CLICK_CANCELUPGRADE = 1002;

        private Button mClose;
        private CText mNameLevel;
        private CText mNextLevel;
        private CText mDes;
        private LoopScrollRect mLoopScrollRect;//升级花费
        private Button mCButton;
        private CText mNeedTimer;
        private CText mTile;
        private CRawImage mLeftIcon;
        private CText mCButtonText;
        private LoopScrollRect UpgradeEffect;//升级效果

        /// <summary>
        /// Cost rows from the most recent next-level config; bSatisfyConditions reads them, and an
        /// empty list lets the upgrade event through.
        /// </summary>
        private List<ResLoopScrollItemData> mList = new List<ResLoopScrollItemData>();
        /// <summary>
        /// Effect rows keyed by int: InitLevelUpInfo adds keys 0, 1 and 2, and the Show methods
        /// index it with BUILDING_LEVEL_UP_EFFECT values cast to int, which must be present or the
        /// indexer throws.
        /// </summary>
        private Dictionary<int, BuildLevelUpEffect> mLevelUpData = new Dictionary<int, BuildLevelUpEffect>();

        /// <summary>
        /// True while a countdown runs; it decides whether the action button bubbles CLICK_UPGRADE
        /// or CLICK_CANCELUPGRADE.
        /// </summary>
        private bool UpGrading = false;

        private GuidBuildLevelConfSerializer levelConfSerializer;

        /// <summary>
        /// Fetches the serializer on first use and reuses the cached instance afterwards.
        /// </summary>
        private GuidBuildLevelConfSerializer LevelConfSerializer
        {
            get
            {
                if (levelConfSerializer == null)
                {
                    levelConfSerializer = API.Serial.GetSerializer<GuidBuildLevelConfSerializer>();
                }

                return levelConfSerializer;
            }
        }

        /// <summary>
        /// The single timer id for this panel; the timer is destroyed under this id before a new
        /// countdown is created and again on destroy.
        /// </summary>
        private readonly string mStrTimeId = "FortUpgradeTime";
        public FortUpgradePanel() : base("FortUpgradePanel", true)
        {

        }

        /// <summary>
        /// Data-grid coordinates used both for the world build lookup in ShowName and the tile
        /// lookup in GetResIdMaper.
        /// </summary>
        private int nDataX;
        private int nDataY;
        /// <summary>
        /// Building type used with the level to look up configs and to build the title text key.
        /// </summary>
        private int nType;
        //等级
        private int Level;
        /// <summary>
        /// Absolute server timestamp at which the upgrade ends; a value at or before the current
        /// server time means no upgrade is running.
        /// </summary>
        private long Time;
        //资源数据
        Dictionary<int, ResourceInfo> ResDic = new Dictionary<int, ResourceInfo>();

        /// <summary>
        /// 开始
        /// </summary>
        public override void OnStart()
        {
            // Child paths under CanLevel belong to the upgrade area; all references are cached
            // once here.
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mNameLevel = GetChild<CText>("NameLevel");
            mNextLevel = GetChild<CText>("CanLevel/NextLevel");
            mDes = GetChild<CText>("Des");
            UpgradeEffect = GetChild<LoopScrollRect>("CanLevel/UpgradeEffect");
            mLoopScrollRect = GetChild<LoopScrollRect>("CanLevel/LoopScrollRect");
            mCButton = GetChild<Button>("CanLevel/CButton");
            mCButtonText = GetChild<CText>("CanLevel/CButton/Text");
            mNeedTimer = GetChild<CText>("CanLevel/CButton/Timer");
            mTile = GetChild<CText>("Tile");
            mLeftIcon = GetChild<CRawImage>("Left/Icon");
            mCButton.onClick.AddListener(OnClickCButtonHandler);

            // Cell classes must be set before any fill, and InitLevelUpInfo must run before the
            // Show methods index mLevelUpData.
            BindCallBack();

            InitLevelUpInfo();
        }

        private void InitLevelUpInfo()
        {
            // Clearing first keeps Dictionary.Add from throwing on duplicate keys if this runs
            // again.
            mLevelUpData.Clear();

            //据点等级提示
            BuildLevelUpEffect item = new BuildLevelUpEffect();
            // Row 0 is a description row; ShowCurFortInfo fills its PropName from the level
            // description.
            item.IsBuffDes = true;
            mLevelUpData.Add(0, item);

            //驻扎上限
            BuildLevelUpEffect garrisonItem = new BuildLevelUpEffect();
            garrisonItem.PropName = API.Text.GetUIString("UIFortPanel002");
            mLevelUpData.Add(1, garrisonItem);

            //据点坚固度
            BuildLevelUpEffect durabilityItem = new BuildLevelUpEffect();
            durabilityItem.PropName = API.Text.GetUIString("UIFortPanel003");
            mLevelUpData.Add(2, durabilityItem);
        }

        /// <summary>
        /// 操作按钮
        /// </summary>
        private void OnClickCButtonHandler()
        {
            if (!UpGrading)
            {
                string strNotice = string.Empty;
                // strNotice is only written when a check fails, and then holds a text key rather
                // than display text.
                bool bFlag = bSatisfyConditions(ref strNotice);
                if (!bFlag)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString(strNotice), Civilization.Lanuch.SystemText.SystemType.Text, false);
                    return;
                }

                VarStore varStore = VarStore.CreateVarStore();
                // Sends an empty VarStore; whoever owns the panel handles the actual upgrade
                // request.
                DispatchEvent(new BubbleEvent(CLICK_UPGRADE, varStore));
            }
            else
            {
                VarStore varStore = VarStore.CreateVarStore();
                // Cancelling needs no cost check, so it is bubbled directly.
                DispatchEvent(new BubbleEvent(CLICK_CANCELUPGRADE, varStore));
            }
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        private void OnClickCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        //是否可以升级 
        private bool bSatisfyConditions(ref string strNotice)
        {
            // Returns false at the first GET_MORE row; SATISFY rows, null rows and rows in any
            // other state pass. Example: rows [SATISFY, GET_MORE] give false with "UILessRes"; an
            // empty list gives true.
            if (mList != null && mList.Count > 0)
            {
                ResLoopScrollItemData Item = null;
                for (int i = 0; i < mList.Count; i++)
                {
                    Item = mList[i];
                    if (Item != null)
                    {
                        if (Item.State == UPGRADEITEM_STATE.SATISFY)
                        {
                            continue;
                        }
                        else if (Item.State == UPGRADEITEM_STATE.GET_MORE)
                        {
                            strNotice = "UILessRes";
                            return false;
                        }
                    }
                }
            }


            return true;
        }

        private void BindCallBack()
        {
            if (UpgradeEffect != null)
            {
                // Effect rows use BuildLevelUpEffectCell and cost rows use ResLoopScroll cells.
                UpgradeEffect.SetCellClass<BuildLevelUpEffectCell>();
            }

            if (mLoopScrollRect != null)
            {
                mLoopScrollRect.SetCellClass<ResLoopScroll>();
                mLoopScrollRect.SelectedIndex = 0;
            }
        }
        private void UnBindCallBack()
        {
            // Clears cells and drops both references; the Show methods then skip their scroll-rect
            // blocks through their null checks.
            if (mLoopScrollRect != null)
            {
                mLoopScrollRect.ClearCells(false);
                mLoopScrollRect = null;
            }

            if (UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells(false);
                UpgradeEffect = null;
            }
        }

        private void ShowLevelInfo(long time, int nLevel, int type)
        {
            // Removing the old countdown first keeps a reshow with a new end time from leaving two
            // timers under one id.
            if (Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Helper.Timer.DestroyTimer(mStrTimeId);
            }

            // Converts the absolute end time into remaining seconds. Example: end 1000, server
            // time 940 gives 60, so UpGrading becomes true and the label reads 00:01:00.
            time -= API.GameTime.GetServerTimestamp;
            if (time > 0)
            {
                UpGrading = true;
                if (mCButtonText != null)
                {
                    mCButtonText.text = API.Text.GetUIString("BuildDetail004");
                }
                if (mNeedTimer != null)
                {
                    // Formats the remaining seconds as total hours, minutes and seconds, so spans
                    // of a day or more show their full hour count.
                    TimeSpan temp = TimeSpan.FromSeconds(time);
                    // Example: 90061 seconds gives TotalHours of about 25.02, truncated to 25, so
                    // the label reads 25:01:01.
                    mNeedTimer.text = API.StringHelper.StringBuilder(((long)temp.TotalHours).ToString("00"), ":", temp.Minutes.ToString("00"), ":", temp.Seconds.ToString("00"));

                    // The countdown runs for the remaining seconds and calls OnUpgradeTimer on
                    // each tick; it is only created when the timer label exists.
                    Helper.Timer.CreateCountTimer(mStrTimeId, time, OnUpgradeTimer, null, false);
                }
            }
            else
            {
                // The end time has passed, so the button returns to its upgrade caption; the timer
                // label is not cleared here.
                UpGrading = false;
                if (mCButtonText != null)
                {
                    mCButtonText.text = API.Text.GetUIString("UIBuildFunc02");
                }
            }

            // ShowUpgradeLevel reads the nType field, not the type parameter; OnShow passes the
            // same value for both.
            ShowUpgradeLevel(nLevel);
        }

        private void ShowUpgradeLevel(int nLevel)
        {
            // Without a current-level config, a warning is logged and the whole display keeps its
            // previous content.
            GuidBuildLevelConfInfo curConfig = LevelConfSerializer.GetGuidBuildLevelConfInfo(nType, nLevel);
            if (curConfig == null)
            {
                LogHelper.LogWarning("FortConfigInfo is NULL at FortUpgradePanel.ShowUpgradeLevel() Level = " + nLevel + ",type = " + nType);
                return;
            }
            ShowCurFortInfo(curConfig);

            // At the top level this lookup can return null, in which case ShowNextFortInfo changes
            // nothing.
            GuidBuildLevelConfInfo nextConfig = LevelConfSerializer.GetGuidBuildLevelConfInfo(nType, nLevel + 1);

            ShowNextFortInfo(nextConfig);

            //据点等级
            if (mLevelUpData != null && UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells(false);

                List<BuildLevelUpEffect> temp = new List<BuildLevelUpEffect>();
                foreach (KeyValuePair<int, BuildLevelUpEffect> key in mLevelUpData)
                {
                    // Rows whose current and next values are both the string "0" are hidden, for
                    // example a garrison capacity of 0 at both levels.
                    if (key.Value.Current == "0" && key.Value.Next == "0")
                    {
                        continue;
                    }
                    temp.Add(key.Value);
                }

                // The filtered rows are copied into an ArrayList and the list is redrawn from
                // index 0.
                UpgradeEffect.SetObjectsToFill(new System.Collections.ArrayList(temp));
                UpgradeEffect.RefillCells(0);
            }

            ShowName();
        }

        private void ShowName()
        {
            // The casts keep only the low 16 bits, so coordinates are expected to lie within 0 to
            // 65535.
            WorldBuildInfo info = WorldMapManager.Instance.WorldBuild.GetBuildInfo((UInt16)nDataX, (UInt16)nDataY);
            if(info != null && mNameLevel != null)
            {
                // Uses the Level field set in OnShow together with the build's name from the world
                // map.
                mNameLevel.text = API.Text.GetUIString("ui_landinfo_cityname", info.Name, Level);
            }

            // The title key is "GuildBuilding_" followed by the type, for example
            // "GuildBuilding_3" for type 3.
            mTile.text = API.Text.GetUIString(API.StringHelper.StringBuilder("GuildBuilding_", nType));
        }

        private void ShowNextFortInfo(GuidBuildLevelConfInfo info)
        {
            if (info != null)
            {
                //据点等级
                if (mLevelUpData != null)
                {
                    //驻扎上限
                    mLevelUpData[(int)BUILDING_LEVEL_UP_EFFECT.StationedCapacity].Next = info.ArmyCapa.ToString();
                    //坚固度上限
                    mLevelUpData[(int)BUILDING_LEVEL_UP_EFFECT.Hardness].Next = info.MaxDur.ToString();
                }
                //消耗的资源

                List<ResLoopScrollItemData> Temp = new List<ResLoopScrollItemData>();
                // Cost rows are made only for items that appear in ResDic and have a positive
                // amount. Example: item 2 costing 500 with ResDic[2].lNum of 300 becomes a
                // GET_MORE row showing 500/ and a red 300.
                if (ResDic != null && ResDic.Count > 0 && info.ConsTab.Count > 0)
                {
                    II_ItemInfo data = null;
                    for (int i = 0; i < info.ConsTab.Count; i++)
                    {
                        data = info.ConsTab[i];
                        // ResDic can be null when the cast in OnShow fails; the guard above covers
                        // that case.
                        if (data != null && ResDic.ContainsKey(data.ItemName) && data.ItemVaule > 0)
                        {
                            ResLoopScrollItemData mNext = new ResLoopScrollItemData();
                            mNext.SetResCellData(data.ItemName, data.ItemVaule, ResDic[data.ItemName].lNum);

                            Temp.Add(mNext);
                        }
                        continue;
                    }
                }

                //进化时代
                if (info.EraLimit != null)
                {
                    // The era requirement row is appended after all cost rows, so it is always the
                    // last row.
                    ResLoopScrollItemData mItemData = new ResLoopScrollItemData();
                    mItemData.SetEraLimt(info.EraLimit.ItemName);
                    Temp.Add(mItemData);
                }

                // Replaced whole, so bSatisfyConditions sees exactly the rows shown in the list.
                mList = Temp;

                if (mLoopScrollRect != null)
                {
                    mLoopScrollRect.ClearCells(false);
                    mLoopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(Temp));
                    mLoopScrollRect.RefillCells(0);
                }
            }
        }

        /// <summary>
        /// The caller passes only a non-null config; this fills the current values, the tips row,
        /// the icon and the description.
        /// </summary>
        private void ShowCurFortInfo(GuidBuildLevelConfInfo info)
        {

            //据点等级
            if (mLevelUpData != null)
            {
                //驻扎上限
                mLevelUpData[(int)BUILDING_LEVEL_UP_EFFECT.StationedCapacity].Current = info.ArmyCapa.ToString();
                //坚固度上限
                mLevelUpData[(int)BUILDING_LEVEL_UP_EFFECT.Hardness].Current = info.MaxDur.ToString();
            }

            //刷新等级信息
            if (!string.IsNullOrEmpty(info.LevelDesc))
            {
                // Re-adds the tips row if a previous level without a description removed it.
                if (!mLevelUpData.ContainsKey((int)BUILDING_LEVEL_UP_EFFECT.LevelTips))
                {
                    BuildLevelUpEffect tips = new BuildLevelUpEffect();
                    tips.IsBuffDes = true;
                    mLevelUpData.Add((int)BUILDING_LEVEL_UP_EFFECT.LevelTips, tips);
                }
                mLevelUpData[(int)BUILDING_LEVEL_UP_EFFECT.LevelTips].PropName = API.Text.GetUIString(info.LevelDesc);
            }
            else
            {
                // With no level description the tips row is removed from the dictionary; it is
                // added back when a later level has a description.
                mLevelUpData.Remove((int)BUILDING_LEVEL_UP_EFFECT.LevelTips);
            }

            //刷新据点图标
            ResIDMaperPair resIDPair = GetResIdMaper(info.CityType);
            // The icon is only replaced when a prefab pair is found; otherwise the previous
            // texture stays.
            if (resIDPair != null)
            {
                // Loads the pair's prefab as a UIAtlas and shows its texture.
                UIAtlas mAtlas = Helper.Asset.LoadAsset<UIAtlas>(resIDPair.PrefabPath, null);
                if (mAtlas != null)
                {
                    mLeftIcon.texture = mAtlas.texture;
                }
            }

            // LevelText is a text key resolved here into the description.
            mDes.text = API.Text.GetUIString(info.LevelText);
        }

        private ResIDMaperPair GetResIdMaper(int cityType)
        {
            //获取本地据点
            Tile curTile = WorldMapManager.Instance.GetTileByDataCoord(nDataX, nDataY);
            // GetResIdMaper returns null if the tile, the first TileMap or the TileMap list is
            // missing.
            if (curTile == null)
            {
                return null;
            }

            if (TileMap.list.Count < 1)
            {
                return null;
            }
            //获取地图根物体
            TileMap datatile = TileMap.list[0];
            if (datatile == null)
            {
                return null;
            }
            //获取已加载地图
            int areaID = datatile.GetRegionClass().GetAreaParent(curTile.area.index);

            //获取升级后显示名字资源
            uint cbuildid = (uint)(BUILD_BUILDING_TYPE_ID.BUILD_BUILDING_TYPE_COMMON * 10000 + cityType);
            //合成生成
            uint originType = API.MapTools.GetCombinResID(cbuildid, 1, 0);

            //通过区域号和实体ID查找指定预设
            ResIDMaperPair resIDPair = ResIDMaper.Get().GetResoucePairWithSubReginID(originType, areaID, 0);

            // The pair comes from the tile's parent area and a building id made from the common
            // building type times 10000 plus cityType, which is then combined through
            // GetCombinResID.
            return resIDPair;
        }

        /// <summary>
        /// 升级倒计时
        /// </summary>
        /// <param name="iCount"></param>
        /// <param name="varStore"></param>
        private void OnUpgradeTimer(int iCount, VarStore varStore)
        {
            // At zero the countdown ends: the timer label is cleared, the button caption is
            // restored and the timer is destroyed. The level display is not refreshed here.
            if (iCount <= 0)
            {
                UpGrading = false;
                //等级提升
                if (mNeedTimer != null)
                {
                    mNeedTimer.text = string.Empty;
                }
                if (mCButtonText != null)
                {
                    mCButtonText.text = API.Text.GetUIString("UIBuildFunc02");
                }
                Helper.Timer.DestroyTimer(mStrTimeId);

            }
           else
            {
                // Each tick sets the flag again and rewrites the label in the same
                // hours:minutes:seconds format as ShowLevelInfo.
                UpGrading = true;
                if (mNeedTimer != null)
                {
                    TimeSpan temp = TimeSpan.FromSeconds(iCount);
                    mNeedTimer.text = API.StringHelper.StringBuilder(((long)temp.TotalHours).ToString("00"), ":", temp.Minutes.ToString("00"), ":", temp.Seconds.ToString("00"));
                }
            }
        }


        /// <summary>
        /// 显示模板
        /// </summary>
        /// <param name="varStore"></param>
        public override void OnShow(VarStore varStore = null)
        {
            // base.OnShow is called without the store; the store is read here instead.
            base.OnShow();

            // A null or empty store leaves the previous fields and display unchanged.
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Rewinds the store, then reads in a fixed order that the sender must match: x, y,
                // type, level as ints, the end time as an int64, then the resource dictionary.
                varStore.Position = 0;
                nDataX = varStore.GetInt();
                nDataY = varStore.GetInt();
                nType = varStore.GetInt();
                Level = varStore.GetInt();
                Time = varStore.GetInt64();
                // The as cast gives null if the object is of another type; ShowNextFortInfo guards
                // against that.
                ResDic = varStore.GetObject() as Dictionary<int, ResourceInfo>;
                ShowLevelInfo(Time, Level, nType);
            }
        }

        /// <summary>
        /// 隐藏模板
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Removing the countdown here stops OnUpgradeTimer from being driven after the panel
            // is destroyed.
            if (Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Helper.Timer.DestroyTimer(mStrTimeId);
            }
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

    }


    /// <summary>
    /// 装配子项数据
    /// </summary>
    public class ResItemData
    {
        /// <summary>
        /// 物品数量
        /// </summary>
        public int nNum;
        /// <summary>
        /// 物品类型
        /// </summary>
        public int nType;

        public ResItemData()
        {

        }

        /// <summary>
        /// The first argument is stored as the item type and the second as the count.
        /// </summary>
        public ResItemData(int itemName, int itemVaule)
        {
            nType = itemName;
            nNum = itemVaule;
        }
    }


    /// <summary>
    /// 当前等级信息
    /// </summary>
    public class ResLoopScrollItemData
    {
        public ResLoopScrollItemData()
        {

        }

        /// <summary>
        /// Stays at its default until SetResCellData or SetEraLimt assigns it.
        /// </summary>
        public UPGRADEITEM_STATE State { get; private set; }
        public string strIconName { get; private set; }
        public string strName { get; private set; }

        public string mCondition { get; private set; }

        /// <summary>
        /// True only for the era row; the ResLoopScroll cell uses it to choose which icon to show.
        /// </summary>
        public bool IsBuild { get; private set; }

        /// <summary>
        /// 据点升级消耗的资源
        /// </summary>
        /// <param name="mResType"></param>
        /// <param name="mNum"></param>
        /// <param name="mHasCount"></param>
        public void SetResCellData(int mResType, long mNum, long mHasCount)
        {
            // The icon and name keys are built by appending the resource type, for example
            // "UIResTypeIcon2" for type 2.
            strIconName = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", mResType));
            strName = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResType", mResType));

            // Holding exactly the needed amount counts as satisfied; for example, needing 500 and
            // having 500 gives SATISFY.
            if (mHasCount >= mNum)
            {
                State = UPGRADEITEM_STATE.SATISFY;
                mCondition = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(mNum, false), "/", API.Tools.CurrencyToString(mHasCount, false));
            }
            else
            {
                State = UPGRADEITEM_STATE.GET_MORE;
                // The owned amount is wrapped in a red rich-text color tag and followed by the
                // not-enough text.
                mCondition = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(mNum, false), "/" , "<color=#FF0000>" , API.Tools.CurrencyToString(mHasCount, false) , "</color>" , API.Text.GetUIString("UIResNotEnough"));
            }
            IsBuild = false;
        }

        /// <summary>
        /// 进化时代限制
        /// </summary>
        /// <param name="limtEra"></param>
        public void SetEraLimt(int limtEra)
        {
            strIconName = API.Text.GetUIString("UIResTypeshidaiIcon");
            strName = string.Empty;
            // If the world trend service is not running, State and mCondition keep their previous
            // or default values.
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {

                WorldTrendDataService world = API.DataService.Get<WorldTrendDataService>();
                if (world != null)
                {
                    // Reaching the required era counts as satisfied, for example a current age of
                    // 3 against a limit of 3.
                    if ((int)world.CurAgeId >= limtEra)
                    {
                        State = UPGRADEITEM_STATE.SATISFY;
                        mCondition = world.GetTrendName(limtEra);
                    }
                    else
                    {
                        State = UPGRADEITEM_STATE.GET_MORE;
                        mCondition = API.StringHelper.SetColor(world.GetTrendName(limtEra), "FF0000");
                    }
                }
            }

            IsBuild = true;
        }
    }

    /// <summary>
    /// 物品消耗子项
    /// </summary>
    public class ResLoopScrollItem : ScrollCellBase
    {
        private Civilization.Lanuch.Serializer.ResourcesIconSerializer mResources;

        private Civilization.Lanuch.Serializer.ResourcesIconSerializer resources
        {
            get
            {
                // Fetches the icon serializer on first use and caches it until Destroy clears it.
                if (mResources == null)
                {
                    mResources = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.ResourcesIconSerializer>();
                }

                return mResources;
            }
        }

        public ResLoopScrollItem()
        {

        }

        private CText mTextNum;
        private CImage mImage;

        public override void Init()
        {
            mTextNum = GetChild<CText>("txtNum");
            mImage = GetChild<CImage>("imgResIcon");
        }

        public override void Destroy()
        {
            mTextNum = null;
            mImage = null;
            mResources = null;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // Only ResItemData is accepted; any other value is logged and the cell is left
            // unchanged.
            ResItemData mItemData = value as ResItemData;
            if (mItemData == null)
            {
                LogHelper.LogError("ResItem is NULL at ResLoopScrollItem.SetData()");
                return;
            }

            if (mImage != null)
            {
                // The sprite name comes from the resource type through the icon serializer.
                mImage.ChangeSprite(resources.GetResSpriteName(mItemData.nType));
            }

            if (mTextNum != null)
            {
                mTextNum.text = mItemData.nNum.ToString();
            }
        }
    }

    /// <summary>
    /// 物品消耗
    /// </summary>
    public class ResLoopScroll : ScrollCellBase
    {
        /// <summary>
        /// 点击
        /// </summary>
        public const int UpgradeItemClick = 1001;

        public ResLoopScroll()
        {

        }

        private CImage mResIcon;
        private CText mText;
        private CImage mState;
        private Button mButton;
        private CText mButtonText;
        private CImage mBuildIcon;


        public override void Init()
        {
            mResIcon = GetChild<CImage>("ResIcon");
            mText = GetChild<CText>("Text");
            mState = GetChild<CImage>("State");
            mButton = GetChild<Button>("CButton");
            // The listener is removed again in Destroy.
            mButton.onClick.AddListener(OnClickItem);
            mButtonText = GetChild<CText>("CButton/Text");
            mBuildIcon = GetChild<CImage>("BuildIcon");
         
        }

        /// <summary>
        /// Marks the cell as selected and bubbles its data object with id 1001, the same number as
        /// FortUpgradePanel.CLICK_UPGRADE.
        /// </summary>
        private void OnClickItem()
        {
            //锁定
            Selected = true;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(m_data);
            BubbleEvent requestEvent = new BubbleEvent(UpgradeItemClick, varStore);
            DispatchEvent(requestEvent);
        }

        public override void Destroy()
        {
            mResIcon = null;
            mText = null;
            mState = null;
            mButtonText = null;
            mButton.onClick.RemoveListener(OnClickItem);
            mButton = null;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // This direct cast throws for a value of another type, while null passes through the
            // cast.
            ResLoopScrollItemData mData = (ResLoopScrollItemData)value;

            if (mData != null)
            {
                // Era rows show the build icon and skip the sprite change; resource rows show
                // their resource icon.
                mResIcon.gameObject.SetActive(!mData.IsBuild);
                mBuildIcon.gameObject.SetActive(mData.IsBuild);
                if (!mData.IsBuild)
                {
                    mResIcon.ChangeSprite(mData.strIconName);
                }
            }

            mText.text = mData.mCondition;
            // The state image is greyed out whenever the row is not satisfied.
            mState.SetGray(mData.State != UPGRADEITEM_STATE.SATISFY);

            // The button stays hidden in both cases; only GET_MORE also sets its caption.
            switch (mData.State)
            {
                case UPGRADEITEM_STATE.GET_MORE:
                    {
                        mButton.gameObject.SetActive(false);
                        mButtonText.text = API.Text.GetUIString("UIGetMore");
                    }
                    break;
                default:
                    {
                        mButton.gameObject.SetActive(false);
                    }
                    break;
            }

        }
    }

    /// <summary>
    /// 同盟加入
    /// </summary>
    public class JoinAllianceLoopScrollItem: ScrollCellBase
    {
        private CText lblGuildName;
        private CText lblCaptainName;
        private CText lblCurMember;
        private CText lblGuildLevel;
        private CText lblInfluence;
        private CText lblCondition;
        private Button btnLeader;
        private Button btnDetails;
        private Button btnApply;
        private Button btnCancelApply;
        private CText textApply;
        private CText leaderLvTxt;

        public JoinAllianceLoopScrollItem()
        {

        }
        public override void Init()
        {
            lblGuildName = GetChild<CText>("name");
            lblCaptainName = GetChild<CText>("leader");
            // The leader button and the captain name label use the same child path, "leader".
            btnLeader = GetChild<Button>("leader");
            btnLeader.onClick.AddListener(OnClickLeader);
            lblCurMember = GetChild<CText>("count");
            lblGuildLevel = GetChild<CText>("level");
            lblInfluence = GetChild<CText>("power");
            lblCondition = GetChild<CText>("condition");
            btnDetails = GetChild<Button>("btndetails");
            btnDetails.onClick.AddListener(OnClickDetails);

            btnApply = GetChild<Button>("btnapply");
            btnApply.onClick.AddListener(OnClickApply);
            btnCancelApply = GetChild<Button>("btnCancelApply");
            // The cancel button shares OnClickApply, which chooses apply or cancel from
            // nRequested.
            btnCancelApply.onClick.AddListener(OnClickApply);
            textApply = GetChild<CText>("btnapply/Text");
            leaderLvTxt = GetChild<CText>("leaderLv");

        }

        private void OnClickApply()
        {
            // The role-level gate runs first and applies to both applying and cancelling.
            if(API.Role.Level < mItem.PlayerApplyLv)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_guild_106", mItem.PlayerApplyLv.ToString()), Civilization.Lanuch.SystemText.SystemType.Text, false);
                return;
            }
            VarStore parm = VarStore.CreateVarStore();
            // Operation 4 is sent when a request is already pending and 3 otherwise, followed by
            // the guild name.
            if (mItem.nRequested == 1)
            {
                parm.AddInt(4);
            }
            else
            {
                parm.AddInt(3);
            }
            parm.AddWideStr(mItem.strGuildName);

            //如果申请文明，并且申请的文明与当前文明不相同,提示更换帝国会清掉都城相关内容
            if (mItem.nRequested != 1)
            {
                // A confirmation is shown when the main city's ancient country is the LDY one, the
                // role's own country is not, and the alliance's country is. Otherwise, if the
                // ancient module switch is on and the alliance's country differs from the role's,
                // a confirmation is shown as well. In all other cases the request is sent at once.
                if (API.Role.MainCityAncient == (int)ANCIENT_COUNTRY.ANCIENT_COUNTRY_LDY
                    && API.Role.AncientID != (int)ANCIENT_COUNTRY.ANCIENT_COUNTRY_LDY
                    && mItem.nAncientCountry == (int)ANCIENT_COUNTRY.ANCIENT_COUNTRY_LDY)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIJoinLeague27"), MessageBoxType.OK_CANCEL, OnSureApply, parm);
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT)
                    && mItem.nAncientCountry != (int)ANCIENT_COUNTRY.NONE_COUNTRY//同盟是无国籍同盟，无需判断
                    && API.Role.AncientID != mItem.nAncientCountry
                    )
                {
                    if (mItem.nAncientCountry == (int)ANCIENT_COUNTRY.ANCIENT_COUNTRY_LDY)
                    {
                        string title = API.Text.GetUIString("UIJoinLeague27");
                        API.CommonUI.ShowMsgBox(title, MessageBoxType.OK_CANCEL, OnSureApply, parm);
                    }
                    else
                    {
                        // The country name key is "AncientCountry_" followed by the alliance's
                        // country id.
                        string content = API.Text.GetUIString("UIJoinLeague28", API.Text.GetSysString(API.StringHelper.StringBuilder("AncientCountry_", mItem.nAncientCountry)));
                        API.CommonUI.ShowMsgBox(content, MessageBoxType.OK_CANCEL, OnSureApply, parm);
                    }
                }
                else
                {
                    OnSureApply(parm);
                }
            }
            else //取消申请
            {
                OnSureApply(parm);
            }

        }
        private void OnSureApply(VarStore store)
        {
            // The prepared VarStore is sent as a guild custom message, either directly or from the
            // message box's confirm callback.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, store);
        }

        private void OnClickLeader()
        {
            VarStore parm = VarStore.CreateVarStore();
            // Opens the role info panel as coming from a friend entry, passing the captain name.
            parm.AddInt((int)RoleInfoPanelService.SourceType.FromFriend);
            parm.AddString(mItem.strCaptainName);
            API.UIService.Open<RoleInfoPanelService>(parm);
        }

        private void OnClickDetails()
        {
            VarStore parm = VarStore.CreateVarStore();
            // Operation 43 is sent with the guild name to request the alliance details.
            parm.AddInt(43);
            parm.AddWideStr(mItem.strGuildName);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, parm);
        }

        public override void Destroy()
        {
            base.Destroy();
            lblGuildName = null;
            lblCaptainName = null;
            lblCurMember = null;
            lblGuildLevel = null;
            lblInfluence = null;
            lblCondition = null;
            mItem = null;

            if (btnDetails != null)
            {
                btnDetails.onClick.RemoveListener(OnClickDetails);
                btnDetails = null;
            }
            if (btnApply != null)
            {
                btnApply.onClick.RemoveListener(OnClickApply);
                btnApply = null;
            }

            if (btnLeader != null)
            {
                btnLeader.onClick.RemoveListener(OnClickLeader);
                btnLeader = null;
            }
        }

        private AllianceData mItem;
        public override void SetData(object value)
        {
            base.SetData(value);

            // A value that is not AllianceData leaves the labels unchanged from the previous row.
            mItem = value as AllianceData;

            if (mItem == null)
                return;

            lblGuildName.text = mItem.strGuildName;
            lblCaptainName.text = mItem.strCaptainName;
            // Shows the member count as current/max, for example 12/50.
            lblCurMember.text = API.StringHelper.StringBuilder(mItem.nCurMember, "/", mItem.nMaxMember);
            lblGuildLevel.text = mItem.nGuildLevel.ToString();
            lblInfluence.text = mItem.nInfluence.ToString();
            leaderLvTxt.text = mItem.nLeaderLv.ToString();

            //如果是请求中显示取消请求
            btnCancelApply.gameObject.SetActive(mItem.nRequested == 1);
            // Exactly one of the apply and cancel buttons is visible, depending on whether a
            // request is pending.
            btnApply.gameObject.SetActive(mItem.nRequested != 1);
            // A required level above 0 is shown after the condition label text; otherwise the
            // condition text is left empty.
            if (mItem.PlayerApplyLv > 0)
            {
                lblCondition.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UILordPanel023"), mItem.PlayerApplyLv);
            }
            else
            {
                lblCondition.text = "";
            }
        }

    }
}
