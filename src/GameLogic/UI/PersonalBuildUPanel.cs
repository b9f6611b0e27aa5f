/*
 * Drives a world-map panel for building a new personal structure or upgrading one that already
 * exists. OnShow reads a mode and a tile position from a VarStore, then resolves the building
 * config and fills three loop scroll lists: current effects, next-level effects, and cost or
 * condition rows. The cost rows are built as ResLoopScrollItemData and drawn by the ResLoopScroll
 * cell. Build and upgrade clicks go to listeners as bubble events carrying packed ints, with an
 * optional naming step before a build. While an upgrade runs, a named count timer updates the
 * remaining time until it reaches zero or the panel is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Interface;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Several helpers read mBuildInfo, mBuildLevel and muiType from fields, so each mode branch in
    /// OnShow must set those fields before it calls the Show* helpers.
    /// </summary>
    public class PersonalBuildUPanel : IPanel
    {
        /// <summary>
        /// Event id for the upgrade button. The payload is three ints: a case flag (1 or 2), then
        /// the tile's X and Y.
        /// </summary>
        public const int CLICK_UPGRADE = 1001;
        /// <summary>
        /// Event id for starting a build. The payload is int 0, X, Y, a wide-string name and the
        /// build type, in that order, from both OnClickBuildHandler and OnClickSureBuildHandler.
        /// </summary>
        public const int CLICK_BUILDINGPEROSNAL = 1003;

        #region UI成员
        /// <summary>
        /// Naming sub-dialog under "Sure". It is shown only when the config allows renaming, and
        /// hidden again by its close button.
        /// </summary>
        private GameObject mSureObj;
        private CText mSureLabel;
        private CInputField mSureName;
        private Button mSureBtn;
        private Button mSureCls;

        private Button mClose;       // 关闭按钮
        protected Button mMaskBtn;   // 改为掩罩关闭
        private CText mNameLevel;    // 名称或等级
        private CText mNextLevel;    // 升级至几级
        private CText mMaxLevelTxt;  // 已达最高等级
        private CText mTipsTxt;      // 升级中(时间)
        private GameObject mCanLevelObj;// 可升级显示的部分
        private Button mUpgradeBtn;  // 升级按钮
        private Button mBuildBtn;    // 建造按钮
        private CText mNeedTimer;    // 时间
        private CText mTile;         // 标题
        private CRawImage mLeftIcon; // 左侧icon
        private CText mUpgradeBtnText; //升级按钮文本
        private CText mDescTxt; //新建时的描述
        private CText mUpgradeEffeTitle; //升级显示预计增加标题
        private CText mUpgradeCondTitle; //升级花费标题
        private LoopScrollRect effectScroll;
        private LoopScrollRect mCondScrollRect;  // 升级所需资源
        private LoopScrollRect upgradeEffectScroll; // 升级后资源增加
        #endregion
        #region cache值
        /// <summary>
        /// Backing field for PersonalBuildSer. It stays null until the first read.
        /// </summary>
        private DPersonalBuildInfoSer levelConfSerializer; //个人建造配置读取缓存 
        /// <summary>
        /// Set by ShowUpgradeLvInfo and by each timer tick. It decides which case flag
        /// OnClickUpgradeHandler sends.
        /// </summary>
        private bool UpGrading; // 是否正在升级 
        /// <summary>
        /// Region id read from the VarStore in OnShow. Upgrade mode converts it to a province id
        /// before the land-type lookup.
        /// </summary>
        private int mnRegionID; //采集时的地块的RegionID
        private int mPosX; //显示的坐标X
        private int mPosY; //显示的坐标Y
        private int mnResType; //建筑类型
        private int mnResLv; //建筑当前等级
        private int mBuildType; //建筑类型
        /// <summary>
        /// Config entry for the selected build type, from PersonalBuildSer.GetBuildConfig.
        /// mCurrentLvInfo, mNextLvInfo, the effect lists and the cost list all read it.
        /// </summary>
        private DPersonalBuildInfo mBuildInfo; //当前选中的建筑物信息（建造中的为建造目标）
        /// <summary>
        /// Config name key saved when a build starts. The naming dialog sends it unchanged unless
        /// the player edits the name.
        /// </summary>
        private string mBuildNativeName;
        /// <summary>
        /// Rows checked by bSatisfyConditions. Nothing in this class adds to it; ShowCondScroll
        /// builds its own local list.
        /// </summary>
        private List<ResLoopScrollItemData> mList = new List<ResLoopScrollItemData>();
        private int mBuildLevel; //当前建筑物的等级
        /// <summary>
        /// These three land flags come from SetRegionValue. ShowCondScroll uses them to decide
        /// which castle-level requirement to apply.
        /// </summary>
        private bool mIsNewLand; //是否是新大陆 
        private bool mIsCivLand; //是否是混沌区  
        private bool mIsGuildFightInTreasureMode; //是否是军团驱逐赛中的宝藏模式
        /// <summary>
        /// Panel mode read first from the OnShow VarStore. It switches names, descriptions,
        /// buttons, tip texts and the max-level check.
        /// </summary>
        private PersonalBuildUPanelSvr.UIType muiType;
        private long Time;
        /// <summary>
        /// Timer key shared by create, exists-check and destroy calls. This way there is at most
        /// one countdown per panel under this name.
        /// </summary>
        private readonly string mStrTimeId = "FortUpgradeTime";
        #endregion
        #region 构造函数   
        public PersonalBuildUPanel()
            : base("PersonalBuildUPanel", true)
        { }
        #endregion
        #region 私有属性
        /// <summary>
        /// Loads the personal-build XML serializer on first use and reuses the cached instance
        /// after that.
        /// </summary>
        private Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfoSer PersonalBuildSer
        {
            get
            {
                if (levelConfSerializer == null)
                {
                    levelConfSerializer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
                }

                return levelConfSerializer;
            }
        }
        /// <summary>
        /// Config for the current level. It is null when the building has level 0 (not yet built,
        /// or shown as level 0) or when no config was found.
        /// </summary>
        private Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfo.LvInfo mCurrentLvInfo { get { if (mBuildLevel == 0) { return null; } if (mBuildInfo == null) { return null; } return mBuildInfo.GetLvInfo(mBuildLevel); } }
        /// <summary>
        /// Config for the level the player would reach. At level 0 this is the config's minimum
        /// build level; otherwise it is level + 1, so level 3 reads level 4. At level 0 this reads
        /// mBuildInfo before checking it for null.
        /// </summary>
        private Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfo.LvInfo mNextLvInfo { get { if (mBuildLevel == 0) { return mBuildInfo.GetLvInfo(mBuildInfo.GetBuildMinLv()); } if (mBuildInfo == null) { return null; } return mBuildInfo.GetLvInfo(mBuildLevel + 1); } }
        #endregion
        #region IPanel 回调函数
        /// <summary>
        /// Looks up every child widget by its hierarchy path and wires the button listeners.
        /// BindCallBack runs last because it needs the scroll rects found here.
        /// </summary>
        public override void OnStart()
        {
            //界面Obj绑定
            mClose = this.GetChild<Button>("BackGround/Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mMaskBtn = this.GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);

            mCanLevelObj = GetChild("CanLevel");
            mTipsTxt = this.GetChild<CText>("CanLevel/Tips");
            mMaxLevelTxt = this.GetChild<CText>("MaxLevel");
            mNameLevel = this.GetChild<CText>("Left/ImgNameBg/NameLevel");
            mNextLevel = this.GetChild<CText>("CanLevel/NextLevel");
            mDescTxt = this.GetChild<CText>("Left/imgDesTitle/Desc");
            effectScroll = this.GetChild<LoopScrollRect>("Left/imgDesTitle/EffectScroll");
            upgradeEffectScroll = this.GetChild<LoopScrollRect>("CanLevel/UpgradeEffect");
            mCondScrollRect = this.GetChild<LoopScrollRect>("CanLevel/LoopScrollRect");
            mUpgradeBtn = this.GetChild<Button>("CanLevel/UpgradeBtn");
            mUpgradeBtn.onClick.AddListener(OnClickUpgradeHandler);

            mBuildBtn = this.GetChild<Button>("CanLevel/BuildBtn");
            mBuildBtn.onClick.AddListener(OnClickBuildHandler);
            mUpgradeBtnText = this.GetChild<CText>("CanLevel/UpgradeBtn/Text");
            mNeedTimer = this.GetChild<CText>("CanLevel/CButton/Timer");
            mTile = this.GetChild<CText>("BackGround/Tile");
            mLeftIcon = this.GetChild<CRawImage>("Left/Icon");
            mUpgradeEffeTitle = this.GetChild<CText>("CanLevel/imgLine/NextLevel");
            mUpgradeCondTitle = this.GetChild<CText>("CanLevel/imgUpgradeLine/txtUpgrade");

            // sure build
            mSureObj = GetChild("Sure");
            mSureLabel = this.GetChild<CText>("Sure/lbl");
            mSureName = this.GetChild<CInputField>("Sure/name");
            mSureBtn = this.GetChild<Button>("Sure/Sure");
            mSureBtn.onClick.AddListener(OnClickSureBuildHandler);
            mSureCls = this.GetChild<Button>("Sure/BtnClose");
            mSureCls.onClick.AddListener(OnCloseSureHandler);

            //ScrollRect回调绑定
            BindCallBack();
        }

        /// <summary>
        /// 回调绑定
        /// </summary>
        private void BindCallBack()
        {
            // Tells each loop scroll which cell class to create: effect cells for the two effect
            // lists and ResLoopScroll for the cost list.
            if (null != effectScroll) { effectScroll.SetCellClass<BuildEffectCell>(); }
            if (null != upgradeEffectScroll) { upgradeEffectScroll.SetCellClass<BuildLevelUpEffectCell>(); }
            if (mCondScrollRect != null) { mCondScrollRect.SetCellClass<ResLoopScroll>(); mCondScrollRect.SelectedIndex = 0; }
        }

        /// <summary>
        ///  回调反绑定
        /// </summary>
        private void UnBindCallBack()
        {
            // Called from OnDestroy. It clears the scroll cells, removes button listeners and
            // drops the references so the panel no longer holds them.
            if (null != effectScroll) { effectScroll.ClearCells(false); effectScroll = null; }
            if (mCondScrollRect != null) { mCondScrollRect.ClearCells(false); mCondScrollRect = null; }
            if (upgradeEffectScroll != null) { upgradeEffectScroll.ClearCells(false); upgradeEffectScroll = null; }
            if (mUpgradeBtn != null) { mUpgradeBtn.onClick.RemoveListener(OnClickUpgradeHandler); mUpgradeBtn = null; }
            if (mBuildBtn != null) { mBuildBtn.onClick.RemoveListener(OnClickBuildHandler); mBuildBtn = null; }
            if (mSureBtn != null) { mSureBtn.onClick.RemoveListener(OnClickSureBuildHandler); mSureBtn = null; }
            if (mSureCls != null) { mSureCls.onClick.RemoveListener(OnClickSureBuildHandler); mSureCls = null; }
        }

        #region 按钮回调
        /// <summary>
        /// 升级按钮点击回调函数
        /// </summary>
        private void OnClickUpgradeHandler()
        {
            // When no upgrade is running, the cost check must pass before case flag 1 is sent;
            // otherwise a system text shows the notice key. While an upgrade is running, flag 2 is
            // sent with no check. Both go out as CLICK_UPGRADE with the tile position.
            if (UpGrading == false)
            {
                string notice = string.Empty;
                bool bsatisfy = bSatisfyConditions(ref notice);
                if (bsatisfy == false)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString(notice), Civilization.Lanuch.SystemText.SystemType.Text, false);
                }
                else
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(1);
                    store.AddInt(mPosX);
                    store.AddInt(mPosY);
                    DispatchEvent(new BubbleEvent(CLICK_UPGRADE, store));
                }
            }
            else
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(2);
                store.AddInt(mPosX);
                store.AddInt(mPosY);
                DispatchEvent(new BubbleEvent(CLICK_UPGRADE, store));
            }
        }

        /// <summary>
        /// 开始建造ui回调
        /// </summary>
        private void OnClickBuildHandler()
        {
            // Checks the costs first. If renaming is not allowed, it dispatches the build request
            // at once with the config name key and closes the panel. Otherwise it opens the naming
            // dialog, filled with the localized name, and the request is sent later from
            // OnClickSureBuildHandler.
            if (mBuildInfo == null)
            {
                return;
            }
            string notice = string.Empty;
            bool bsatisfy = bSatisfyConditions(ref notice);
            if (bsatisfy == false)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString(notice), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }
            else
            {
                mBuildNativeName = mBuildInfo.Name;
                if (mBuildInfo.CanChangeName != 1)
                {
                    // 联盟建筑：在这里启动建造流程
                    VarStore VarStoreData = VarStore.CreateVarStore();
                    VarStoreData.AddInt(0); //首次需要确认是否属于新建筑建设
                    VarStoreData.AddInt(mPosX);
                    VarStoreData.AddInt(mPosY);
                    VarStoreData.AddWideStr(mBuildNativeName); //必须带入默认名称
                    VarStoreData.AddInt(mBuildType);

                    DispatchEvent(new UIEvent(CLICK_BUILDINGPEROSNAL, VarStoreData));
                    DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
                }
                else
                {
                    // 显示取名界面
                    string name = string.Empty;
                    if (mBuildInfo != null)
                    {
                        name = API.Text.GetUIString(mBuildInfo.Name);
                    }
                    mSureObj.SetActive(true);
                    mSureLabel.text = API.Text.GetUIString("AllianceBuildPanel5", name);
                    mSureName.text = name;
                }
            }
        }
        /// <summary>
        /// Rejects an empty name and names with filtered words, using message boxes. The saved
        /// config key is sent when ProcessBuildName of that key equals the typed text; any other
        /// text is sent as typed. Then it dispatches the same build payload as OnClickBuildHandler
        /// and closes the panel.
        /// </summary>
        private void OnClickSureBuildHandler()
        {
            // 联盟取名
            if (string.IsNullOrEmpty(mSureName.text))
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceBuildPanel10"));
                return;
            }
            if (API.mFilterManager.IsContainFilterWords(mSureName.text))
            {
                API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode21109"));
                return;
            }
            string name = mBuildNativeName;
            if (API.ChatDataTool.ProcessBuildName(name) != mSureName.text)
            {
                name = mSureName.text;
            }
            // 联盟建筑：在这里启动建造流程
            VarStore VarStoreData = VarStore.CreateVarStore();
            VarStoreData.AddInt(0); //首次需要确认是否属于新建筑建设
            VarStoreData.AddInt(mPosX);
            VarStoreData.AddInt(mPosY);
            VarStoreData.AddWideStr(name); //必须带入默认名称
            VarStoreData.AddInt(mBuildType);

            DispatchEvent(new UIEvent(CLICK_BUILDINGPEROSNAL, VarStoreData));
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Hides only the naming dialog. The main panel and its data stay as they were.
        /// </summary>
        private void OnCloseSureHandler()
        {
            mSureObj.SetActive(false);
        }
        /// <summary>
        /// 关闭界面回调函数
        /// </summary>
        private void OnClickCloseHandler()
        {
            // Bubbles a close request to the panel's owner; this panel does not hide itself.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 判断UI显示的消耗是否足够
        /// </summary>
        private bool bSatisfyConditions(ref string strNotice)
        {
            // Returns false and sets the notice to "UILessRes" at the first row in state GET_MORE.
            // Null rows and all other states are skipped. An empty or null list counts as
            // satisfied.
            if (mList != null && mList.Count > 0)
            {
                ResLoopScrollItemData cell = null;
                for (int i = 0; i < mList.Count; ++i)
                {
                    cell = mList[i];
                    if (cell != null)
                    {
                        if (cell.State == UPGRADEITEM_STATE.GET_MORE)
                        {
                            strNotice = "UILessRes";
                            return false;
                        }
                        else if (cell.State == UPGRADEITEM_STATE.SATISFY)
                        {
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            return true;
        }
        #endregion
        #region ui更新函数
        /// <summary>
        /// UI表现（新建）
        /// </summary>
        /// <param name="gridLv"></param>
        private void ShowNewBuildInfo(int gridLv)
        {
            // Example: gridLv 3 gives level 0, so mCurrentLvInfo is null and the name, texture and
            // costs come from the minimum-level config. gridLv 8 shows level 8 and reads level 9
            // as the next level.
            if (gridLv > 5) // 低于城镇化等级则等级显示为0，避免显示超级列表中配置的 城镇化阶段
            {
                mBuildLevel = gridLv;
            }
            else { mBuildLevel = 0; }

            //通用部分
            ShowNameAndDesc();
            // Name and description come first, then the icon, then the next-level effects and
            // costs. All of them read the mBuildLevel set above.
            ShowTexture();
            ShowEffectScroll();
            ShowCondScroll();
        }
        /// <summary>
        /// UI表现（升级）
        /// </summary>
        /// <param name="finshUpgradeTime"></param>
        /// <param name="currentLv"></param>
        private void ShowUpgradeLvInfo(long finshUpgradeTime, int currentLv)
        {
            // Removes any earlier countdown so that a panel shown again never runs two timers
            // under the same key.
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mStrTimeId);
            }

            // Remaining seconds are the finish timestamp minus the server time. Example: finish
            // 1000 and server time 400 give 600, shown as 00:10:00. Zero or a past time means
            // idle.
            long lLessSec = finshUpgradeTime - API.GameTime.GetServerTimestamp;
            if (lLessSec > 0)
            {
                UpGrading = true;
                if (mUpgradeBtnText != null)
                {
                    mUpgradeBtnText.text = API.Text.GetUIString("BuildDetail004");
                }
                if (mTipsTxt != null)
                {
                    // The seconds are added to a zero DateTime so they can be printed as HH:mm:ss.
                    // For example, 3725 seconds shows as 01:02:05.
                    DateTime dt = new DateTime();
                    dt = dt.AddSeconds(lLessSec);
                    mTipsTxt.gameObject.SetActive(true);
                    mTipsTxt.text = API.StringHelper.StringBuilder(dt.Hour.ToString("00")
                        , ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));
                    // The countdown is created only inside the mTipsTxt check. OnUpgradeTimer then
                    // keeps UpGrading and the tip text updated from each tick.
                    Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mStrTimeId, lLessSec, new OnTimerCountEvent(OnUpgradeTimer));
                }
            }
            else
            {
                UpGrading = false;
                if (mTipsTxt != null)
                {
                    mTipsTxt.gameObject.SetActive(false);
                }
                if (mUpgradeBtnText != null)
                {
                    mUpgradeBtnText.text = API.Text.GetUIString("UIBuildFunc02");
                }
            }
            //通用部分
            ShowNameAndDesc();
            ShowTexture();
            // At maximum level, IsMaxLevel hides the whole CanLevel group, so the next-level
            // effects and costs are skipped.
            if (IsMaxLevel()) { return; }
            ShowEffectScroll();
            ShowCondScroll();
        }

        /// <summary>
        /// Only the two upgrade modes switch between the "max level" text and the CanLevel group.
        /// In NewBuild mode it returns false and leaves both as they were. Example: a config with
        /// maximum 10 and level 10 shows the max text.
        /// </summary>
        private bool IsMaxLevel()
        {
            if (this.muiType == PersonalBuildUPanelSvr.UIType.UpgradeBuild ||
                this.muiType == PersonalBuildUPanelSvr.UIType.UpgradeBuildFromResPanel)
            {
                if (mBuildLevel >= mBuildInfo.GetBuildMaxLv())
                {
                    mMaxLevelTxt.text = API.Text.GetUIString("UIBuildMaxLevel");
                    mMaxLevelTxt.gameObject.SetActive(true);
                    mCanLevelObj.SetActive(false);
                    return true;
                }
                mMaxLevelTxt.gameObject.SetActive(false);
                mCanLevelObj.SetActive(true);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 刷新显示名字|描述
        /// </summary>
        private void ShowNameAndDesc()
        {
            // Returns without changes when either the build config or the effect serializer is
            // missing.
            EffectTypeSerializer serializer = API.Serial.GetSerializer<EffectTypeSerializer>();
            if (this.mBuildInfo == null || serializer == null) { return; }

            //名字
            if (mNameLevel != null)
            {
                // A new build shows only the localized name; upgrades add the formatted
                // "Global_Level" text with the current level.
                if (this.muiType == PersonalBuildUPanelSvr.UIType.NewBuild)
                {
                    mNameLevel.text = API.Text.GetUIString(mBuildInfo.Name);
                }
                else
                {
                    mNameLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildInfo.Name)
                        , API.Text.GetUIString("Global_Level", mBuildLevel));
                }
            }
            mTile.text = API.Text.GetUIString(mBuildInfo.Name);

            //描述
            effectScroll.gameObject.SetActive(this.muiType != PersonalBuildUPanelSvr.UIType.NewBuild);
            mDescTxt.gameObject.SetActive(this.muiType == PersonalBuildUPanelSvr.UIType.NewBuild);

            if (this.muiType == PersonalBuildUPanelSvr.UIType.NewBuild)
            {
                mDescTxt.text = API.Text.GetUIString(mBuildInfo.BuildingDesc);
            }
            else
            {
                // Passing true asks GetEffectData for the effects of the current level only.
                List<BuildLevelUpEffect> dataList = GetEffectData(true);
                if (effectScroll != null && dataList != null)
                {
                    effectScroll.ClearCells(false);
                    effectScroll.SetObjectsToFill(new ArrayList(dataList));
                    effectScroll.RefillCells();
                }
            }
        }
        /// <summary>
        /// 刷新图片
        /// </summary>
        private void ShowTexture()
        {
            // Uses the current level's texture, or the next level's texture when there is no
            // current level (level 0 or missing config). The atlas is loaded from a fixed prefab
            // folder plus the level's UITexture value.
            DPersonalBuildInfo.LvInfo lvInfo = this.mCurrentLvInfo;
            if (lvInfo == null)
            {
                lvInfo = this.mNextLvInfo;
            }
            if (lvInfo != null)
            {
                string path = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", lvInfo.UITexture);
                UIAtlas n = Civilization.Core.Helpers.Helper.Asset.LoadAsset<UIAtlas>(path);
                if (n != null)
                {
                    mLeftIcon.texture = n.texture;
                }
            }
        }

        /// <summary>
        /// Builds rows for the effect lists. It returns null without a config or serializer, and an
        /// empty list when the required level config is missing. With getCurrent false, it compares
        /// current and next: durability, the next buff's description, and the resource gain. With
        /// getCurrent true, it describes only the current buff and resource gain.
        /// </summary>
        private List<BuildLevelUpEffect> GetEffectData(bool getCurrent)
        {
            EffectTypeSerializer serializer = API.Serial.GetSerializer<EffectTypeSerializer>();
            if (this.mBuildInfo == null || serializer == null) { return null; }

            List<BuildLevelUpEffect> retList = new List<BuildLevelUpEffect>();
            DPersonalBuildInfo.LvInfo current = this.mCurrentLvInfo;
            DPersonalBuildInfo.LvInfo next = this.mNextLvInfo;
            if (!getCurrent && next != null)
            {
                BuildLevelUpEffect buildEffect0 = new BuildLevelUpEffect();
                buildEffect0.PropName = API.Text.GetUIString("UIFortPanel003");//建筑耐久
                if (current == null)
                {
                    // With no current level, the durability row starts at 0. For example, a new
                    // build with next MaxDur 500 shows 0 → 500.
                    buildEffect0.Current = "0";
                }
                else
                {
                    buildEffect0.Current = current.MaxDur.ToString();
                }
                buildEffect0.Next = next.MaxDur.ToString();
                retList.Add(buildEffect0);

                // The buff row has only a description and no current/next values. It is added only
                // when the effect id resolves to an entry.
                Civilization.Lanuch.Serializer.EffectTypeInfo effectInfo = serializer.GetEffectTypeInfo(next.EffectBuff);
                if (effectInfo != null)
                {
                    BuildLevelUpEffect buildEffect1 = new BuildLevelUpEffect();
                    buildEffect1.IsBuffDes = true;
                    buildEffect1.PropName = API.Text.GetBuffString(effectInfo.Des);
                    retList.Add(buildEffect1);
                }
                //增加资源
                if (current != null && current.ResType != 0 && next.ResInc > 0)
                {
                    BuildLevelUpEffect buildEffect2 = new BuildLevelUpEffect();
                    buildEffect2.IsBuffDes = false;
                    buildEffect2.PropName = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResType", next.ResType)); //（资源名称）
                    if (current == null)
                    {
                        buildEffect2.Current = "0";
                    }
                    else
                    {
                        buildEffect2.Current = current.ResInc.ToString();
                    }
                    buildEffect2.Next = next.ResInc.ToString();
                    retList.Add(buildEffect2);
                }
            }
            else if (getCurrent && current != null)
            {
                // The current-effects list shows only the buff and the resource gain; durability
                // is not included.
                Civilization.Lanuch.Serializer.EffectTypeInfo curEffectInfo = serializer.GetEffectTypeInfo(current.EffectBuff);
                if (curEffectInfo != null)
                {
                    BuildLevelUpEffect buffEffect = new BuildLevelUpEffect();
                    buffEffect.IsBuffDes = true;
                    buffEffect.PropName = API.Text.GetBuffString(curEffectInfo.Des);
                    retList.Add(buffEffect);
                }
                //当前资源增加
                if (current.ResType != 0 && current.ResInc > 0)
                {
                    BuildLevelUpEffect resEffect = new BuildLevelUpEffect();
                    resEffect.IsBuffDes = true;
                    resEffect.PropName = API.Text.GetUIString("HeroCardInfoPanel_PropAdd"
                        , API.Text.GetUIString(API.StringHelper.StringBuilder("UIResType", current.ResType))
                        , current.ResInc.ToString());
                    retList.Add(resEffect);
                }
            }
            return retList;
        }

        /// <summary>
        /// Fills the next-level list with the compare rows from GetEffectData(false). The list is
        /// left as it was when GetEffectData returns null.
        /// </summary>
        private void ShowEffectScroll()
        {
            List<BuildLevelUpEffect> dataList = GetEffectData(false);
            if (upgradeEffectScroll != null && dataList != null)
            {
                upgradeEffectScroll.ClearCells(false);
                upgradeEffectScroll.SetObjectsToFill(new ArrayList(dataList));
                upgradeEffectScroll.RefillCells();
            }
        }
        /// <summary>
        /// 刷新文本
        /// </summary>
        private void ShowCondScroll()
        {
            // Fills the cost list from the next-level config. The rows are a build-count limit
            // (NewBuild only), the castle level, currency, items and resources. It then sets the
            // build or upgrade button and the red tip from whether any row is GET_MORE. With no
            // next-level config or a missing service, only the empty list is drawn.
            if (mBuildInfo == null) { return; }

            DPersonalBuildInfo.LvInfo lvInfo = this.mNextLvInfo;
            ResourcesIconSerializer serializer = API.Serial.GetSerializer<ResourcesIconSerializer>();
            CapitalService cpService = API.DataService.Get<CapitalService>();
            ResourceInfoService resService = API.DataService.Get<ResourceInfoService>();
            DPerBuildCountInfoSer perBuildRestrictSer = API.Serial.GetXmlSerializer<DPerBuildCountInfoSer>(string.Empty);

            List<ResLoopScrollItemData> dataList = new List<ResLoopScrollItemData>();
            ResLoopScrollItemData cellData = null;

            // Both keys are the same text key. They are passed as the satisfied and unsatisfied
            // formats for every currency, item and resource row; only the red wrapper in
            // SetResCellData marks a shortfall.
            string upLevel = "PersonBuilding14"; // 升级条件
            string buildCond = "PersonBuilding14";// 升级条件

            if (lvInfo != null && cpService != null && serializer != null && resService != null
                && perBuildRestrictSer != null)
            {
                if (this.muiType == PersonalBuildUPanelSvr.UIType.NewBuild)
                {//建造部分 
                    // The count limit row appears only when a limit config exists for this
                    // building type and the personal-build data service is running.
                    DPerBuildCountInfo resInfo = perBuildRestrictSer.GetByBuildingType((int)mBuildInfo.BuildingType);
                    if (resInfo != null && API.DataService.StateRunning<PersonalBuildDataService>())
                    {
                        //当前等级X对应上限
                        int levelValue = 0;
                        if (resInfo.AdvLevel != 0)
                        {
                            // Example: role level 30 with AdvLevel 10 adds 3 to the cap. When
                            // AdvLevel is 0 nothing is added, which also avoids dividing by zero.
                            levelValue = Mathf.FloorToInt(API.Role.Level / resInfo.AdvLevel);
                        }
                        int nobilityValue = 0;
                        if (resInfo.AdvNobility != 0)
                        {
                            // Nobility counts from 2 upward. Nobility 7 with AdvNobility 2 adds 2;
                            // nobility 1 would be negative and is clamped to 0.
                            nobilityValue = Mathf.FloorToInt((API.Role.Nobility - 2) / resInfo.AdvNobility);
                            nobilityValue = (nobilityValue < 0) ? 0 : nobilityValue;
                        }
                        //当前最大X类建筑物数量
                        int maxCount = resInfo.BaseCount + levelValue + nobilityValue + resInfo.NewWorldAdd;
                        string name = API.Text.GetUIString(mBuildInfo.BuildingType.ToString());
                        string buildDesc = API.Text.GetUIString(resInfo.CondDesc);
                        int buildCount = API.DataService.Get<PersonalBuildDataService>().GetBuildCountByPersonalBuildType(mBuildInfo.BuildingType);

                        cellData = new ResLoopScrollItemData();
                        string desc = string.Empty;
                        bool bigger = true;
                        if (buildCount < maxCount)
                        {
                            desc = API.Text.GetUIString("PersonBuilding03", buildCount, maxCount);
                            bigger = true;
                        }
                        else
                        {
                            desc = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("PersonBuilding04", buildCount, maxCount));
                            bigger = false;
                        }
                        // Uses the overload that takes ready-made text. The limit's condition
                        // description becomes BtnShowStr, so the row's show button displays it
                        // only while the row is unsatisfied.
                        cellData.SetResCellData(string.Empty, desc, bigger, ResLoopScrollItemData.IconType.Build, buildDesc);
                        dataList.Add(cellData);
                    }
                }
                #region 通用部分 
                //城镇化等级
                int needCastleLevel = 0;
                // The alternative castle requirement applies only when it is configured (non-zero)
                // and the tile is on neutral land, new land, or guild-fight land in treasure mode.
                // In every other case the normal NeedCastleLevel is used.
                if (mNextLvInfo.NeedCastleLevelConfusion != 0)
                {
                    if (mIsCivLand || mIsNewLand || mIsGuildFightInTreasureMode)
                    {
                        needCastleLevel = mNextLvInfo.NeedCastleLevelConfusion;
                    }
                    else
                    {
                        needCastleLevel = mNextLvInfo.NeedCastleLevel;
                    }
                }
                else
                {
                    needCastleLevel = mNextLvInfo.NeedCastleLevel;
                }
                cellData = new ResLoopScrollItemData();
                // Compares the required castle level with the player's main city level. Both keys
                // format the need and have values, with red wrapping when the city level is lower.
                cellData.SetResCellData(string.Empty, "PersonBuilding08", "PersonBuilding08",
                    needCastleLevel, API.Role.MainCityLevel, ResLoopScrollItemData.IconType.Build);
                dataList.Add(cellData);

                Civilization.Lanuch.Serializer.II_ItemInfo item;
                //所需资源:铜币/银币
                for (int i = 0; i < lvInfo.UpgradeCapitalConsume.Count; ++i)
                {
                    item = lvInfo.UpgradeCapitalConsume[i];
                    if (item != null && item.ItemVaule > 0)
                    {
                        cellData = new ResLoopScrollItemData();
                        cellData.SetResCellData(
                            API.Text.GetUIString(API.StringHelper.StringBuilder("UICapTypeIcon", item.ItemName)),
                            API.Text.GetUIString((item.ItemName == 1) ? "Copper" : "Silver"),
                            upLevel, buildCond,
                            item.ItemVaule,
                            (item.ItemName == 1) ? cpService.Copprer : cpService.Silver,
                            ResLoopScrollItemData.IconType.Res);
                        dataList.Add(cellData);
                    }
                }
                //所需道具
                if (lvInfo.ItemConsume != null && lvInfo.ItemConsume.Count > 0)
                {
                    for (int i = 0; i < lvInfo.ItemConsume.Count; ++i)
                    {
                        // Item rows check the material card count. Items with no config entry are
                        // skipped, and the background image is used when the config has no icon.
                        int hasCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(lvInfo.ItemConsume[i].ItemName);
                        DSuperItemInfo configInfo = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(lvInfo.ItemConsume[i].ItemName);
                        if (configInfo == null) { continue; }
                        string icon = configInfo.Icon;
                        if (string.IsNullOrEmpty(icon)) { icon = configInfo.ImgBg; }
                        cellData = new ResLoopScrollItemData();
                        cellData.SetResCellData(
                            icon,
                            API.Text.GetStringPlus(configInfo.Name),
                            upLevel, buildCond,
                            lvInfo.ItemConsume[i].ItemVaule,
                            hasCount,
                            ResLoopScrollItemData.IconType.Item);
                        dataList.Add(cellData);
                    }
                }
                //所需资源
                if (lvInfo.UpgradeResourceConsume != null)
                {
                    List<Civilization.Lanuch.Serializer.II_ItemInfo> resVector = lvInfo.UpgradeResourceConsume;
                    for (int i = 0; i < resVector.Count; ++i)
                    {
                        // Resource rows are skipped when the player has no record of that resource
                        // type or when the required amount is 0.
                        ResourceInfo resInfo = resService.GetResource((ResType)resVector[i].ItemName);
                        if (resInfo == null)
                        {
                            continue;
                        }
                        if (resVector[i].ItemVaule == 0)
                        {
                            continue;
                        }

                        cellData = new ResLoopScrollItemData();
                        cellData.SetResCellData(
                            serializer.GetResSpriteName(resVector[i].ItemName),
                            API.Text.GetUIString(serializer.GetResName(resVector[i].ItemName)),
                            upLevel, buildCond,
                            resVector[i].ItemVaule,
                            resInfo.lNum,
                            ResLoopScrollItemData.IconType.Res);
                        dataList.Add(cellData);
                    }
                }
                #endregion
            }
            if (mCondScrollRect != null)
            {
                // The list is cleared and refilled on every call, so a panel shown again never
                // keeps rows from the last building.
                mCondScrollRect.ClearCells(false);
                mCondScrollRect.SetObjectsToFill(new ArrayList(dataList));
                mCondScrollRect.RefillCells();
            }

            bool bsatisfy = true;
            for (int i = 0; i < dataList.Count; ++i)
            {
                if (dataList[i].State == UPGRADEITEM_STATE.GET_MORE)
                {
                    bsatisfy = false;
                    break;
                }
            }
            // A new build stays disabled while any row is short. An upgrade button stays clickable
            // even when rows are short, and OnClickUpgradeHandler's own check reports the
            // shortfall. In both modes a red tip text appears when something is missing.
            if (this.muiType == PersonalBuildUPanelSvr.UIType.NewBuild)
            {
                mBuildBtn.interactable = bsatisfy;
                mTipsTxt.gameObject.SetActive(!bsatisfy);

                if (!bsatisfy)
                {
                    mTipsTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_PersonalBuildBuild_Tip"));
                }
            }
            else
            {
                mUpgradeBtn.interactable = true; //升级建造不知充足与否都可升级
                mTipsTxt.gameObject.SetActive(!bsatisfy);
                if (!bsatisfy)
                {
                    mTipsTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_PersonalBuildUpgrade_Tip"));
                }
            }

            //GM账号兼容
            if (API.Role.PbGMFlag == 1)
            {
                mBuildBtn.interactable = true;
            }
        }

        /// <summary>
        /// Comparison for sorting rows. Unsatisfied rows go ahead of satisfied ones, and a null row
        /// on either side compares as equal.
        /// </summary>
        private int SortResLoopScrollItemData(ResLoopScrollItemData l, ResLoopScrollItemData r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            if (l.State != UPGRADEITEM_STATE.SATISFY) //所有未满足的排在最前
            {
                return -1;
            }
            else if (r.State != UPGRADEITEM_STATE.SATISFY)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// 得到当前采集的build类型
        /// </summary>
        /// <param name="cityType"></param>
        /// <returns></returns>
        private ResIDMaperPair GetResIdMaper(int cityType)
        {
            // Finds the tile at the panel's position and the region parent of its area on the
            // first tile map. It returns null if either is missing. The city type is offset by
            // 10000 (type 5 becomes 10005), combined into a resource id, and looked up with that
            // sub-region id.
            Tile t = WorldMapManager.Instance.GetTileByDataCoord(mPosX, mPosY);
            if (t == null) { return null; }

            if (TileMap.list.Count < 1) { return null; }
            TileMap tileMap = TileMap.list[0];
            if (tileMap == null) { return null; }

            int subID = tileMap.GetRegionClass().GetAreaParent(t.area.index);
            uint uFullResID = (uint)(10000 + cityType);
            uint resID = API.MapTools.GetCombinResID(uFullResID, 1, 0);
            return ResIDMaper.Get().GetResoucePairWithSubReginID(resID, subID, 0);
        }
        /// <summary>
        /// 升级计时器
        /// </summary>
        /// <param name="iCount"></param>
        private void OnUpgradeTimer(int iCount, VarStore varStore)
        {
            // The timer calls this each tick with the seconds left. At zero or below it clears the
            // upgrading flag and texts and destroys its own timer. Otherwise it redraws the
            // HH:mm:ss tip, for example 59 as 00:00:59.
            if (iCount <= 0)
            {
                UpGrading = false;
                if (mNeedTimer != null)
                {
                    mNeedTimer.text = string.Empty;
                }
                if (mTipsTxt != null)
                {
                    mTipsTxt.gameObject.SetActive(false);
                }

                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mStrTimeId);
            }
            else
            {
                UpGrading = true; //iCount是没有 +1的 
                if (mTipsTxt != null)
                {
                    DateTime dt = new DateTime();
                    dt = dt.AddSeconds(iCount); //iCount是没有 +1的 
                    mTipsTxt.text = API.StringHelper.StringBuilder(dt.Hour.ToString("00")
                        , ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));
                    mTipsTxt.gameObject.SetActive(true);
                }
            }
        }
        #endregion

        /// <summary>
        /// 展示标题
        /// </summary>
        /// <param name="isNewBuild"></param>
        private void ShowTitle(bool isNewBuild)
        {
            // Sets the two section headings: one pair of text keys for a new build, another for
            // both upgrade modes.
            if (isNewBuild)
            {
                mUpgradeEffeTitle.text = API.Text.GetUIString("HeroTalentTree007");
                mUpgradeCondTitle.text = API.Text.GetUIString("UIPeeragePanel008");
            }
            else
            {
                mUpgradeEffeTitle.text = API.Text.GetUIString("BuildDetail008");
                mUpgradeCondTitle.text = API.Text.GetUIString("BuildDetail007");
            }
        }

        #region ResLoopScroll
        /// <summary>
        /// Row model for the cost list. Each row holds an icon name, formatted condition text, a
        /// SATISFY or GET_MORE state, an icon kind and an optional text for the show button. One of
        /// the setters below must run before the row is drawn.
        /// </summary>
        public class ResLoopScrollItemData
        {
            public enum IconType
            {
                Res, Build, Item
            }
            public IconType iconType;
            public UPGRADEITEM_STATE State { get; private set; }
            public string strIconName { get; private set; }
            public string Condition { get; private set; }
            public string BtnShowStr { get; private set; }

            public ResLoopScrollItemData()
            {
            }

            /// <summary>
            /// Formats the condition key with the need and have amounts through CurrencyToString.
            /// Have ≥ need counts as satisfied, so needing 500 with 500 passes and needing 500 with
            /// 300 gives a red GET_MORE row.
            /// </summary>
            public void SetResCellData(string iconName, string satisfyCond, string unSatisfyCond, long needCount, long hasCount, IconType icType = IconType.Res, string btnShowStr = "")
            {
                this.strIconName = iconName;
                if (hasCount >= needCount)
                {
                    this.State = UPGRADEITEM_STATE.SATISFY;
                    this.Condition = API.Text.GetUIString(satisfyCond
                        , API.Tools.CurrencyToString(needCount)
                        , API.Tools.CurrencyToString(hasCount));
                }
                else
                {
                    this.State = UPGRADEITEM_STATE.GET_MORE;
                    this.Condition = API.Text.GetUIString("StaticsFontColorRed2"
                        , API.Text.GetUIString(unSatisfyCond
                        , API.Tools.CurrencyToString(needCount)
                        , API.Tools.CurrencyToString(hasCount))
                        );
                }
                this.iconType = icType;
                this.BtnShowStr = btnShowStr;
            }
            /// <summary>
            /// Same rule as above, but the formatted text also includes the item's display name
            /// before the amounts. BtnShowStr is not set here, so a reused row keeps its earlier
            /// value.
            /// </summary>
            public void SetResCellData(string iconName, string itemName, string satisfyCond, string unSatisfyCond, long needCount, long hasCount, IconType icType = IconType.Res)
            {
                this.strIconName = iconName;
                if (hasCount >= needCount)
                {
                    this.State = UPGRADEITEM_STATE.SATISFY;
                    this.Condition = API.Text.GetUIString(satisfyCond
                        , itemName
                        , API.Tools.CurrencyToString(needCount)
                        , API.Tools.CurrencyToString(hasCount));
                }
                else
                {
                    this.State = UPGRADEITEM_STATE.GET_MORE;
                    this.Condition = API.Text.GetUIString("StaticsFontColorRed2"
                        , API.Text.GetUIString(unSatisfyCond
                        , itemName
                        , API.Tools.CurrencyToString(needCount)
                        , API.Tools.CurrencyToString(hasCount))
                        );
                }
                this.iconType = icType;
            }
            /// <summary>
            /// Takes text that is already formatted and a satisfied flag chosen by the caller. It
            /// is used where the check is not a plain have-versus-need comparison.
            /// </summary>
            public void SetResCellData(string iconName, string conditionContent, bool satisfy, IconType icType = IconType.Res, string btnShowStr = "")
            {
                this.strIconName = iconName;
                this.Condition = conditionContent;
                this.State = satisfy ? UPGRADEITEM_STATE.SATISFY : UPGRADEITEM_STATE.GET_MORE;
                this.iconType = icType;
                this.BtnShowStr = btnShowStr;
            }
            /// <summary>
            /// Compares the current world age id with the required era. The era name appears
            /// normally when reached and in red when not. When the world-trend service is not
            /// running, State and Condition are left unchanged.
            /// </summary>
            public void SetEraLimt(int limtEra)
            {
                this.strIconName = API.Text.GetUIString("UIResTypeshidaiIcon");
                if (API.DataService.StateRunning<WorldTrendDataService>())
                {
                    WorldTrendDataService worldyDataService = API.DataService.Get<WorldTrendDataService>();
                    if (worldyDataService != null)
                    {
                        if ((int)worldyDataService.CurAgeId >= limtEra)
                        {
                            this.State = UPGRADEITEM_STATE.SATISFY;
                            this.Condition = worldyDataService.GetTrendName(limtEra);
                        }
                        else
                        {
                            this.State = UPGRADEITEM_STATE.GET_MORE;
                            this.Condition = API.StringHelper.SetColor(worldyDataService.GetTrendName(limtEra), "FF0000");
                        }
                    }
                }

                this.iconType = IconType.Build;
            }
        }
        /// <summary>
        /// Pair of an amount and a resource type id. ResLoopScrollItem uses the type id to choose
        /// the sprite.
        /// </summary>
        public class ResItemData
        {
            public int nNum;
            public int mBuildType;

            public ResItemData() { }
            public ResItemData(int itemName, int itemVaule)
            {
                mBuildType = itemName;
                nNum = itemVaule;
            }
        }

        /// <summary>
        /// 采集的资源消耗
        /// </summary>
        public class ResLoopScrollItem : ScrollCellBase
        {
            /// <summary>
            /// The fields belong to a cell that shows one ResItemData as a resource icon and a
            /// number. The icon serializer is fetched lazily and released in Destroy.
            /// </summary>
            CText mTextNum;
            CImage mImage;
            ResourcesIconSerializer mResources;
            ResourcesIconSerializer resources
            {
                get
                {
                    if (mResources == null)
                    {
                        mResources = API.Serial.GetSerializer<ResourcesIconSerializer>();
                    }
                    return mResources;
                }
            }

            /// <summary>
            /// Finds the number text and icon once. SetData skips whichever of them is missing.
            /// </summary>
            public override void Init()
            {
                mTextNum = this.GetChild<CText>("txtNum");
                mImage = this.GetChild<CImage>("imgResIcon");
            }

            public override void Destroy()
            {
                mTextNum = null;
                mImage = null;
                mResources = null;
            }

            /// <summary>
            /// Rejects any value that is not a ResItemData, logging an error and leaving the old
            /// display in place.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);

                ResItemData resItem = value as ResItemData;
                if (resItem == null)
                {
                    LogHelper.LogError("ResItem is NULL at ResLoopScrollItem.SetData()");
                    return;
                }

                if (mImage != null)
                {
                    mImage.ChangeSprite(resources.GetResSpriteName(resItem.mBuildType));
                }
                if (mTextNum != null)
                {
                    mTextNum.text = resItem.nNum.ToString();
                }

            }
        }
        /// <summary>
        /// 消耗单元
        /// </summary>
        public class ResLoopScroll : ScrollCellBase
        {
            /// <summary>
            /// Id of the bubble event sent when a row's button is clicked. Its value equals
            /// CLICK_UPGRADE, so a listener can tell the two apart only by their source.
            /// </summary>
            public const int UpgradeItemClick = 1001;

            CText mText;
            CImage mState;
            Button mButton;
            CText mButtonText;
            CImage mBuildIcon;
            CImage mResIcon;
            CRawImage mItemIcon;
            CButton mBtnShow;

            ResLoopScrollItemData data;

            /// <summary>
            /// Finds the widgets and adds the button listeners. Destroy removes those listeners
            /// again before clearing the references.
            /// </summary>
            public override void Init()
            {
                mResIcon = this.GetChild<CImage>("ResIcon");
                mText = this.GetChild<CText>("Text");
                mState = this.GetChild<CImage>("State");
                mButton = this.GetChild<Button>("CButton");
                mButton.onClick.AddListener(OnClickItem);
                mButtonText = this.GetChild<CText>("CButton/Text");
                mBuildIcon = this.GetChild<CImage>("BuildIcon");
                mItemIcon = this.GetChild<CRawImage>("RawIcon");
                mBtnShow = this.GetChild<CButton>("btnShow");
                mBtnShow.onClick.AddListener(OnClickBtnShow);
            }

            /// <summary>
            /// Marks this cell as selected and bubbles the cell's bound data to the list's
            /// listeners.
            /// </summary>
            private void OnClickItem()
            {
                Selected = true;
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject((m_data));
                BubbleEvent bubbleEvent = new BubbleEvent(UpgradeItemClick, varStore);
                DispatchEvent(bubbleEvent);
            }

            public override void Destroy()
            {
                mResIcon = null;
                mText = null;
                mState = null;
                mButtonText = null;
                mButton.onClick.RemoveListener(OnClickItem);
                mButton = null;
                mBtnShow.onClick.RemoveListener(OnClickBtnShow);
                mBtnShow = null;
                data = null;
            }

            /// <summary>
            /// Shows only the icon widget that matches the row's kind. A Build row loads no sprite
            /// and just shows the fixed build icon. The state image turns grey for unsatisfied
            /// rows. The show button appears only for an unsatisfied row that has BtnShowStr text.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                data = (ResLoopScrollItemData)value;
                if (data != null)
                {
                    mItemIcon.gameObject.SetActive(data.iconType == ResLoopScrollItemData.IconType.Item);
                    mResIcon.gameObject.SetActive(data.iconType == ResLoopScrollItemData.IconType.Res);
                    mBuildIcon.gameObject.SetActive(data.iconType == ResLoopScrollItemData.IconType.Build);
                    if (data.iconType == ResLoopScrollItemData.IconType.Res)
                    {
                        mResIcon.ChangeSprite(data.strIconName);
                    }
                    else if (data.iconType == ResLoopScrollItemData.IconType.Item)
                    {
                        API.UITools.SetRawImage(this.mItemIcon, ResourceDefine.ItemIcon, data.strIconName);                        
                    }
                }
                mText.text = data.Condition;
                mState.SetGray(data.State != UPGRADEITEM_STATE.SATISFY);
                switch (data.State)
                {
                    case UPGRADEITEM_STATE.GET_MORE:
                        {
                            mButton.gameObject.SetActive(false);
                            mButtonText.text = API.Text.GetUIString("UIGetMore");
                        }
                        break;
                    default:
                        mButton.gameObject.SetActive(false);
                        break;
                }

                this.mBtnShow.gameObject.SetActive(data.State != UPGRADEITEM_STATE.SATISFY && !string.IsNullOrEmpty(data.BtnShowStr));
            }

            /// <summary>
            /// Shows the row's stored BtnShowStr, for example the count-limit condition from
            /// ShowCondScroll, in a message box.
            /// </summary>
            private void OnClickBtnShow()
            {
                if (data == null) { return; }

                API.CommonUI.ShowMsgBox(data.BtnShowStr);
            }
        }
        #endregion
        #endregion



        #region IPanel 数据展示
        /// <summary>
        /// The VarStore is read strictly in order, with the mode int first. NewBuild: build type,
        /// X, Y, res level, res type, region id. Both upgrade modes: X, Y, res level, res type, a
        /// WorldBuildInfo object, region id. A null or empty store leaves the panel's earlier state
        /// unchanged.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            if (null != varStore && varStore.GetCount() > 0)
            {
                int iVarStoreIndex = 0;

                //类型判断
                muiType = (PersonalBuildUPanelSvr.UIType)varStore.GetInt(iVarStoreIndex++);
                switch (this.muiType)
                {
                    case PersonalBuildUPanelSvr.UIType.NewBuild:
                        #region 新建
                        {
                            ShowTitle(true);

                            this.mBuildType = varStore.GetInt(iVarStoreIndex++);
                            this.mPosX = varStore.GetInt(iVarStoreIndex++);
                            this.mPosY = varStore.GetInt(iVarStoreIndex++);
                            this.mnResLv = varStore.GetInt(iVarStoreIndex++);
                            this.mnResType = varStore.GetInt(iVarStoreIndex++);
                            this.mnRegionID = varStore.GetInt(iVarStoreIndex++);
                            // Config has to be resolved before SetRegionValue and
                            // ShowNewBuildInfo, because the cost and name helpers read mBuildInfo.
                            mBuildInfo = PersonalBuildSer.GetBuildConfig(mBuildType);

                            SetRegionValue(mnRegionID);
                            ShowNewBuildInfo(this.mnResLv);
                            mUpgradeBtn.gameObject.SetActive(false);//false
                            mBuildBtn.gameObject.SetActive(true);//true
                            ShowCondScroll();
                        }
                        #endregion
                        break;
                    case PersonalBuildUPanelSvr.UIType.UpgradeBuild:
                        #region 升级
                        {
                            ShowTitle(false);

                            this.mPosX = varStore.GetInt(iVarStoreIndex++);
                            this.mPosY = varStore.GetInt(iVarStoreIndex++);
                            this.mnResLv = varStore.GetInt(iVarStoreIndex++);
                            this.mnResType = varStore.GetInt(iVarStoreIndex++);


                            // The finish time comes from the personal-build record for this tile.
                            // It stays 0 when there is no record, which ShowUpgradeLvInfo treats
                            // as not upgrading.
                            long upgradeTime = 0;
                            PersonalBuildDataService personService = API.DataService.Get<PersonalBuildDataService>();
                            if (personService != null)
                            {
                                PersonalBuildRecordData personalData = personService.GetPersonalData(this.mPosX, this.mPosY);
                                if (personalData != null)
                                {
                                    upgradeTime = personalData.lUpgradeTime;
                                }
                            }

                            //读建筑的现有等级
                            WorldBuildInfo biInfo = varStore.GetObject(iVarStoreIndex++) as WorldBuildInfo;
                            // Level, type and config are taken from the WorldBuildInfo. If the
                            // object is missing, the fields keep the values from the last showing.
                            if (biInfo != null)
                            {
                                mBuildLevel = biInfo.Level;
                                mBuildType = (int)biInfo.CityType;
                                mBuildInfo = PersonalBuildSer.GetBuildConfig(mBuildType);
                                ShowUpgradeLvInfo(upgradeTime, this.mBuildLevel);
                            }

                            mnRegionID = varStore.GetInt(iVarStoreIndex++);
                            // This mode converts the region id to its province id before the
                            // land-type lookup.
                            int provinceid = WorldMapManager.Instance.GetRegionProvinceId(mnRegionID);
                            SetRegionValue(provinceid);
                            mUpgradeBtn.gameObject.SetActive(true);
                            mBuildBtn.gameObject.SetActive(false);
                            ShowCondScroll();

                        }
                        #endregion
                        break;
                    case PersonalBuildUPanelSvr.UIType.UpgradeBuildFromResPanel:
                        #region 升级
                        {
                            ShowTitle(false);

                            this.mPosX = varStore.GetInt(iVarStoreIndex++);
                            this.mPosY = varStore.GetInt(iVarStoreIndex++);
                            this.mnResLv = varStore.GetInt(iVarStoreIndex++);
                            this.mnResType = varStore.GetInt(iVarStoreIndex++);


                            long upgradeTime = 0;
                            PersonalBuildDataService personService = API.DataService.Get<PersonalBuildDataService>();
                            if (personService != null)
                            {
                                PersonalBuildRecordData personalData = personService.GetPersonalData(this.mPosX, this.mPosY);
                                if (personalData != null)
                                {
                                    upgradeTime = personalData.lUpgradeTime;
                                }
                            }

                            //读建筑的现有等级
                            WorldBuildInfo biInfo = varStore.GetObject(iVarStoreIndex++) as WorldBuildInfo;
                            if (biInfo != null)
                            {
                                mBuildLevel = biInfo.Level;
                                mBuildType = (int)biInfo.CityType;
                                mBuildInfo = PersonalBuildSer.GetBuildConfig(mBuildType);
                                ShowUpgradeLvInfo(upgradeTime, this.mBuildLevel);
                            }

                            // Unlike UpgradeBuild, the region id from the resource panel goes
                            // straight to the land-type lookup with no province conversion.
                            int levelRegionID = varStore.GetInt(iVarStoreIndex++);
                            SetRegionValue(levelRegionID);
                            mUpgradeBtn.gameObject.SetActive(true);
                            mBuildBtn.gameObject.SetActive(false);
                            ShowCondScroll();

                        }
                        #endregion
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the three land flags from the land types of the given id. Treasure mode needs both
        /// the module switch on and guild-fight land. When the serializer is missing, the flags
        /// keep their earlier values.
        /// </summary>
        private void SetRegionValue(int superRegionID)
        {
            AncientCountrySerializer serializer = API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);
            if (serializer != null)
            {
                List<LandType> regionTypes = null;
                AncientCountryInfo landInfo = serializer.GetLandType(superRegionID, ref regionTypes);
                mIsNewLand = regionTypes.Contains(LandType.NewLand);
                mIsCivLand = regionTypes.Contains(LandType.Neutral);
                mIsGuildFightInTreasureMode = API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_TRESURE)
                    && regionTypes.Contains(LandType.GuildFight);
            }
        }
        /// <summary>
        /// 隐藏 与 界面
        /// </summary>
        public override void OnHide()
        {
            // Hiding leaves the countdown timer running. Only OnDestroy removes it.
            base.OnHide();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void OnDestroy()
        {
            // The timer is destroyed before the widgets are unbound, so no tick can reach text
            // that has been released.
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mStrTimeId);
            }
            UnBindCallBack();
            this.mBuildInfo = null;
            base.OnDestroy();
        }
        #endregion
        #region 发送回调
        /// <summary>
        /// 关闭界面
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            // Sends a close request as a UIEvent, while OnClickCloseHandler sends the same request
            // as a BubbleEvent.
            DispatchEvent(new Civilization.Core.Event.UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        #endregion
    }
}
