/*
 * Shows a panel for building a new alliance building on a map tile or upgrading an existing one,
 * and lets the player confirm the action. OnStart binds the child widgets and cell classes, and
 * must run before OnShow. OnShow then reads a VarStore whose layout depends on its first int (the
 * UI type) into the panel's fields and calls ShowNewBuildInfo or ShowUpgradeLvInfo. Both of those
 * refresh the name, texture, effect lists and the condition list built by ShowCondScroll. Each
 * condition row is a ResLoopScrollItemData drawn by a ResLoopScroll cell, and any row in the
 * GET_MORE state disables the build or upgrade button. Upgrading sends a network message directly,
 * while building opens a confirm sub-panel whose name is dispatched in a CLICK_BUILDING_ALLIANCE
 * UIEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Timer;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel with two modes chosen by muiType: NewBuild shows the build button, the description
    /// text and the confirm-name sub-panel; UpgradeBuild shows the upgrade button, the
    /// current-level buff list and a countdown timer.
    /// </summary>
    public class AllianceBuildUPanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// A resource id and amount pair drawn by ResLoopScrollItem; the id is kept in mBuildType
        /// and used there as the resource sprite key.
        /// </summary>
        public class ResItemData
        {
            public ResItemData()
            {
            }

            /// <summary>
            /// The first argument is stored in mBuildType and the second in nNum.
            /// </summary>
            public ResItemData(int itemName, int itemVaule)
            {
                mBuildType = itemName;
                nNum = itemVaule;
            }

            public int nNum;
            public int mBuildType;
        }

        /// <summary>
        /// One row of the condition list. The SetResCellData overloads fill the icon, the condition
        /// text and State in different formats. ShowCondScroll and bSatisfyConditions read State,
        /// and only GET_MORE counts as blocking there.
        /// </summary>
        public class ResLoopScrollItemData
        {
            /// <summary>
            /// 本条目状态
            /// </summary>
            public UPGRADEITEM_STATE State { get; private set; }

            /// <summary>
            /// 资源类型图标名
            /// </summary>
            public string strIconName { get; private set; }

            /// <summary>
            /// 条件描述
            /// </summary>
            public string Condition { get; private set; }


            /// <summary>
            /// 按钮描述
            /// </summary>
            public string BtnShowStr { get; private set; }

            /// <summary>
            /// Selects which one of ResLoopScroll's three icon widgets is visible; only Res and
            /// Item also get a sprite or texture assigned.
            /// </summary>
            public enum IconType
            {
                Res = 0,
                Build,
                Item,
            }

            /// <summary>
            /// Set by most overloads; SetResCellData(int, long, long) and SetResCellData(state,
            /// content) leave it unchanged, so a fresh instance keeps the default Res.
            /// </summary>
            public IconType iconType;
            public ResLoopScrollItemData()
            {

            }
            /// <summary>
            /// Both counts go through CurrencyToString and are passed to the template as needed,
            /// then held. A held count equal to the needed count is satisfied. For example, need
            /// 500 and have 300 gives GET_MORE, and the unsatisfied template's text is wrapped
            /// again by the "StaticsFontColorRed2" template. With the default empty btnShowStr, the
            /// row's info button stays hidden.
            /// </summary>
            public void SetResCellData(string iconName, string satisfyCond, string unSatisfyCond, long needCount, long hasCount, IconType icType = IconType.Res, string btnShowStr = "")
            {
                this.strIconName = iconName;

                if (hasCount >= needCount)
                {
                    State = UPGRADEITEM_STATE.SATISFY;
                    Condition = API.Text.GetUIString(satisfyCond, API.Tools.CurrencyToString(needCount), API.Tools.CurrencyToString(hasCount));
                }
                else
                {
                    State = UPGRADEITEM_STATE.GET_MORE;
                    Condition = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString(unSatisfyCond, API.Tools.CurrencyToString(needCount), API.Tools.CurrencyToString(hasCount)));
                }
                iconType = icType;
                BtnShowStr = btnShowStr;
            }
            /// <summary>
            /// Same as the overload above, but the item name is inserted as the first template
            /// argument. BtnShowStr is not assigned here.
            /// </summary>
            public void SetResCellData(string iconName, string itemName, string satisfyCond, string unSatisfyCond, long needCount, long hasCount, IconType icType = IconType.Res)
            {
                this.strIconName = iconName;

                if (hasCount >= needCount)
                {
                    State = UPGRADEITEM_STATE.SATISFY;
                    Condition = API.Text.GetUIString(satisfyCond, itemName, API.Tools.CurrencyToString(needCount), API.Tools.CurrencyToString(hasCount));
                }
                else
                {
                    State = UPGRADEITEM_STATE.GET_MORE;
                    Condition = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString(unSatisfyCond, itemName, API.Tools.CurrencyToString(needCount), API.Tools.CurrencyToString(hasCount)));
                }
                iconType = icType;
            }

            /// <summary>
            /// Takes already-built text. An unsatisfied row gets NONE rather than GET_MORE, so it
            /// greys the state icon but does not disable the build or upgrade button in
            /// ShowCondScroll.
            /// </summary>
            public void SetResCellData(string iconName, string conditionContent, bool satisfy, IconType icType = IconType.Res, string btnShowStr = "")
            {
                strIconName = iconName;
                Condition = conditionContent;
                State = satisfy ? UPGRADEITEM_STATE.SATISFY : UPGRADEITEM_STATE.NONE;
                iconType = icType;
                BtnShowStr = btnShowStr;
            }

            /// <summary>
            /// Builds "need/have" text directly. For example, need 20 and have 5 gives "20/" plus a
            /// red "5" followed by the "UIResNotEnough" string, with State GET_MORE; have 20 gives
            /// "20/20" and SATISFY.
            /// </summary>
            public void SetResCellData(long mNum, long mHasCount, string iconName, IconType icType = IconType.Res)
            {
                strIconName = iconName;
                iconType = icType;
                if (mHasCount >= mNum)
                {
                    State = UPGRADEITEM_STATE.SATISFY;
                    Condition = API.Tools.CurrencyToString(mNum) + "/" + API.Tools.CurrencyToString(mHasCount);
                }
                else
                {
                    State = UPGRADEITEM_STATE.GET_MORE;
                    Condition = API.Tools.CurrencyToString(mNum) + "/" + "<color=#FF0000>" + API.Tools.CurrencyToString(mHasCount) + "</color>" + API.Text.GetUIString("UIResNotEnough");
                }
            }
            /// <summary>
            /// The icon name is looked up under "UIResTypeIcon" plus the type number, so type 3
            /// reads the key "UIResTypeIcon3". The text format matches the overload above.
            /// </summary>
            public void SetResCellData(int mResType, long mNum, long mHasCount)
            {
                strIconName = API.Text.GetUIString("UIResTypeIcon" + mResType);
                if (mHasCount >= mNum)
                {
                    State = UPGRADEITEM_STATE.SATISFY;
                    Condition = API.Tools.CurrencyToString(mNum) + "/" + API.Tools.CurrencyToString(mHasCount);
                }
                else
                {
                    State = UPGRADEITEM_STATE.GET_MORE;
                    Condition = API.Tools.CurrencyToString(mNum) + "/" + "<color=#FF0000>" + API.Tools.CurrencyToString(mHasCount) + "</color>" + API.Text.GetUIString("UIResNotEnough");
                }
            }

            /// <summary>
            /// Sets only the state and the text, leaving the icon fields as they were.
            /// </summary>
            public void SetResCellData(UPGRADEITEM_STATE state, string content)
            {
                State = state;
                Condition = content;
            }

            /// <summary>
            /// Era requirement row. It compares the world service's current age id, cast to int,
            /// with limtEra, and an equal age counts as satisfied. If the service is not running or
            /// Get returns null, State and Condition keep their previous values, but the icon and
            /// the Build icon type are still set.
            /// </summary>
            public void SetEraLimt(int limtEra)
            {
                strIconName = API.Text.GetUIString("UIResTypeshidaiIcon");
                if (API.DataService.StateRunning<WorldTrendDataService>())
                {
                    WorldTrendDataService worldService = API.DataService.Get<WorldTrendDataService>();
                    if (worldService != null)
                    {
                        if ((int)worldService.CurAgeId >= limtEra)
                        {
                            State = UPGRADEITEM_STATE.SATISFY;
                            Condition = worldService.GetTrendName(limtEra);
                        }
                        else
                        {
                            State = UPGRADEITEM_STATE.GET_MORE;
                            Condition = API.StringHelper.SetColor(worldService.GetTrendName(limtEra), "FF0000");
                        }
                    }
                }
                iconType = IconType.Build;
            }
        }

        /// <summary>
        /// Cell that shows a single ResItemData as a resource sprite and a count.
        /// </summary>
        public class ResLoopScrollItem : UnityEngine.UI.Extends.ScrollCellBase
        {
            /// <summary>
            /// Fetched on first use; Destroy clears the cached instance, so a later use fetches it
            /// again.
            /// </summary>
            private Civilization.Lanuch.Serializer.ResourcesIconSerializer resources
            {
                get
                {
                    if (mResources == null)
                    {
                        mResources = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.ResourcesIconSerializer>();
                    }
                    return mResources;
                }
            }
            private Civilization.Lanuch.Serializer.ResourcesIconSerializer mResources = null;

            private UnityEngine.UI.Extends.CText mTextNum = null;
            private UnityEngine.UI.Extends.CImage mImage = null;

            /// <summary>
            /// Child widgets are located by their names under the cell; SetData tolerates either
            /// being missing.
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
            /// Any value that is not a ResItemData is logged and the cell keeps whatever it showed
            /// before. Otherwise mBuildType selects the sprite and nNum is printed as a plain
            /// integer.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                ResItemData rData = value as ResItemData;
                if (rData == null)
                {
                    Civilization.Launch.Helpers.LogHelper.LogError("ResItem is NULL at ResLoopScrollItem.SetData()");
                    return;
                }

                if (mImage != null)
                {
                    mImage.ChangeSprite(resources.GetResSpriteName(rData.mBuildType));
                }

                if (mTextNum != null)
                {
                    mTextNum.text = rData.nNum.ToString();
                }
            }
        }

        /// <summary>
        /// Cell class for the condition list, registered on mCondScrollRect in BindCallBack.
        /// </summary>
        public class ResLoopScroll : UnityEngine.UI.Extends.ScrollCellBase
        {
            /// <summary>
            /// Event id carried by the BubbleEvent from OnClickItem; it has the same value as the
            /// panel's CLICK_UPGRADE.
            /// </summary>
            public const int UpgradeItemClick = 1001;

            private UnityEngine.UI.Extends.CText mText = null;
            private UnityEngine.UI.Extends.CImage mState = null;
            private Button mButton = null;
            private UnityEngine.UI.Extends.CText mButtonText = null;
            private UnityEngine.UI.Extends.CImage mBuildIcon = null;
            private UnityEngine.UI.Extends.CImage mResIcon = null;
            private UnityEngine.UI.CRawImage mItemIcon = null;
            private UnityEngine.UI.Extends.CButton mBtnShow = null;
            private ResLoopScrollItemData data = null;
            /// <summary>
            /// Looks up children by path and subscribes the two button listeners; Destroy removes
            /// exactly these two, so Init must have run first.
            /// </summary>
            public override void Init()
            {
                mResIcon = this.GetChild<CImage>("ResIcon");
                mText = this.GetChild<CText>("Text");

                mState = this.GetChild<CImage>("State");

                mButton = this.GetChild<Button>("CButton");
                mButton.onClick.AddListener(OnClickItem);
                mButtonText = this.GetChild<CText>("CButton/Text");

                mBuildIcon = this.GetChild<UnityEngine.UI.Extends.CImage>("BuildIcon");

                mItemIcon = this.GetChild<UnityEngine.UI.CRawImage>("RawIcon");

                mBtnShow = this.GetChild<UnityEngine.UI.Extends.CButton>("btnShow");
                mBtnShow.onClick.AddListener(OnClickBtnShow);
            }

            /// <summary>
            /// Marks the cell selected and bubbles UpgradeItemClick with the base class's m_data as
            /// the only object in the VarStore.
            /// </summary>
            private void OnClickItem()
            {
                Selected = true;
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(m_data);
                BubbleEvent bubbleEvent = new BubbleEvent(UpgradeItemClick, var);
                DispatchEvent(bubbleEvent);
            }

            /// <summary>
            /// Unsubscribes before dropping the button references, then releases the row data.
            /// </summary>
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
            /// The cast throws for any non-null value of another type. The icon visibility, sprite
            /// and texture are only updated when the value is non-null.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                data = (ResLoopScrollItemData)value;
                if (data != null)
                {
                    // Exactly one of the three icon objects is active for a given iconType. The
                    // Build icon is shown as laid out, with no sprite change.
                    mItemIcon.gameObject.SetActive(data.iconType == ResLoopScrollItemData.IconType.Item);
                    mResIcon.gameObject.SetActive(data.iconType == ResLoopScrollItemData.IconType.Res);
                    mBuildIcon.gameObject.SetActive(data.iconType == ResLoopScrollItemData.IconType.Build);
                    if (data.iconType == ResLoopScrollItemData.IconType.Res)
                    {
                        mResIcon.ChangeSprite(data.strIconName);
                    }
                    else if (data.iconType == ResLoopScrollItemData.IconType.Item)
                    {
                        API.UITools.SetRawImage(mItemIcon, Civilization.GameLogic.Define.ResourceDefine.ItemIcon, data.strIconName, "default", false);
                    }
                }

                mText.text = data.Condition;

                // The state image is greyed for every state other than SATISFY, NONE included.
                mState.SetGray(data.State != UPGRADEITEM_STATE.SATISFY);

                // Both branches hide the button; the GET_MORE branch also sets its label text.
                switch (data.State)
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
                // The info button appears only for unsatisfied rows that carry text, for example
                // the building-count row, which carries the localized mBuildInfo.Condition.
                mBtnShow.gameObject.SetActive(data.State != UPGRADEITEM_STATE.SATISFY && !string.IsNullOrEmpty(data.BtnShowStr));
            }

            /// <summary>
            /// Shows BtnShowStr as-is in an OK message box; the text was localized when the row was
            /// built.
            /// </summary>
            private void OnClickBtnShow()
            {
                if (data == null) return;

                API.CommonUI.ShowMsgBox(data.BtnShowStr, MessageBoxType.OK);
            }
        }

        /// <summary>
        /// Passes the panel's name and a flag to the IPanel base constructor.
        /// </summary>
        public AllianceBuildUPanel() : base("AllianceBuildUPanel", true)
        {
        }

        /// <summary>
        /// Panel-level event id; it has the same value as ResLoopScroll.UpgradeItemClick.
        /// </summary>
        public const int CLICK_UPGRADE = 1001;
        /// <summary>
        /// Dispatched by OnClickSureBuildHandler with the chosen name, building type and tile
        /// position.
        /// </summary>
        public const int CLICK_BUILDING_ALLIANCE = 1003;
        /// <summary>
        /// The "Sure" group is the confirm sub-panel opened by OnClickBuildHandler; it holds a
        /// label, a name input and confirm and close buttons.
        /// </summary>
        GameObject mSureObj = null;
        CText mSureLabel = null;
        CInputField mSureNameInput = null;
        Button mSureBtn = null;
        Button mSureCls = null;
        Button mClose = null;
        Button mMaskBtn = null;

        CText mNameLevel = null;
        CText mNextLevel = null;
        CText mMaxLevelTxt = null;
        CText mTipsTxt = null;
        /// <summary>
        /// Parent of the upgrade effect list, the condition list, both action buttons and the tips
        /// text; IsMaxLevel hides it at max level.
        /// </summary>
        GameObject mCanLevelObj = null;
        Button mUpgradeBtn = null;
        Button mBuildBtn = null;
        CText mNeedTimer = null;
        CText mTile = null;
        CRawImage mLeftIcon = null;
        CText mUpgradeBtnText = null;
        CText mDescTxt = null; // 右上角描述

        CText mUpgradeEffeTitle = null;

        CText mUpgradeCondTitle = null;
        LoopScrollRect effectScroll = null;
        LoopScrollRect mCondScrollRect = null;
        LoopScrollRect upgradeEffectScroll = null;

        /// <summary>
        /// Set by ShowUpgradeLvInfo and OnUpgradeTimer while a countdown is running.
        /// </summary>
        bool UpGrading = false;
        /// <summary>
        /// The position, level, count and order fields below are filled by OnShow from the incoming
        /// VarStore; which ones get set depends on the mode.
        /// </summary>
        int mnRegionID = 0;
        int mPosX = 0;
        int mPosY = 0;
        int mnResType = 0;
        int mnResLv = 0;
        int mBuildType = 0;
        int mBuildLevel = 0;
        /// <summary>
        /// Read as an Int64 in the UpgradeBuild branch of OnShow.
        /// </summary>
        long Time = 0;
        int mnAllianceLevel = 0;
        /// <summary>
        /// Compared in ShowCondScroll with the alliance-level cap for this building type; set only
        /// in NewBuild mode.
        /// </summary>
        int mexistingBuildCount = 0;
        int mnAllianceOrder = 0;
        bool mIsNewLand = false;
        bool mIsCivLand = false;
        /// <summary>
        /// Config row of the building. In NewBuild it is passed by the caller; in UpgradeBuild it
        /// is looked up by type. When it is null, the build click and most Show methods return
        /// early.
        /// </summary>
        DAllianceBuildInfo mBuildInfo = null;
        AllianceBuildUPanelSvr.UIType muiType;
        /// <summary>
        /// Rows checked by bSatisfyConditions; an empty list makes that check pass.
        /// </summary>
        List<ResLoopScrollItemData> mList = new List<ResLoopScrollItemData>();
        /// <summary>
        /// One id is shared by ShowUpgradeLvInfo, OnUpgradeTimer and OnDestroy, and any timer with
        /// it is destroyed before a new one is created, so at most one countdown with this id
        /// exists.
        /// </summary>
        private readonly string mStrTimeId = "FortUpgradeTime";
        /// <summary>
        /// Set as a side effect of GetBuildName and compared in OnClickSureBuildHandler to choose
        /// which name is sent.
        /// </summary>
        string mstrBuildNativeName = string.Empty;
        /// <summary>
        /// Resource amounts keyed by resource id. It is replaced with an empty dictionary in
        /// NewBuild and taken from the caller in UpgradeBuild. Only ConsTab entries whose id is a
        /// key here become condition rows.
        /// </summary>
        Dictionary<int, ResourceInfo> mResDic = new Dictionary<int, ResourceInfo>();

        private DAllianceBuildSer _allianceBuildSer = null;
        /// <summary>
        /// Fetched once and cached; used by OnShow to map a building type to its config row.
        /// </summary>
        private DAllianceBuildSer AllianceBuildSer
        {
            get
            {
                if (_allianceBuildSer == null)
                {
                    _allianceBuildSer = API.Serial.GetXmlSerializer<DAllianceBuildSer>();
                }
                return _allianceBuildSer;
            }
        }

        private DGuidBuildLevelConfSer _allianceLvSer = null;
        /// <summary>
        /// Fetched once and cached; supplies the per-level config and the max level.
        /// </summary>
        private DGuidBuildLevelConfSer AllianceLvSer
        {
            get
            {
                if (_allianceLvSer == null)
                {
                    _allianceLvSer = API.Serial.GetXmlSerializer<DGuidBuildLevelConfSer>();
                }
                return _allianceLvSer;
            }
        }

        /// <summary>
        /// Level 0 means a building not yet built, so there is no current-level row. Effect rows
        /// then show "0" as their current value.
        /// </summary>
        private DGuidBuildLevelConfInfo mCurrentLvInfo
        {
            get
            {
                if (mBuildLevel == 0)//新建
                {
                    return null;
                }
                else
                {
                    return AllianceLvSer.GetByLevel(mBuildType, mBuildLevel);
                }
            }
        }
        /// <summary>
        /// Always asks for mBuildLevel + 1, so a new building (level 0) reads the level-1 config;
        /// callers check the result for null.
        /// </summary>
        private DGuidBuildLevelConfInfo mNextLvInfo
        {
            get
            {
                return AllianceLvSer.GetByLevel(mBuildType, mBuildLevel + 1);
            }
        }

        /// <summary>
        /// Finds every widget by its hierarchy path and subscribes the handlers. The close button
        /// and the background mask share one handler. BindCallBack runs last because it needs the
        /// scroll references fetched here.
        /// </summary>
        public override void OnStart()
        {
            mClose = GetChild<Button>("BackGround/Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);
            //Left
            mCanLevelObj = GetChild("CanLevel");
            mTipsTxt = GetChild<CText>("CanLevel/Tips");
            mMaxLevelTxt = GetChild<CText>("MaxLevel");
            mNameLevel = GetChild<CText>("Left/ImgNameBg/NameLevel");
            mNextLevel = GetChild<CText>("CanLevel/NextLevel");
            mDescTxt = GetChild<CText>("Left/imgDesTitle/Desc");

            effectScroll = GetChild<LoopScrollRect>("Left/imgDesTitle/EffectScroll");
            upgradeEffectScroll = GetChild<LoopScrollRect>("CanLevel/UpgradeEffect");
            mCondScrollRect = GetChild<LoopScrollRect>("CanLevel/LoopScrollRect");

            mUpgradeBtn = GetChild<Button>("CanLevel/UpgradeBtn");
            mUpgradeBtn.onClick.AddListener(OnClickUpgradeHandler);
            mBuildBtn = GetChild<Button>("CanLevel/BuildBtn");
            mBuildBtn.onClick.AddListener(OnClickBuildHandler);
            mUpgradeBtnText = GetChild<CText>("CanLevel/UpgradeBtn/Text");

            mNeedTimer = GetChild<CText>("CanLevel/CButton/Timer");
            mTile = GetChild<CText>("BackGround/Tile");
            mLeftIcon = GetChild<CRawImage>("Left/Icon");

            mUpgradeEffeTitle = GetChild<CText>("CanLevel/imgLine/NextLevel");
            mUpgradeCondTitle = GetChild<CText>("CanLevel/imgUpgradeLine/txtUpgrade");
            mSureObj = GetChild("Sure");
            mSureLabel = GetChild<CText>("Sure/lbl");
            mSureNameInput = GetChild<CInputField>("Sure/name");
            if (mSureNameInput != null)
            {
                mSureNameInput.onValueChanged.AddListener(OnChangeCreatName);
                // Caps the raw character count at 32; OnChangeCreatName additionally trims input
                // whose measured length exceeds 32.
                mSureNameInput.characterLimit = 32;
            }
            mSureBtn = GetChild<Button>("Sure/Sure");
            mSureBtn.onClick.AddListener(OnClickSureBuildHandler);
            mSureCls = GetChild<Button>("Sure/BtnClose");
            mSureCls.onClick.AddListener(OnCloseSureHandler);
            BindCallBack();
        }

        /// <summary>
        /// Registers the cell class each list instantiates, and starts the condition list with
        /// index 0 selected.
        /// </summary>
        private void BindCallBack()
        {
            if (effectScroll != null)
            {
                effectScroll.SetCellClass<Civilization.GameLogic.UI.BuildEffectCell>();
            }
            if (upgradeEffectScroll != null)
            {
                upgradeEffectScroll.SetCellClass<Civilization.GameLogic.UI.BuildLevelUpEffectCell>();
            }
            if (mCondScrollRect != null)
            {
                mCondScrollRect.SetCellClass<ResLoopScroll>();
                mCondScrollRect.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears each list's cells and drops the references, then unsubscribes the action and
        /// confirm buttons; called from OnDestroy.
        /// </summary>
        private void UnBindCallBack()
        {
            if (effectScroll != null)
            {
                effectScroll.ClearCells();
                effectScroll = null;
            }
            if (mCondScrollRect != null)
            {
                mCondScrollRect.ClearCells();
                mCondScrollRect = null;
            }

            if (upgradeEffectScroll != null)
            {
                upgradeEffectScroll.ClearCells();
                upgradeEffectScroll = null;
            }

            if (mUpgradeBtn != null)
            {
                mUpgradeBtn.onClick.RemoveListener(OnClickUpgradeHandler);
                mUpgradeBtn = null;
            }
            if (mBuildBtn != null)
            {
                mBuildBtn.onClick.RemoveListener(OnClickBuildHandler);
                mBuildBtn = null;
            }
            if (mSureBtn != null)
            {
                mSureBtn.onClick.RemoveListener(OnClickSureBuildHandler);
                mSureBtn = null;
            }
            if (mSureCls != null)
            {
                mSureCls.onClick.RemoveListener(OnCloseSureHandler);
                mSureCls = null;
            }
        }

        /// <summary>
        /// 点击升级
        /// </summary>
        private void OnClickUpgradeHandler()
        {
            // The payload order is the action, then X, then Y. The request is sent without
            // checking conditions here; ShowCondScroll controls whether this button is
            // interactable.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)BUILD_ACTION.UPGRADE);
            var.AddInt(mPosX);
            var.AddInt(mPosY);
            Helper.Net.SendCustom((short)CUSTOM_NET_MSG.C2G_ALLIANCE_OPERATION_BUILD, var);

            // Closes the panel through the UI service using the AllianceBuildUPanelSvr type rather
            // than dispatching a close event.
            API.UIService.Close<AllianceBuildUPanelSvr>();
        }

        /// <summary>
        /// 点击建设
        /// </summary>
        private void OnClickBuildHandler()
        {
            // Does nothing without a config row. Unmet conditions show a system text for the
            // notice key from bSatisfyConditions. Otherwise it opens the confirm sub-panel with
            // the building's name in the label and a generated default name in the input.
            if (mBuildInfo == null)
            {
                return;
            }
            string strNotice = string.Empty;
            bool satisfy = bSatisfyConditions(ref strNotice);
            if (satisfy == false)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString(strNotice), SystemType.Text);
                return;
            }
            else
            {
                string name = string.Empty;
                if (mBuildInfo != null)
                {
                    name = API.Text.GetUIString(mBuildInfo.Name);
                }

                mSureObj.SetActive(true);
                mSureLabel.text = API.Text.GetUIString("AllianceBuildPanel5", name);
                mSureNameInput.text = GetBuildName(mPosX, mPosY, mBuildInfo);
            }
        }


        /// <summary>
        /// 返回建筑名字
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="buildInfo"></param>
        /// <returns></returns>
        private string GetBuildName(int x, int y, Civilization.GameLogic.Xml.Serializer.DAllianceBuildInfo buildInfo)
        {
            // Looks up the map area containing the tile on the first tile map and derives a city
            // key from the area's parent id.
            if (buildInfo == null)
            {
                return string.Empty;
            }
            UInt16 areaIndex = TileMap.list[0].mapData.GetAreaAt(x, y);
            Area area = TileMap.list[0].mapData.GetAreaByIndex(areaIndex);

            string sCityName = string.Empty;
            string sRegionName = string.Empty;
            string param = string.Empty;
            if (area != null)
            {
                int parent = area.parent;
                // A parent in the range [1001, 10030) splits into province = parent / 1000 and
                // region = parent % 1000. For example, 2015 gives province 2 and region 15, so the
                // key is "City-S2-R15". Any other parent, or a missing area, leaves the city name
                // empty.
                if (parent >= 1001 && parent < 10030)
                {
                    int provinceId = parent / 1000;
                    int regionId = parent % 1000;
                    sCityName = API.StringHelper.StringBuilder("City-S", provinceId, "-R", regionId);
                    sRegionName = API.Text.GetRegionString(sCityName);
                }
            }

            // Stores the combined name for OnClickSureBuildHandler and returns the processed form
            // that is shown in the input.
            mstrBuildNativeName = API.ChatDataTool.CombinedBuildName(sCityName, buildInfo.Name);
            param = API.ChatDataTool.ProcessBuildName(mstrBuildNativeName);
            return param;
        }

        /// <summary>
        /// Rejects an empty name and names containing filtered words with an OK message box.
        /// Otherwise it builds the payload: int 0, the name as a wide string, the building type, X,
        /// then Y.
        /// </summary>
        private void OnClickSureBuildHandler()
        {
            if (string.IsNullOrEmpty(mSureNameInput.text))
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceBuildPanel10"), MessageBoxType.OK);
                return;
            }

            if (API.mFilterManager.IsContainFilterWords(mSureNameInput.text))
            {
                API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode21109"), MessageBoxType.OK);
                return;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(0);
            //确认原生名字
            if (API.ChatDataTool.ProcessBuildName(mstrBuildNativeName) == mSureNameInput.text)
            {
                var.AddWideStr(mstrBuildNativeName);
            }
            else
            {
                if (API.mFilterManager.IsContainFilterWords(mSureNameInput.text))
                {
                    mSureNameInput.text = API.mFilterManager.FilterWords(mSureNameInput.text, "*", false);
                }
                var.AddWideStr(mSureNameInput.text);
            }
            var.AddInt(mBuildType);
            var.AddInt(mPosX);
            var.AddInt(mPosY);

            // The build request goes out as a UIEvent for a listener outside this panel, and a
            // close BubbleEvent follows it.
            UIEvent uiEvent = new UIEvent(CLICK_BUILDING_ALLIANCE, var);
            DispatchEvent(uiEvent);
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Only hides the confirm sub-panel; the generated name and the stored native name are
        /// kept.
        /// </summary>
        private void OnCloseSureHandler()
        {
            mSureObj.SetActive(false);
        }

        /// <summary>
        /// Shared by the close button and the mask; it requests closing by bubbling UIEVENT_CLOSE.
        /// </summary>
        private void OnClickCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Sends the same close id as a UIEvent instead of a BubbleEvent.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 检查建筑满足条件
        /// </summary>
        /// <param name="strNotice"></param>
        /// <returns></returns>
        private bool bSatisfyConditions(ref string strNotice)
        {
            // Returns false at the first GET_MORE row and sets the notice key "UILessRes".
            // SATISFY, NONE and null entries are skipped, so a null or empty list returns true.
            if (mList != null && mList.Count > 0)
            {
                ResLoopScrollItemData itemData = null;
                for (int i = 0; i < mList.Count; i++)
                {
                    itemData = mList[i];
                    if (itemData != null)
                    {
                        if (itemData.State == UPGRADEITEM_STATE.SATISFY)
                            continue;
                        if (itemData.State == UPGRADEITEM_STATE.GET_MORE)
                        {
                            strNotice = "UILessRes";
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        //显示新建要刷新的信息
        private void ShowNewBuildInfo(int gridLv)
        {
            // Refreshes in the order name and description, texture, next-level effects, then
            // conditions; the condition pass also sets the build button and tips.
            ShowNameAndDesc();
            ShowTexture();
            ShowEffectScroll();

            //显示满足条件
            ShowCondScroll();
        }

        /// <summary>
        /// 显示升级的时候需要的信息
        /// </summary>
        /// <param name="finshUpgradeTime">这里还是用finish upgrade time吧，服务器还在tick</param>
        /// <param name="currentLv"></param>
        private void ShowUpgradeLvInfo(long finshUpgradeTime, int currentLv)
        {
            // Any earlier countdown is destroyed first. The remaining time is the finish timestamp
            // minus the server time, so OnShow's finish time of 0 takes the not-upgrading branch.
            if (Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Helper.Timer.DestroyTimer(mStrTimeId);
            }
            long lDelSecs = finshUpgradeTime - API.GameTime.GetServerTimestamp;

            if (lDelSecs > 0)
            {
                UpGrading = true;
                if (mUpgradeBtnText != null)
                {
                    mUpgradeBtnText.text = API.Text.GetUIString("BuildDetail004");
                }
                if (mTipsTxt != null)
                {
                    DateTime dtDelSepan = new DateTime();
                    // The seconds are added to DateTime's zero value and its clock fields are
                    // printed. For example, 3725 seconds shows as 01:02:05.
                    dtDelSepan = dtDelSepan.AddSeconds(lDelSecs);
                    mTipsTxt.gameObject.SetActive(true);
                    mTipsTxt.text = API.StringHelper.StringBuilder(dtDelSepan.Hour.ToString("00"), ":", dtDelSepan.Minute.ToString("00"), ":", dtDelSepan.Second.ToString("00"));
                    // The countdown starts only when the tips text exists; OnUpgradeTimer then
                    // refreshes the text on each tick.
                    Helper.Timer.CreateCountTimer(mStrTimeId, lDelSecs, OnUpgradeTimer);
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
            // The name and texture are refreshed even at max level. IsMaxLevel then hides the
            // upgrade section and the method returns before the effect and condition lists are
            // built.
            ShowNameAndDesc();
            ShowTexture();

            if (IsMaxLevel())
            {
                return;
            }

            ShowEffectScroll();

            //显示满足条件
            ShowCondScroll();
        }

        /// <summary>
        /// 是否满级
        /// </summary>
        /// <returns></returns>
        private bool IsMaxLevel()
        {
            // Only UpgradeBuild can be at max level. As a side effect, it switches between the
            // max-level text and the CanLevel group. In NewBuild it returns false without touching
            // either, because OnShow sets them for that mode.
            if (muiType == AllianceBuildUPanelSvr.UIType.UpgradeBuild)
            {
                if (mBuildLevel >= AllianceLvSer.GetMaxLevel(mBuildType))
                {
                    mMaxLevelTxt.text = API.Text.GetUIString("UIBuildMaxLevel");
                    mMaxLevelTxt.gameObject.SetActive(true);
                    mCanLevelObj.SetActive(false);
                    return true;
                }
                else
                {
                    mMaxLevelTxt.gameObject.SetActive(false);
                    mCanLevelObj.SetActive(true);
                    return false;
                }
            }
            return false;
        }


        private void ShowNameAndDesc()
        {
            // Returns early if the config row or the effect serializer is missing. The name gets a
            // level suffix in UpgradeBuild. NewBuild shows the plain description text, while
            // UpgradeBuild fills the effect list with the current level's buff.
            EffectTypeSerializer effectSer = API.Serial.GetSerializer<EffectTypeSerializer>();
            if (mBuildInfo == null || effectSer == null) return;
            if (mNameLevel != null)
            {
                if (muiType == AllianceBuildUPanelSvr.UIType.NewBuild)
                {
                    mNameLevel.text = API.Text.GetUIString(mBuildInfo.Name);
                }
                else
                {
                    mNameLevel.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildInfo.Name), API.Text.GetUIString("Global_Level", mBuildLevel));
                }
            }
            mTile.text = API.Text.GetUIString(mBuildInfo.Name);

            //描述 + 条件
            effectScroll.gameObject.SetActive(muiType != AllianceBuildUPanelSvr.UIType.NewBuild);
            mDescTxt.gameObject.SetActive(muiType == AllianceBuildUPanelSvr.UIType.NewBuild);
            if (muiType == AllianceBuildUPanelSvr.UIType.NewBuild)
            {
                mDescTxt.text = API.Text.GetUIString(mBuildInfo.Desc);
            }
            else
            {
                List<BuildLevelUpEffect> curEffectData = GetEffectData(true);
                if (effectScroll != null && curEffectData != null)
                {
                    effectScroll.ClearCells();
                    // Each list refresh clears the cells, hands over a fresh ArrayList copy of the
                    // rows, then refills; ShowEffectScroll and ShowCondScroll use the same
                    // sequence.
                    effectScroll.SetObjectsToFill(new ArrayList(curEffectData));
                    effectScroll.RefillCells();
                }
            }
        }

        private void ShowTexture()
        {
            if (mBuildInfo != null)
            {
                // The atlas path is the fixed prefix plus the configured TextureName. If the atlas
                // fails to load, the previous texture stays.
                string strPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", mBuildInfo.TextureName);
                UIAtlas uiAtlas = Helper.Asset.LoadAsset<UIAtlas>(strPath);
                if (uiAtlas != null)
                {
                    mLeftIcon.texture = uiAtlas.texture;
                }
            }
        }

        /// <summary>
        /// With getCurrent false, it lists the next level's effects: durability (current to next),
        /// army capacity when the next value is positive, and the next buff's description. With
        /// getCurrent true, it lists only the current buff. Returns null when the config row or
        /// serializer is missing, and an empty list when the needed level row is absent.
        /// </summary>
        private List<BuildLevelUpEffect> GetEffectData(bool getCurrent)
        {
            EffectTypeSerializer effectSer = API.Serial.GetSerializer<EffectTypeSerializer>();
            if (mBuildInfo == null || effectSer == null) return null;
            List<BuildLevelUpEffect> effectData = new List<BuildLevelUpEffect>();
            DGuidBuildLevelConfInfo currentInfo = mCurrentLvInfo;
            DGuidBuildLevelConfInfo nextInfo = mNextLvInfo;
            if (!getCurrent && nextInfo != null)
            {
                BuildLevelUpEffect durEffect = new BuildLevelUpEffect();
                durEffect.PropName = API.Text.GetUIString("UIFortPanel003");
                if (currentInfo == null)
                {
                    durEffect.Current = "0";
                }
                else
                {
                    // For example, moving from a level with MaxDur 5000 to one with 8000 gives a
                    // durability row showing "5000" then "8000"; from level 0 the current value
                    // shows as "0".
                    durEffect.Current = currentInfo.MaxDur.ToString();
                }
                durEffect.Next = nextInfo.MaxDur.ToString();
                effectData.Add(durEffect);

                if (nextInfo.ArmyCapa > 0)
                {
                    BuildLevelUpEffect soldierEffect = new BuildLevelUpEffect();
                    soldierEffect.PropName = API.Text.GetUIString("UIFortPanel002");
                    soldierEffect.IsBuffDes = false;
                    soldierEffect.Current = currentInfo == null ? "0" : currentInfo.ArmyCapa.ToString();
                    soldierEffect.Next = nextInfo.ArmyCapa.ToString();
                    effectData.Add(soldierEffect);
                }

                EffectTypeInfo info = effectSer.GetEffectTypeInfo(nextInfo.BuffID);
                if (info != null)
                {
                    BuildLevelUpEffect buffEffect = new BuildLevelUpEffect();
                    buffEffect.IsBuffDes = true;
                    buffEffect.PropName = API.Text.GetBuffString(info.Des);
                    effectData.Add(buffEffect);
                }
            }
            else if (getCurrent && currentInfo != null)
            {
                EffectTypeInfo info = effectSer.GetEffectTypeInfo(currentInfo.BuffID);
                if (info != null)
                {
                    BuildLevelUpEffect buffEffect = new BuildLevelUpEffect();
                    buffEffect.IsBuffDes = true;
                    buffEffect.PropName = API.Text.GetBuffString(info.Des);
                    effectData.Add(buffEffect);
                }
            }
            return effectData;
        }
        /// <summary>
        /// 显示下一等级的需求效果
        /// </summary>
        private void ShowEffectScroll()
        {
            // Fills the upgrade effect list with next-level rows; a null result leaves the list as
            // it was.
            List<BuildLevelUpEffect> upgradeEffectData = GetEffectData(false);
            if (upgradeEffectScroll != null && upgradeEffectData != null)
            {
                upgradeEffectScroll.ClearCells();
                upgradeEffectScroll.SetObjectsToFill(new ArrayList(upgradeEffectData));
                upgradeEffectScroll.RefillCells();
            }
        }

        /// <summary>
        /// 建造条件（下个等级的条件）
        /// </summary>
        private void ShowCondScroll()
        {
            // Builds every condition row for the next level, fills the condition list, then
            // enables or disables the mode's action button depending on whether any row is in the
            // GET_MORE state.
            if (mBuildInfo == null)
                return;

            DGuidBuildLevelConfInfo nextLevelInfo = mNextLvInfo;

            DLevelConfigNWSerializer alLevelConfigSer = API.Serial.GetXmlSerializer<DLevelConfigNWSerializer>();
            ResourcesIconSerializer resSer = API.Serial.GetSerializer<ResourcesIconSerializer>();

            CapitalService capitalSer = API.DataService.Get<CapitalService>();
            ResourceInfoService resInfoSer = API.DataService.Get<ResourceInfoService>();
            List<ResLoopScrollItemData> condDataList = new List<ResLoopScrollItemData>();
            ResLoopScrollItemData itemData = null;

            // Both templates use the same key, so satisfied and unsatisfied rows share wording;
            // only the red wrapping in SetResCellData tells them apart.
            string status = "PersonBuilding14";
            string colorStatus = "PersonBuilding14";
            //判断资源是否满足
            if (nextLevelInfo != null && capitalSer != null && resSer != null && resInfoSer != null && alLevelConfigSer != null)
            {
                //世界趋势
                if (nextLevelInfo.EraLimit != null && nextLevelInfo.EraLimit.Count > 0)
                {
                    itemData = new ResLoopScrollItemData();
                    // Only the first era entry is used, and its ItemName is read as the era id.
                    itemData.SetEraLimt(nextLevelInfo.EraLimit[0].ItemName);
                    condDataList.Add(itemData);
                }
                if (muiType == AllianceBuildUPanelSvr.UIType.NewBuild)
                {
                    string condStr = string.Empty;
                    bool unConditioned = true;

                    //建筑类型个数
                    DLvelConfigNWInfo limitInfo = alLevelConfigSer.GetLevelConfig(mnAllianceLevel);
                    if (limitInfo != null && limitInfo.buildCount != null && limitInfo.buildCount.ContainsKey(mBuildType))
                    {
                        string strCondition = API.Text.GetUIString(mBuildInfo.Condition);

                        itemData = new ResLoopScrollItemData();
                        int canBuildNum = limitInfo.buildCount[mBuildType];
                        if (mexistingBuildCount < canBuildNum)
                        {
                            condStr = API.Text.GetUIString("PersonBuilding03", mexistingBuildCount, canBuildNum);
                            unConditioned = true;
                        }
                        else
                        {
                            int needAllianceLv = alLevelConfigSer.GetMinAllianceLevel(mBuildType, mexistingBuildCount + 1);

                            if (mnAllianceLevel < nextLevelInfo.GuildLevelLimit)
                            {
                                condStr = API.Text.GetUIString("UI_AllianceLvUnlock", nextLevelInfo.GuildLevelLimit.ToString());
                            }
                            else if (needAllianceLv > 0)
                            {
                                condStr = API.Text.GetUIString("UI_AllianceLvGetMore", mexistingBuildCount.ToString(), canBuildNum.ToString(), needAllianceLv.ToString());
                            }
                            else
                            {
                                condStr = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("PersonBuilding04", mexistingBuildCount, canBuildNum));
                            }
                            unConditioned = false;
                        }
                        // Built with the bool overload, so an unmet limit gives NONE and does not
                        // disable the build button by itself. The condition text goes into
                        // BtnShowStr for the row's info button.
                        itemData.SetResCellData("", condStr, unConditioned, ResLoopScrollItemData.IconType.Build, strCondition);

                        condDataList.Add(itemData);
                    }

                    itemData = new ResLoopScrollItemData();
                    // A missing build right also yields a NONE row: shown greyed but not blocking.
                    if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_BUILD_GUILD_BUILD))
                    {
                        itemData.SetResCellData("", API.Text.GetUIString("AllianceBuildPanel7"), true, ResLoopScrollItemData.IconType.Build);
                    }
                    else
                    {
                        itemData.SetResCellData("", API.Text.GetUIString("AllianceBuildPanel7"), false, ResLoopScrollItemData.IconType.Build);
                    }

                    condDataList.Add(itemData);
                    if (nextLevelInfo.BuildConsOrder > 0)
                    {
                        itemData = new ResLoopScrollItemData();
                        // The alliance order cost is written through the satisfied and unsatisfied
                        // templates, with the Item icon named "AllianceOrder".
                        itemData.SetResCellData("AllianceOrder", "UI_CityDeclare02", "UI_UnsufficientAllianceOrder", nextLevelInfo.BuildConsOrder, mnAllianceOrder, ResLoopScrollItemData.IconType.Item);
                        condDataList.Add(itemData);
                    }
                }
                else
                {
                    //行动力
                    if (nextLevelInfo.LevelUpConsOrder > 0)
                    {
                        itemData = new ResLoopScrollItemData();
                        // In upgrade mode the order cost is shown as plain need/have text instead.
                        itemData.SetResCellData((long)nextLevelInfo.LevelUpConsOrder, mnAllianceOrder, "AllianceOrder", ResLoopScrollItemData.IconType.Item);
                        condDataList.Add(itemData);
                    }
                }

                II_ItemInfo consumeInfo = null;
                if (mResDic != null && mResDic.Count > 0 && nextLevelInfo.ConsTab.Count > 0)
                {
                    for (int i = 0; i < nextLevelInfo.ConsTab.Count; i++)
                    {
                        consumeInfo = nextLevelInfo.ConsTab[i];
                        if (consumeInfo != null)
                        {
                            // Only resources present in the passed dictionary are listed. In
                            // NewBuild mode the dictionary is empty.
                            if (mResDic.ContainsKey(consumeInfo.ItemName))
                            {
                                if (consumeInfo.ItemVaule > 0)
                                {
                                    itemData = new ResLoopScrollItemData();
                                    itemData.SetResCellData(consumeInfo.ItemName, consumeInfo.ItemVaule, mResDic[consumeInfo.ItemName].lNum);
                                    condDataList.Add(itemData);
                                }
                            }
                        }
                    }
                }

                //升级资金消耗
                for (int i = 0; i < nextLevelInfo.UpgradeCapitalConsume.Count; i++)
                {
                    consumeInfo = nextLevelInfo.UpgradeCapitalConsume[i];
                    if (consumeInfo != null)
                    {
                        if (consumeInfo.ItemVaule > 0)
                        {
                            itemData = new ResLoopScrollItemData();
                            // Capital id FOOD maps to the "Copper" label and the held copper
                            // amount. Any other id maps to "Silver" and the held silver amount.
                            // The icon key is "UICapTypeIcon" plus the id.
                            itemData.SetResCellData(API.Text.GetUIString("UICapTypeIcon" + consumeInfo.ItemName),
                                API.Text.GetUIString(consumeInfo.ItemName == (int)MONEY_TYPE.FOOD ? "Copper" : "Silver"),
                                status, colorStatus, consumeInfo.ItemVaule, consumeInfo.ItemName == (int)MONEY_TYPE.FOOD ? capitalSer.Copprer : capitalSer.Silver);
                            condDataList.Add(itemData);
                        }
                    }
                }

                //物品升级消耗
                if (nextLevelInfo.ItemConsume != null && nextLevelInfo.ItemConsume.Count > 0)
                {
                    for (int i = 0; i < nextLevelInfo.ItemConsume.Count; i++)
                    {
                        // The held count comes from the material card service. Items without a
                        // super-item config row are skipped, and an empty Icon falls back to
                        // ImgBg.
                        int count = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(nextLevelInfo.ItemConsume[i].ItemName);

                        DSuperItemInfo superInfo = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(nextLevelInfo.ItemConsume[i].ItemName);
                        if (superInfo == null)
                            continue;

                        string iconName = superInfo.Icon;
                        if (string.IsNullOrEmpty(iconName))
                            iconName = superInfo.ImgBg;

                        itemData = new ResLoopScrollItemData();
                        itemData.SetResCellData(iconName
                            , API.Text.GetStringPlus(superInfo.Name)
                            , status
                            , colorStatus
                            , nextLevelInfo.ItemConsume[i].ItemVaule
                            , count
                            , ResLoopScrollItemData.IconType.Item);
                        condDataList.Add(itemData);
                    }
                }

                if (nextLevelInfo.UpgradeResourceConsume != null)
                {
                    List<II_ItemInfo> resConsume = nextLevelInfo.UpgradeResourceConsume;
                    for (int i = 0; i < resConsume.Count; i++)
                    {
                        // Resources that the resource service does not know, or that have a zero
                        // amount, are skipped; the held amount is the service's lNum.
                        ResourceInfo info = resInfoSer.GetResource((ResType)resConsume[i].ItemName);
                        if (info == null) continue;
                        if (resConsume[i].ItemVaule == 0) continue;
                        itemData = new ResLoopScrollItemData();
                        itemData.SetResCellData(resSer.GetResSpriteName(resConsume[i].ItemName), API.Text.GetUIString(resSer.GetResName(resConsume[i].ItemName)), status, colorStatus, resConsume[i].ItemVaule, info.lNum);
                        condDataList.Add(itemData);
                    }
                }
            }
            if (mCondScrollRect != null)
            {
                //重复利用表格cell 不需要每次都new
                mCondScrollRect.ClearCells();
                mCondScrollRect.SetObjectsToFill(new ArrayList(condDataList));
                mCondScrollRect.RefillCells();
            }

            //是否都已满足
            bool bCanUpgrade = true;
            for (int i = 0; i < condDataList.Count; ++i)
            {
                if (condDataList[i].State == UPGRADEITEM_STATE.GET_MORE)
                {
                    bCanUpgrade = false;
                    break;
                }
            }
            if (muiType == AllianceBuildUPanelSvr.UIType.NewBuild)
            {
                mBuildBtn.interactable = bCanUpgrade;
                mTipsTxt.gameObject.SetActive(!bCanUpgrade);
                if (!bCanUpgrade)
                {
                    mTipsTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_PersonalBuildBuild_Tip"));
                }
            }
            else
            {
                mUpgradeBtn.interactable = bCanUpgrade;
                mTipsTxt.gameObject.SetActive(!bCanUpgrade);
                if (!bCanUpgrade)
                {
                    mTipsTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_FortUpgrade_Tip"));
                }
            }
        }

        /// <summary>
        /// Comparison that places a non-satisfied left row ahead of the right row. For example,
        /// NONE against SATISFY returns -1, SATISFY against GET_MORE returns 1, and two satisfied
        /// rows return 0. A null on either side returns 0.
        /// </summary>
        private int SortResLoopScrollItemData(ResLoopScrollItemData l, ResLoopScrollItemData r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            if (l.State != UPGRADEITEM_STATE.SATISFY)
            {
                return -1;
            }
            else if (r.State != UPGRADEITEM_STATE.SATISFY)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Maps the current tile to its area parent on the first tile map, and returns the resource
        /// id pair for a city of the given type in that sub-region. Returns null when the tile or
        /// the tile map is missing.
        /// </summary>
        private ResIDMaperPair GetResIdMaper(int cityType)
        {
            Tile tile = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetTileByDataCoord(mPosX, mPosY);
            if (tile == null)
                return null;
            if (TileMap.list.Count < 1)
                return null;
            TileMap map = TileMap.list[0];
            if (map == null)
                return null;
            int id = map.GetRegionClass().GetAreaParent(tile.area.index);

            // The city resource class plus cityType is combined with the fixed values 1 and 0
            // before the lookup.
            uint resId = (uint)((int)RESOURCE_CLASS.RESCLASS_CITY + cityType);
            uint combinId = API.MapTools.GetCombinResID(resId, 1, 0);

            return ResIDMaper.Get().GetResoucePairWithSubReginID(combinId, id, 0);
        }

        #region

        /// <summary>
        /// Receives the remaining seconds on each tick. Zero or less clears the upgrading flag, the
        /// timer text and the tips, then destroys the timer. A positive count, for example 59,
        /// shows 00:00:59.
        /// </summary>
        private void OnUpgradeTimer(int iCount, VarStore varStore)
        {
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
                Helper.Timer.DestroyTimer(mStrTimeId);
            }
            else
            {
                UpGrading = true;
                if (mTipsTxt != null)
                {
                    DateTime dtDelSepan = new DateTime();
                    dtDelSepan = dtDelSepan.AddSeconds(iCount);
                    mTipsTxt.text = API.StringHelper.StringBuilder(dtDelSepan.Hour.ToString("00"), ":", dtDelSepan.Minute.ToString("00"), ":", dtDelSepan.Second.ToString("00"));
                    mTipsTxt.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Picks the headings for the effect and condition sections according to the mode.
        /// </summary>
        private void ShowTitle(bool isNewBuild)
        {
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



        #endregion

        /// <summary>
        /// The VarStore is read in a fixed order that the caller must match. The first int is the
        /// mode. NewBuild then reads X, Y, resource level, resource type, region id, the config
        /// row, alliance level, alliance order and the existing count. UpgradeBuild then reads X,
        /// Y, type, level, an Int64 time, the resource dictionary, alliance level and alliance
        /// order. A null or empty store leaves the panel unchanged.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            if (varStore != null && varStore.GetCount() > 0)
            {
                int count = 0;
                muiType = (AllianceBuildUPanelSvr.UIType)varStore.GetInt(count++);

                switch (muiType)
                {
                    case AllianceBuildUPanelSvr.UIType.NewBuild:
                        ShowTitle(true);
                        mPosX = varStore.GetInt(count++);
                        mPosY = varStore.GetInt(count++);
                        mnResLv = varStore.GetInt(count++);
                        mnResType = varStore.GetInt(count++);
                        mnRegionID = varStore.GetInt(count++);
                        mBuildInfo = varStore.GetObject(count++) as DAllianceBuildInfo;
                        mnAllianceLevel = varStore.GetInt(count++);
                        mnAllianceOrder = varStore.GetInt(count++);
                        mexistingBuildCount = varStore.GetInt(count++);
                        // Level 0 makes mCurrentLvInfo null and points mNextLvInfo at level 1. The
                        // empty dictionary keeps ConsTab costs out of the list.
                        mBuildLevel = 0;
                        mResDic = new Dictionary<int, ResourceInfo>();
                        mMaxLevelTxt.gameObject.SetActive(false);
                        mCanLevelObj.SetActive(true);

                        // The type is taken from the passed config row, so the level lookups use
                        // the same building as the displayed name.
                        mBuildType = mBuildInfo.Type;
                        mUpgradeBtn.gameObject.SetActive(false);
                        mBuildBtn.gameObject.SetActive(true);

                        SetRegionValue(mnRegionID);

                        ShowNewBuildInfo(mnResLv);

                        break;
                    case AllianceBuildUPanelSvr.UIType.UpgradeBuild:
                        ShowTitle(false);
                        mPosX = varStore.GetInt(count++);
                        mPosY = varStore.GetInt(count++);
                        mBuildType = varStore.GetInt(count++);
                        mBuildLevel = varStore.GetInt(count++);
                        Time = varStore.GetInt64(count++);
                        // The "as" cast gives null for any other object type; ShowCondScroll
                        // checks for null before reading the dictionary.
                        mResDic = varStore.GetObject(count++) as Dictionary<int, ResourceInfo>;
                        mnAllianceLevel = varStore.GetInt(count++);
                        mnAllianceOrder = varStore.GetInt(count++);

                        // In this mode the config row is looked up from the building type instead
                        // of being passed in.
                        mBuildInfo = AllianceBuildSer.GetByType(mBuildType);


                        mUpgradeBtn.gameObject.SetActive(true);
                        mBuildBtn.gameObject.SetActive(false);
                        SetRegionValue(mnRegionID);
                        // A finish time of 0 puts the countdown into the not-upgrading state.
                        ShowUpgradeLvInfo(0, mnResLv);

                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Resolves the region's province and asks the ancient-country config for its land types,
        /// then records whether they include NewLand and Neutral.
        /// </summary>
        private void SetRegionValue(int regionID)
        {
            AncientCountrySerializer ancientCountrySer = API.Serial.GetXmlSerializer<AncientCountrySerializer>();
            if (ancientCountrySer != null)
            {
                int provinceId = WorldMapManager.Instance.GetRegionProvinceId(regionID);
                List<LandType> landType = null;
                AncientCountryInfo country = ancientCountrySer.GetLandType(provinceId, ref landType);
                mIsNewLand = landType.Contains(LandType.NewLand);
                mIsCivLand = landType.Contains(LandType.Neutral);
            }
        }
        /// <summary>
        /// In case of emoji input
        /// </summary>
        /// <param name="arg0"></param>     
        private void OnChangeCreatName(string arg0)
        {
            // Whenever the measured length exceeds 32, the last character is removed, so each
            // change trims at most one character.
            int len = API.UITools.GetStrLength(mSureNameInput.text);
            if (len > 32)
            {
                //终止输入，避免emoji作怪
                mSureNameInput.text = mSureNameInput.text.Remove(mSureNameInput.text.Length - 1);
            }
        }
        /// <summary>
        /// Adds nothing beyond the base hide; the countdown timer keeps running until OnDestroy or
        /// its own end.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Stops any countdown, unsubscribes the name input, unbinds the lists and buttons, and
        /// drops the config row before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Helper.Timer.DestroyTimer(mStrTimeId);
            }
            if (mSureNameInput != null)
            {
                mSureNameInput.onValueChanged.RemoveListener(OnChangeCreatName);
            }
            UnBindCallBack();
            mBuildInfo = null;
            base.OnDestroy();
        }
    }
}
