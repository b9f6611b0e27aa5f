/*
 * Builds the player's holdings panel from two parts switched by bottom tabs: a land list grouped
 * under ten category toggles with sortable rows, and a separate resource-harvest list. Callers
 * feed data through the Init methods. InitLandData rebuilds the per-category lists, registers them
 * in mResDataDic, restarts a one-second timer that counts down abandon times and refreshes the
 * counters. ShowResGridByToggle then merges the lists of every ticked toggle into
 * mAllShowLandresList and hands a copy to the scroll view. Toggle states are saved to PlayerPrefs
 * and restored by ShowResGridByLocal, and the last sort key and direction are kept so each rebuild
 * reapplies them. OnStart must run first, since every handler uses the widgets it looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Lifecycle overrides wire widgets in OnStart, pick the visible part in OnShow and unwire
    /// everything in OnDestroy; the data-loading methods are public and are called from outside
    /// after the panel has started.
    /// </summary>
    public class PlayerResInfoPanel : IPanel
    {
        #region 成员变量
        //读取Excel配表
        private Civilization.Lanuch.Serializer.ResourcesBlockSerializer _resourcesBlockSer;
        /// <summary>
        /// Fetches the block-name serializer on first use and caches it, so the many GetBlockName
        /// calls in InitLandData share one instance; if the lookup returns null it is simply tried
        /// again on the next access.
        /// </summary>
        private Civilization.Lanuch.Serializer.ResourcesBlockSerializer ResourcesBlockSer
        {
            get
            {
                if (_resourcesBlockSer == null)
                    _resourcesBlockSer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.ResourcesBlockSerializer>();
                return _resourcesBlockSer;
            }
        }

        /// <summary>
        /// panel初始化打开的类型
        /// </summary>
        public enum InitShowType
        {
            /// <summary>
            /// None is -1, so the implicit numbering makes ShowLandInfo 0 and ShowHarvestInfo 1;
            /// OnShow casts the first int of its VarStore to this type and logs any other value as
            /// an error.
            /// </summary>
            None = -1,
            ShowLandInfo,
            ShowHarvestInfo,
        }
        //------------------------------------------------------------ 低部菜单变量
        private Button mBtnSortType;
        private Button mBtnSortLevel;
        private Button mBtnSortState;

        /// <summary>
        /// Arrow icons of the sort buttons; their x rotation, 0 or 180 degrees, is what
        /// OnClickSortButton reads to decide the next sort direction.
        /// </summary>
        private UnityEngine.UI.Extends.CImage mImageSortType;
        private UnityEngine.UI.Extends.CImage mImageSortLevel;
        private UnityEngine.UI.Extends.CImage mImageSortState;

        /// <summary>
        /// Highlight objects, shown only on the active sort button by RefreshButtonState.
        /// </summary>
        private GameObject mObjSortTypeSelected;
        private GameObject mObjSortLevelSelected;
        private GameObject mObjSortStateSelected;

        UnityEngine.UI.Extends.CButton mbtnClose;      // 关闭按钮
        UnityEngine.UI.Extends.CButton mbtnChooseAll;      // 全选按钮
        /// <summary>
        /// Marker on the select-all button, shown while mblChooseAll is true; OnStart turns it on
        /// to match the flag's initial value.
        /// </summary>
        GameObject     mChooseSelect;

        UnityEngine.UI.Extends.CButton mbtnChooseLandInfo;   // 土地信息按钮
        GameObject mobjSelectChooseLand;         // 土地信息高亮
        UnityEngine.UI.Extends.CButton mbtnChooseResHarvestInfo;   // 资源收集信息按钮
        GameObject     mobjSelectResHarvest;         // 资源收集高亮

        /// <summary>
        /// Bg and Mask both receive the same background texture in OnStart when they are present in
        /// the prefab.
        /// </summary>
        private RawImage mBg;
        private RawImage mMask;
        //---------------------------------------------------------- 土地信息面板

        private bool mblChooseAll = true;                                 // 是否全部选中
        /// <summary>
        /// One toggle per land category. Slot i selects the list stored under (LandInfoType)i in
        /// mResDataDic, so slot order must match that enum's numeric values; OnStart fills slot 6
        /// from button6 and slot 5 from button7.
        /// </summary>
        private UnityEngine.UI.Extends.CToggle[] mToggleArray = new UnityEngine.UI.Extends.CToggle[10];        //选择Toggle
        /// <summary>
        /// PlayerPrefs key under which the ten toggle states are saved as comma-separated 1 or 0
        /// digits, so the choice persists only on this device.
        /// </summary>
        public const string PlayerResToggleValue = "PlayerResToggleValue";//只保存选择本地
        /// <summary>
        /// Event ids this panel dispatches for a cell's go-to, abandon and go-back actions;
        /// cancel-drop is passed on under the cell's own event id instead of a constant here.
        /// </summary>
        private const int PanelEventGoTo = 2;
        private const int PanelEventAbandon = 4;
        private const int PanelEventGoBack = 6;
        /// <summary>
        /// Last sort key chosen; as a field it starts at None, for which SortByType leaves the
        /// order unchanged, so rows stay in slot order until a sort button is pressed.
        /// </summary>
        private eSortType mSortType;
        /// <summary>
        /// Working copy of the toggle states, filled from PlayerPrefs in ShowResGridByLocal and
        /// from the live toggles in OnToggleValueChange before saving.
        /// </summary>
        private bool[] mToggleLocalArray = new bool[10];
        /// <summary>
        /// Counter texts under each toggle, using the same slot numbering as mToggleArray,
        /// including the button6 and button7 swap; ShowResCountInfo writes all ten.
        /// </summary>
        UnityEngine.UI.Extends.CText[] mlbSumsArray = new UnityEngine.UI.Extends.CText[10];       // 类型总数
        /// <summary>
        /// Slot of the most recently clicked toggle, cast to LandInfoType; it and mblToggleIsOn
        /// below are set together by OnToggleValueChange.
        /// </summary>
        PlayerInfoHelper.LandInfoType mCurClickType = PlayerInfoHelper.LandInfoType.None;

        bool mblToggleIsOn = true;
        /// <summary>
        /// Land list scroll view; its cells are PlayerResInfoCell and it is only ever fed ArrayList
        /// copies of mAllShowLandresList.
        /// </summary>
        private UnityEngine.UI.Extends.LoopVerticalScrollRect mResRect;
        GameObject mResInfoNode;

        /// <summary>
        /// Special-resource rows keyed by LandresInfo.Coord. Each row added here is added to
        /// mSpecialList in the same step, so the dictionary blocks duplicate coordinates and its
        /// Count is what the special counter shows.
        /// </summary>
        private Dictionary<int, PlayerInfoHelper.LandresInfo> mSpecialDic = new Dictionary<int, PlayerInfoHelper.LandresInfo>();
        /// <summary>
        /// Per-category row lists. InitLandData clears and refills food, wood, stone, iron, base
        /// land and personal builds; sub cities, attach cities and others are filled by their own
        /// Init methods.
        /// </summary>
        private List<PlayerInfoHelper.LandresInfo> mSubCityList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mAttachCityList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mSpecialList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mFoodList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mWoodList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mStoneList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mIronList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mBaseLandList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mOtherList = new List<PlayerInfoHelper.LandresInfo>();
        private List<PlayerInfoHelper.LandresInfo> mPerbuildList = new List<PlayerInfoHelper.LandresInfo>();
        /// <summary>
        /// Maps each category to its list. Lists are stored by reference, so clearing or filling a
        /// list changes what the dictionary yields without registering it again.
        /// </summary>
        private Dictionary<PlayerInfoHelper.LandInfoType, List<PlayerInfoHelper.LandresInfo>> mResDataDic = new Dictionary<PlayerInfoHelper.LandInfoType, List<PlayerInfoHelper.LandresInfo>>();
        /// <summary>
        /// Rows currently shown: every ticked category's list appended in slot order, then sorted;
        /// rebuilt from scratch by ShowResGridByToggle.
        /// </summary>
        private List<PlayerInfoHelper.LandresInfo> mAllShowLandresList = new List<PlayerInfoHelper.LandresInfo>();
        /// <summary>
        /// Direction reapplied after each rebuild; true selects the non-inverted comparers, false
        /// the inverted ones.
        /// </summary>
        private bool mSortFlag = true;
        //------------------------------------------------------------------ 资源收集信息面板

        GameObject      mHarverstNode;               // 资源收集信息节点
        /// <summary>
        /// Harvest scroll; its cell class is set in ShowHarverstGrid on every fill rather than once
        /// in OnStart.
        /// </summary>
        UnityEngine.UI.Extends.LoopVerticalScrollRect mHarverstRect;         // 资源收集信息Scroll

        /// <summary>
        /// Harvest rows; InitHarvestData replaces this reference with the caller's own list.
        /// </summary>
        private List<Civilization.GameLogic.ServerData.ResourceInfo> mHarverstList = new List<Civilization.GameLogic.ServerData.ResourceInfo>();
        /// <summary>
        /// Rotation given to a sort arrow while its inverted comparer is in use; zero rotation
        /// marks the other direction, so the arrow doubles as the direction state.
        /// </summary>
        private readonly Vector3 mSortInvertedVect3 = new Vector3(180f, 0f, 0f);
        /// <summary>
        /// Key of the repeating countdown timer; reusing one key lets SubTimeEverySecond find and
        /// destroy the old timer before starting a new one.
        /// </summary>
        string mTimeKeyName = "subTimeNums";

        /// <summary>
        /// Sort buttons, arrows and highlights by key. RefreshButtonState walks the button keys and
        /// indexes the other two tables with each one, so a key registered for a button must also
        /// be present in both of these.
        /// </summary>
        private Dictionary<eSortType, Button> mSortButtonDic = new Dictionary<eSortType, Button>();
        private Dictionary<eSortType, UnityEngine.UI.Extends.CImage> mSortImageDic = new Dictionary<eSortType, UnityEngine.UI.Extends.CImage>();
        private Dictionary<eSortType, GameObject> mSortObjDic = new Dictionary<eSortType, GameObject>();
        #endregion

        /// <summary>
        /// None is value 0, the default held by mSortType until a sort button is pressed.
        /// </summary>
        enum eSortType
        {
            None,
            Type,
            Level,
            State
        }
        #region 生命周期
        /// <summary>
        /// Passes the panel name and a flag to the base panel; no widget is looked up until
        /// OnStart.
        /// </summary>
        public PlayerResInfoPanel() : base("PlayerResInfoPanel", true)
        {
            
        }

        /// <summary>
        /// Finds widgets by child path, attaches every click, toggle and cell-event handler and
        /// fills the three sort lookup tables. Handlers are attached right after each lookup, so
        /// every listed child path has to exist in the prefab for this to complete.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            // Bg and Mask are optional: each gets the background texture only when found.
            mBg = GetChild<RawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(
                  mBg,
                  ResourceDefine.BackgroundPath,
                  ViewData.Background_Path,
                  "default",
                  false);
            }
            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(
                    mMask,
                    ResourceDefine.BackgroundPath,
                    ViewData.Background_Path,
                    "default",
                    false);
            }
            mbtnClose = GetChild<UnityEngine.UI.Extends.CButton>("Bg/CloseBtn");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mbtnChooseAll = GetChild<UnityEngine.UI.Extends.CButton>("landPart/quanxuan");
            mbtnChooseAll.onClick.AddListener(OnClickAllChooseHandler);

            // Select-all starts shown, matching mblChooseAll's initial true and the toggles being
            // on.
            mChooseSelect = GetChild("landPart/quanxuan/imSelected");
            mChooseSelect.SetActive(true);

            // Toggles are placed by category slot, not strictly by child name order; see the
            // button6 and button7 pair below.
            var tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button1");
            mToggleArray[0] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button2");
            mToggleArray[1] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button3");
            mToggleArray[2] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button4");
            mToggleArray[3] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button5");
            mToggleArray[4] = tempToggle;
            // button6 goes to slot 6 and button7 to slot 5, so the slot, not the child name,
            // decides which category list a toggle selects.
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button6");
            mToggleArray[6] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button7");
            mToggleArray[5] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button8");
            mToggleArray[7] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/button9");
            mToggleArray[8] = tempToggle;
            tempToggle = GetChild<UnityEngine.UI.Extends.CToggle>("landPart/buttonNode/buttonPerBuild");
            mToggleArray[9] = tempToggle;

            // All ten slots must be filled before this loop, since it dereferences every one of
            // them.
            for (int i = 0; i < 10; i++)
            {
                mToggleArray[i].onValueChanged.AddListener(OnToggleValueChange);
            }

            var tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button1/nums");
            mlbSumsArray[0] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button2/nums");
            mlbSumsArray[1] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button3/nums");
            mlbSumsArray[2] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button4/nums");
            mlbSumsArray[3] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button5/nums");
            mlbSumsArray[4] = tempText;
            // The counters follow the same swap as the toggles: button6's text is slot 6 (stone
            // count) and button7's is slot 5 (iron count).
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button6/nums");
            mlbSumsArray[6] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button7/nums");
            mlbSumsArray[5] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button8/nums");
            mlbSumsArray[7] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/button9/nums");
            mlbSumsArray[8] = tempText;
            tempText = GetChild<UnityEngine.UI.Extends.CText>("landPart/buttonNode/buttonPerBuild/nums");
            mlbSumsArray[9] = tempText;

            // Land rows use PlayerResInfoCell; the five cell events are routed to the Click*Event
            // handlers below, and OnDestroy removes the same five listeners.
            mResRect = GetChild<LoopVerticalScrollRect>("landPart/Scroll");
            mResRect.SetCellClass<PlayerResInfoCell>();
            mResRect.AddEventListener((int)PlayerResInfoCell.EventId.goTo,
                ClickCoordEvent);
            mResRect.AddEventListener((int)PlayerResInfoCell.EventId.Abndon,
                ClickAbandonEvent);
            mResRect.AddEventListener((int)PlayerResInfoCell.EventId.Upgrade,
               ClickUpgradeEvent);
            mResRect.AddEventListener((int)PlayerResInfoCell.EventId.GoBack,
               ClickGobackEvent);
            mResRect.AddEventListener((int)PlayerResInfoCell.EventId.CancelDrop,
               ClickCancelDropPersonalBuildEvent);
            //------------------------------------------------------------- 资源收集信息面板
            mHarverstRect = GetChild<UnityEngine.UI.Extends.LoopVerticalScrollRect>("resPart/Scroll");

            //-------------------------------------------------------------- 低部菜单
            mResInfoNode = GetChild("landPart");
            mHarverstNode = GetChild("resPart");

            mbtnChooseLandInfo = GetChild<UnityEngine.UI.Extends.CButton>("choosepart/landbtn");
            mbtnChooseLandInfo.onClick.AddListener(OnClickLand);
            mobjSelectChooseLand = GetChild("choosepart/landbtn/imgSelected");

            mbtnChooseResHarvestInfo = GetChild<UnityEngine.UI.Extends.CButton>("choosepart/resbtn");
            mbtnChooseResHarvestInfo.onClick.AddListener(OnClickRes);
            mobjSelectResHarvest = GetChild("choosepart/resbtn/imgSelected");

            // Registers the Type button, arrow and highlight under eSortType.Type; the Level and
            // State blocks that follow repeat the same pattern for their keys.
            mBtnSortType = GetChild<Button>("landPart/SortButton/BtnType");
            if (mBtnSortType != null)
            {
                mSortButtonDic.Add(eSortType.Type, mBtnSortType);
            }
            mBtnSortType.onClick.AddListener(OnClickSortType);

            mImageSortType = GetChild<UnityEngine.UI.Extends.CImage>("landPart/SortButton/BtnType/sort");
            if (mImageSortType != null)
            {
                mSortImageDic.Add(eSortType.Type, mImageSortType);
            }

            mObjSortTypeSelected = GetChild("landPart/SortButton/BtnType/imgHighLight");
            if (mObjSortTypeSelected != null)
            {
                mSortObjDic.Add(eSortType.Type, mObjSortTypeSelected);
            }

            mBtnSortLevel = GetChild<Button>("landPart/SortButton/BtnLevel");
            if (mBtnSortLevel != null)
            {
                mSortButtonDic.Add(eSortType.Level, mBtnSortLevel);
            }
            mBtnSortLevel.onClick.AddListener(OnClickSortLevel);

            mImageSortLevel = GetChild<UnityEngine.UI.Extends.CImage>("landPart/SortButton/BtnLevel/sort");
            if (mImageSortLevel != null)
            {
                mSortImageDic.Add(eSortType.Level, mImageSortLevel);
            }

            mObjSortLevelSelected = GetChild("landPart/SortButton/BtnLevel/imgHighLight");
            if (mObjSortLevelSelected != null)
            {
                mSortObjDic.Add(eSortType.Level, mObjSortLevelSelected);
            }

            mBtnSortState = GetChild<Button>("landPart/SortButton/BtnState");
            if (mBtnSortState != null)
            {
                mSortButtonDic.Add(eSortType.State, mBtnSortState);
            }

            mImageSortState = GetChild<UnityEngine.UI.Extends.CImage>("landPart/SortButton/BtnState/sort");
            if (mImageSortState != null)
            {
                mSortImageDic.Add(eSortType.State, mImageSortState);
            }

            mObjSortStateSelected = GetChild("landPart/SortButton/BtnState/imgHighLight");
            if (mObjSortStateSelected != null)
            {
                mSortObjDic.Add(eSortType.State, mObjSortStateSelected);
            }
            mBtnSortState.onClick.AddListener(OnClickSortState);
        }

        /// <summary>
        /// Each of the three sort handlers passes its key and its own arrow to OnClickSortButton.
        /// </summary>
        private void OnClickSortState()
        {
            OnClickSortButton(eSortType.State, mImageSortState);
        }

        private void OnClickSortLevel()
        {
            OnClickSortButton(eSortType.Level, mImageSortLevel);
        }

        private void OnClickSortType()
        {
            OnClickSortButton(eSortType.Type, mImageSortType);
        }

        /// <summary>
        /// Highlights the pressed button, flips direction based on the arrow and redraws the list.
        /// Example: with the Level arrow at zero rotation, a press sorts with
        /// OnSortByLevelInverted, lowest level first, and turns the arrow to 180; the next press
        /// sorts highest level first and resets the arrow to zero.
        /// </summary>
        private void OnClickSortButton(eSortType type, UnityEngine.UI.Extends.CImage image)
        {
            RefreshButtonState(type);
            // Zero rotation means the non-inverted comparer was used last on this key, or none
            // yet, so this press switches to the inverted one.
            if (image.transform.localEulerAngles == Vector3.zero)
            {
                SortByType(false, type);
            }
            else
            {
                SortByType(true, type);
            }
            mResRect.ClearCells();
            mResRect.SetObjectsToFill(new System.Collections.ArrayList(mAllShowLandresList));
            mResRect.RefreshCells();
        }

        /// <summary>
        /// Gives the chosen key its highlight and a yellow arrow; every other registered key loses
        /// its highlight and turns gray.
        /// </summary>
        private void RefreshButtonState(eSortType type)
        {
            foreach (var key in mSortButtonDic.Keys)
            {
                if (key != type)
                {
                    mSortObjDic[key].SetActive(false);
                    mSortImageDic[key].color = Color.gray;
                }
                else
                {
                    mSortObjDic[key].SetActive(true);
                    mSortImageDic[key].color = Color.yellow;
                }
            }
        }

        /// <summary>
        /// Stores key and direction so ShowResGridByToggle can repeat them, sorts
        /// mAllShowLandresList in place and sets the matching arrow: 180 degrees when bFlag is
        /// false, zero when true. For None nothing is sorted or rotated. List.Sort is not stable,
        /// so rows that compare equal may swap places between sorts.
        /// </summary>
        private void SortByType(bool bFlag, eSortType sortType)
        {
            mSortFlag = bFlag;
            mSortType = sortType;
            switch (sortType)
            {
                case eSortType.Type:
                    if (!bFlag)
                    {
                        mImageSortType.transform.localEulerAngles = mSortInvertedVect3;
                        mAllShowLandresList.Sort(OnSortByTypeInverted);
                    }
                    else
                    {
                        mAllShowLandresList.Sort(OnSortByType);
                        mImageSortType.transform.localEulerAngles = Vector3.zero;
                    }
                    break;
                case eSortType.Level:
                    if (!bFlag)
                    {
                        mAllShowLandresList.Sort(OnSortByLevelInverted);
                        mImageSortLevel.transform.localEulerAngles = mSortInvertedVect3;
                    }
                    else
                    {
                        mAllShowLandresList.Sort(OnSortByLevel); 
                        mImageSortLevel.transform.localEulerAngles = Vector3.zero;
                    }
                    break;
                case eSortType.State:
                    if (!bFlag)
                    {
                        mAllShowLandresList.Sort(OnSortByStateInverted);
                        mImageSortState.transform.localEulerAngles = mSortInvertedVect3;
                    }
                    else
                    {
                        mAllShowLandresList.Sort(OnSortByState);
                        mImageSortState.transform.localEulerAngles = Vector3.zero;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// State order: the first timer field, taken in the order delayed, abandon, finish,
        /// upgrade, that is positive in either row decides, compared ascending, so a row with 0
        /// there comes before one whose timer runs. Example: delayed 0 against 30 returns -1 and x
        /// goes first; with both delayed 0, abandon 120 against 45 puts y first.
        /// </summary>
        private int OnSortByState(PlayerInfoHelper.LandresInfo x, PlayerInfoHelper.LandresInfo y)
        {
            //顺序第一个是变成野地
            if (x.mDelayedTime > 0 || y.mDelayedTime > 0)
            {
                return x.mDelayedTime.CompareTo(y.mDelayedTime);
            }

            //顺序第二个放弃
            if (x.mAbandonTime > 0 || y.mAbandonTime > 0)
            {
                return x.mAbandonTime.CompareTo(y.mAbandonTime);
            }

            //顺序第三个建造操作
            if (x.mFinishTime > 0 || y.mFinishTime > 0)
            {
                return x.mFinishTime.CompareTo(y.mFinishTime);
            }

            //顺序第四个升级操作
            if (x.mUpradeTime > 0 || y.mUpradeTime > 0)
            {
                return x.mUpradeTime.CompareTo(y.mUpradeTime);
            }

            // With no timers running, rows that can be upgraded come first, because comparing y to
            // x ranks true before false.
            if (x.mbCanUpgrade != y.mbCanUpgrade)
            {
                return y.mbCanUpgrade.CompareTo(x.mbCanUpgrade);
            }

            // Final tie-break: higher level first.
            return y.mLevel.CompareTo(x.mLevel);
        }

        /// <summary>
        /// Swapping the arguments reverses every rule above, including the upgrade and level
        /// tie-breaks.
        /// </summary>
        private int OnSortByStateInverted(PlayerInfoHelper.LandresInfo x, PlayerInfoHelper.LandresInfo y)
        {
            return OnSortByState(y, x);
        }

        /// <summary>
        /// Higher level first: levels 3, 7, 5 become 7, 5, 3.
        /// </summary>
        private int OnSortByLevel(PlayerInfoHelper.LandresInfo x, PlayerInfoHelper.LandresInfo y)
        {
            return y.mLevel.CompareTo(x.mLevel);
        }

        /// <summary>
        /// Lower level first: levels 3, 7, 5 become 3, 5, 7.
        /// </summary>
        private int OnSortByLevelInverted(PlayerInfoHelper.LandresInfo x, PlayerInfoHelper.LandresInfo y)
        {
            return x.mLevel.CompareTo(y.mLevel);
        }

        /// <summary>
        /// Ascending by mInfoType, and within one type the highest level first.
        /// </summary>
        private int OnSortByType(PlayerInfoHelper.LandresInfo x, PlayerInfoHelper.LandresInfo y)
        {
            var temp = x.mInfoType.CompareTo(y.mInfoType);
            if (temp == 0)
            {
                return y.mLevel.CompareTo(x.mLevel);
            }
            else
            {
                return temp;
            }
        }

        /// <summary>
        /// Descending by type, but levels inside one type stay highest first, because only the type
        /// comparison is swapped.
        /// </summary>
        private int OnSortByTypeInverted(PlayerInfoHelper.LandresInfo x, PlayerInfoHelper.LandresInfo y)
        {
            var temp = y.mInfoType.CompareTo(x.mInfoType);
            if (temp == 0)
            {
                return y.mLevel.CompareTo(x.mLevel);
            }
            else
            {
                return temp;
            }
        }

        /// <summary>
        /// Picks the visible part from the first int of varStore; called without a varStore, both
        /// parts keep whatever active state they had.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            if (varStore != null)
            {
                InitShowType tempShowType = (InitShowType)varStore.GetInt(0);
                switch (tempShowType)
                {
                    case InitShowType.ShowLandInfo:
                        ShowResInfoPart(true);
                        break;
                    case InitShowType.ShowHarvestInfo:
                        ShowResInfoPart(false);
                        break;
                    default:
                        LogHelper.LogError("type is error!!!! tempShowType:" + tempShowType);
                        break;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Detaches every handler registered in OnStart and drops the widget references, so later
        /// calls that use those widgets find null; the length check matches the ten toggle
        /// listeners added in OnStart.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnSortType != null)
            {
                mBtnSortType.onClick.RemoveListener(OnClickSortType);
                mBtnSortType = null;
            }

            if (mBtnSortLevel != null)
            {
                mBtnSortLevel.onClick.RemoveListener(OnClickSortLevel);
                mBtnSortLevel = null;
            }

            if (mBtnSortState != null)
            {
                mBtnSortState.onClick.RemoveListener(OnClickSortState);
                mBtnSortState = null;
            }

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mbtnChooseAll != null)
            {
                mbtnChooseAll.onClick.RemoveListener(OnClickAllChooseHandler);
                mbtnChooseAll = null;
            }

            if (mbtnChooseLandInfo != null)
            {
                mbtnChooseLandInfo.onClick.RemoveListener(OnClickLand);
                mbtnChooseLandInfo = null;
            }

            if (mbtnChooseResHarvestInfo != null)
            {
                mbtnChooseResHarvestInfo.onClick.RemoveListener(OnClickRes);
                mbtnChooseResHarvestInfo = null;
            }

            if (mResRect != null)
            {
                mResRect.RemoveEventListener((int)PlayerResInfoCell.EventId.goTo,
                    ClickCoordEvent);
                mResRect.RemoveEventListener((int)PlayerResInfoCell.EventId.Abndon,
                    ClickAbandonEvent);
                mResRect.RemoveEventListener((int)PlayerResInfoCell.EventId.Upgrade,
                   ClickUpgradeEvent);
                mResRect.RemoveEventListener((int)PlayerResInfoCell.EventId.GoBack,
                   ClickGobackEvent);
                mResRect.RemoveEventListener((int)PlayerResInfoCell.EventId.CancelDrop,
                   ClickCancelDropPersonalBuildEvent);
                mResRect.ClearCells();
                mResRect = null;
            }

            if (mToggleArray != null && mToggleArray.Length == 10)
            {
                for (int i = 0; i < 10; i++)
                {
                    mToggleArray[i].onValueChanged.RemoveListener(OnToggleValueChange);
                    mToggleArray[i] = null;
                }
                mToggleArray = null;
            }

            base.OnDestroy();
        }
        #endregion

        #region 底部菜单按钮事件
        // 点击关闭按钮
        private void OnClickBtnCloseHandler()
        {
            // Closing goes through the UI service for PlayerResInfoPanelService instead of hiding
            // this panel directly.
            API.UIService.Close<PlayerResInfoPanelService>();
        }
        // 全选按钮点击时间处理
        private void OnClickAllChooseHandler()
        {
            // Sets all ten toggles off or on according to mblChooseAll and then inverts the flag.
            // Example: starting from true, the first press turns every toggle off and hides the
            // marker, the second turns them all back on and shows it.
            if (mblChooseAll)
            {
                for (int i = 0; i < 10; ++i)
                {
                    mToggleArray[i].isOn = false;
                }
                mChooseSelect.SetActive(false);
            }
            else
            {
                for (int i = 0; i < 10; ++i)
                {
                    mToggleArray[i].isOn = true;
                }
                mChooseSelect.SetActive(true);
            }
            mblChooseAll = !mblChooseAll;
        }
        // 土地信息按钮点击事件处理
        private void OnClickLand()
        {
            ShowResInfoPart(true);
        }
        // 资源收集按钮点击事件处理
        private void OnClickRes()
        {
            ShowResInfoPart(false);
        }
        #endregion

        #region 右侧滚动面板事件
        /// <summary>
        /// true shows the land part with its tab highlight and hides the harvest part; false does
        /// the opposite. The activeSelf checks only skip SetActive calls that would change nothing.
        /// </summary>
        private void ShowResInfoPart(bool isShow)
        { 
            if (mResInfoNode.activeSelf != isShow)
            {
                mResInfoNode.SetActive(isShow);
            }
            mobjSelectChooseLand.SetActive(isShow);
            if (mHarverstNode.activeSelf == isShow)
            {
                mHarverstNode.SetActive(!isShow);
            }
            mobjSelectResHarvest.SetActive(!isShow);
        }

        /// <summary>
        /// Copies the first two ints of the cell's data into a new VarStore and dispatches them as
        /// PanelEventGoTo; an event that is not a BubbleEvent, or carries no data, is dropped.
        /// </summary>
        private void ClickCoordEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(evt.data.GetInt(0));
                    vs.AddInt(evt.data.GetInt(1));
                    Civilization.Launch.Event.BubbleEvent eve = new Civilization.Launch.Event.BubbleEvent(PanelEventGoTo, vs);
                    DispatchEvent(eve);
                }
            }
        }
        
        /// <summary>
        /// Like ClickCoordEvent, but also forwards the bool at index 2, under PanelEventAbandon.
        /// </summary>
        private void ClickAbandonEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(evt.data.GetInt(0));
                    vs.AddInt(evt.data.GetInt(1));
                    vs.AddBool(evt.data.GetBool(2));
                    Civilization.Launch.Event.BubbleEvent eve = new Civilization.Launch.Event.BubbleEvent(PanelEventAbandon, vs);
                    DispatchEvent(eve);
                }
            }
        }

        /// <summary>
        /// Upgrade is not re-dispatched: the cell's own data store is handed unchanged to
        /// PersonalBuildUPanelSvr as its open argument.
        /// </summary>
        private void ClickUpgradeEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    API.UIService.Open<PersonalBuildUPanelSvr>(evt.data);  
                }
            }
        }

        /// <summary>
        /// Same payload shape as the abandon event, two ints and a bool, dispatched under
        /// PanelEventGoBack.
        /// </summary>
        private void ClickGobackEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(evt.data.GetInt(0));
                    vs.AddInt(evt.data.GetInt(1));
                    vs.AddBool(evt.data.GetBool(2));
                    Civilization.Launch.Event.BubbleEvent eve = new Civilization.Launch.Event.BubbleEvent(PanelEventGoBack, vs);
                    DispatchEvent(eve);
                }
            }
        }

        /// <summary>
        /// Same payload shape again, but re-dispatched under the cell's CancelDrop id rather than
        /// one of this panel's constants.
        /// </summary>
        private void ClickCancelDropPersonalBuildEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(evt.data.GetInt(0));
                    vs.AddInt(evt.data.GetInt(1));
                    vs.AddBool(evt.data.GetBool(2));
                    Civilization.Launch.Event.BubbleEvent eve = new Civilization.Launch.Event.BubbleEvent(
                        (int)PlayerResInfoCell.EventId.CancelDrop, vs);
                    DispatchEvent(eve);
                }
            }
        }
        #endregion

        #region 资源收集信息
        /// <summary>
        /// Sets the cell class, selects index 0, clears the cells and refills the harvest scroll
        /// from a copy of mHarverstList, so later additions or removals in that list only show
        /// after another InitHarvestData call.
        /// </summary>
        private void ShowHarverstGrid()
        {
            mHarverstRect.SetCellClass<ResHarvestInfoCell>();
            mHarverstRect.SelectedIndex = 0;
            mHarverstRect.ClearCells();
            mHarverstRect.SetObjectsToFill(new System.Collections.ArrayList(mHarverstList));
            mHarverstRect.RefillCells();
        }

        #endregion

        #region 土地信息面板


        #region 显示相关
        /// <summary>
        /// 显示资源面板
        /// </summary>
        private void ShowResGridByToggle()
        {
            // Returns early once OnDestroy has nulled the toggle array.
            if (mToggleArray == null)
                return;
            if (mAllShowLandresList == null)
            {
                mAllShowLandresList = new List<PlayerInfoHelper.LandresInfo>();
            }
            else
            {
                mAllShowLandresList.Clear();
            }

            // Walks slots in order, so before sorting the rows are grouped by slot number; a
            // ticked slot whose category has no registered list adds nothing.
            for (int i = 0; i < mToggleArray.Length; i++)
            {
                if (mToggleArray[i].isOn && mResDataDic.ContainsKey((PlayerInfoHelper.LandInfoType)i))
                {
                    mAllShowLandresList.AddRange(mResDataDic[(PlayerInfoHelper.LandInfoType)i]);
                }
            }
            // Reapplies the last chosen sort, so a rebuild after a toggle change or new data keeps
            // the order the user picked.
            SortByType(mSortFlag, mSortType);
            mResRect.SetObjectsToFill(new System.Collections.ArrayList(mAllShowLandresList));
            mResRect.RefreshCells();
        }


        /// <summary>
        /// Restores toggle states from PlayerPrefs and rebuilds the list. With no saved string
        /// every toggle is turned on; a saved string with fewer than ten comma-separated pieces
        /// leaves mToggleLocalArray as it already was.
        /// </summary>
        public void ShowResGridByLocal()
        {
            string saveToggleString = PlayerPrefs.GetString(PlayerResToggleValue);
            if (string.IsNullOrEmpty(saveToggleString))
            {
                for (int i = 0; i < 10; i++)
                {
                    mToggleLocalArray[i] = true;
                }
            }
            else
            {
                string[] tempArrayValue = saveToggleString.Split(',');
                // Only the first ten pieces are read, and a piece counts as on only if it equals
                // 1; for example 1,0,1 at the start turns on slots 0 and 2 and turns off slot 1.
                if (tempArrayValue != null && tempArrayValue.Length >= 10)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        mToggleLocalArray[i] = tempArrayValue[i].Equals("1");
                    }
                }
            }
            mAllShowLandresList.Clear();
            for (int i = 0; i < mToggleLocalArray.Length; i++)
            {
                if (mToggleArray != null && mToggleArray[i] != null)
                {
                    // The listener is detached while isOn is set so restoring does not run
                    // OnToggleValueChange, which would save to PlayerPrefs and rebuild the list
                    // once per toggle; a single rebuild follows at the end.
                    mToggleArray[i].onValueChanged.RemoveListener(OnToggleValueChange);
                    mToggleArray[i].isOn = mToggleLocalArray[i];
                    mToggleArray[i].onValueChanged.AddListener(OnToggleValueChange);
                }
            }
            ShowResGridByToggle();
        }

        /// <summary>
        /// Runs on any toggle change: records the clicked slot, rebuilds the visible list and saves
        /// all ten states. The rebuild happens mid-loop, but it reads the toggles themselves, so
        /// the partly updated mToggleLocalArray does not affect it.
        /// </summary>
        private void OnToggleValueChange(UnityEngine.UI.Extends.CToggle toggle)
        {
            string curValue = string.Empty;
            for (int i = 0; i < mToggleArray.Length; i++)
            {
                int tempInt = 0;
                if (mToggleArray[i] == toggle)
                {
                    mCurClickType = (PlayerInfoHelper.LandInfoType)i;
                    mblToggleIsOn = toggle.isOn;
                    // 根据点击显示信息
                    ShowResGridByToggle();
                }
                mToggleLocalArray[i] = mToggleArray[i].isOn;
                tempInt = mToggleLocalArray[i] ? 1 : 0;
                // Builds the saved string slot by slot: the first slot starts it, later slots are
                // added to the running string, and each call receives the slot's digit and a
                // comma, giving one 1 or 0 per slot in slot order.
                if (!string.IsNullOrEmpty(curValue))
                {
                    curValue = API.StringHelper.StringBuilder(curValue, tempInt, ",");
                }
                else
                {
                    curValue = API.StringHelper.StringBuilder(tempInt, ",");
                }
            }
            PlayerPrefs.SetString(PlayerResToggleValue, curValue);
        }
        #endregion

        #region 刷新弃地时间
        /// <summary>
        /// Updates the abandon time of an attach-city row; the coordinates are narrowed to short to
        /// fit ResetListAbandonTime, and a row that is not found is only logged.
        /// </summary>
        public void RefreshAbandonTimeData(PlayerInfoHelper.LandresInfo info)
        {
            // 修改弃地的时间
            ResetListAbandonTime(ref mAttachCityList, (short)info.mCoordX, (short)info.mCoordY, info.mAbandonTime);
        }

        /// <summary>
        /// Chooses the list by resource type: crop and fish go to food, wood, stone and metal to
        /// their own lists, the LEVEL1 type to base land; other types below 9 go to food and the
        /// rest to the special list.
        /// </summary>
        public void RefreshAbandonTimeData(PlayerGridInfo gridInfo)
        {
            switch ((ResType)gridInfo.mResType)
            {
                case ResType.RESOURCE_TYPE_CROP://食物
                    {
                        ResetListAbandonTime(ref mFoodList, gridInfo);
                    }
                    break;
                case ResType.RESOURCE_TYPE_WOOD://木材
                    {
                        ResetListAbandonTime(ref mWoodList, gridInfo);
                    }
                    break;
                case ResType.RESOURCE_TYPE_STONE://石头
                    {
                        ResetListAbandonTime(ref mStoneList, gridInfo);
                    }
                    break;
                case ResType.RESOURCE_TYPE_METAL://金属
                    {
                        ResetListAbandonTime(ref mIronList, gridInfo);
                    }
                    break;
                case ResType.RESOURCE_TYPE_LEVEL1://农场
                    {
                        ResetListAbandonTime(ref mBaseLandList, gridInfo);
                    }
                    break;
                case ResType.RESOURCE_TYPE_FISH://渔场
                    {
                        ResetListAbandonTime(ref mFoodList, gridInfo);
                    }
                    break;
                default:
                    {
                        if (gridInfo.mResType < 9)
                        { //其他食物-猎场(兼容服务器错误数据)
                            ResetListAbandonTime(ref mFoodList, gridInfo);
                        }
                        else
                        {
                            ResetListAbandonTime(ref mSpecialList, gridInfo);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Redraws the cell at (x, y) from the row data already in mAllShowLandresList. The search
        /// does not stop at a match, so with duplicate coordinates the last row wins; if no shown
        /// row matches, nothing is redrawn.
        /// </summary>
        public void RefreshAbandonTime(int x, int y)
        {
            //重置时间
            PlayerInfoHelper.LandresInfo _LandInfo = null;
            for (int i = 0; i < mAllShowLandresList.Count; i++)
            {
                if (mAllShowLandresList[i].mCoordX == x && mAllShowLandresList[i].mCoordY == y)
                {
                    _LandInfo = mAllShowLandresList[i];
                }
            }
            if (_LandInfo != null)
            {
                // Only cells the scroll currently holds are checked; each one reporting the same
                // coordinates is given the row data.
                PlayerResInfoCell[] tempCells = mResRect.GetAllScrollBase<PlayerResInfoCell>();
                for (int i = 0; i < tempCells.Length; i++)
                {
                    if (tempCells[i].EqualCell(x, y))
                    {
                        tempCells[i].SetData(_LandInfo);
                    }
                }
            }
        }

        #endregion

        #region 重置弃地时间
        /// <summary>
        /// Resets the first row at the tile's coordinates through ResetTimeData with the new
        /// abandon time and stops there; if no row matches, an error is logged and nothing changes.
        /// </summary>
        private void ResetListAbandonTime(ref List<PlayerInfoHelper.LandresInfo> list, PlayerGridInfo gridInfo)
        {
            bool flag = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].EqualCoord(gridInfo.mX, gridInfo.mY))
                {
                    list[i].ResetTimeData(gridInfo.mAbandonTime);
                    flag = true;
                    break;
                }
            }
            if (flag == false)
            {
                LogHelper.LogError("cannot find abandon land!!! x:" + gridInfo.mX + "  y:" + gridInfo.mY);
            }
        }

        /// <summary>
        /// Same search as the overload above, with the coordinates and the time passed separately.
        /// </summary>
        private void ResetListAbandonTime(ref List<PlayerInfoHelper.LandresInfo> list, short mX, short mY, long time)
        {
            bool flag = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].EqualCoord(mX, mY))
                {
                    list[i].ResetTimeData(time);
                    flag = true;
                    break;
                }
            }
            if (flag == false)
            {
                LogHelper.LogError("cannot find abandon land!!! x:" + mX + "  y:" + mY);
            }
        }
        #endregion

        #region 初始化资源收集数据
        /// <summary>
        /// Keeps the caller's list by reference and redraws the harvest scroll from it right away.
        /// </summary>
        public void InitHarvestData(List<ResourceInfo> resList)
        {
            mHarverstList = resList;
            ShowHarverstGrid();
        }
        #endregion

        #region 初始化子城数据
        /// <summary>
        /// Adds every non-main city to mSubCityList and registers that list. The list is never
        /// cleared here and the SubCity key is added with Dictionary.Add, which throws if the key
        /// exists, so this runs once per panel instance.
        /// </summary>
        public void InitSubCityData(List<Civilization.GameLogic.ServerData.City> subList)
        {
            for (int i = 0; i < subList.Count; ++i)
            {
                Civilization.GameLogic.ServerData.City tempCity = subList[i];
                if (!tempCity.nMainCity)
                {
                    //名字应该用城存储的
                    string tempStr = WorldMapManager.Instance.GetRegionCityName(tempCity.nPosX, tempCity.nPosY);
                    PlayerInfoHelper.LandresInfo landInfo = new PlayerInfoHelper.LandresInfo();
                    landInfo.Init(tempCity.strName, tempCity.Level, PlayerInfoHelper.LandInfoType.SubCity, tempCity.nPosX, tempCity.nPosY, tempStr);
                    mSubCityList.Add(landInfo);
                }
            }
            mResDataDic.Add(PlayerInfoHelper.LandInfoType.SubCity, mSubCityList);
        }
        #endregion

        #region 初始化附属城数据
        /// <summary>
        /// Rebuilds the attach-city rows from scratch on each call, so repeated calls replace
        /// rather than append; Abandon is passed on as the row's abandon time.
        /// </summary>
        public void InitAttachCityData(List<ExtraCity> attachList)
        {
            mAttachCityList.Clear();
            for (int i = 0; i < attachList.Count; ++i)
            {
                ExtraCity temp = attachList[i];
                //名字应该用城存储的

                string tempStr = WorldMapManager.Instance.GetRegionCityName(temp.PosX, temp.PosY);
                PlayerInfoHelper.LandresInfo landInfo = new PlayerInfoHelper.LandresInfo();
                landInfo.Init(temp.CityName, temp.Level, PlayerInfoHelper.LandInfoType.AttachCity, temp.PosX, temp.PosY, tempStr, temp.Abandon);
                mAttachCityList.Add(landInfo);
            }

            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.AttachCity))
            {
                mResDataDic[PlayerInfoHelper.LandInfoType.AttachCity] = mAttachCityList;
            }
            else
            {
                mResDataDic.Add(PlayerInfoHelper.LandInfoType.AttachCity, mAttachCityList);
            }
        }
        #endregion

        #region 初始化其它数据
        /// <summary>
        /// Rebuilds the other-building rows, skipping null entries; the name from the building's
        /// city type is used both as the row name and as its region text.
        /// </summary>
        public void InitOtnerData(List<LinkObj> attachList)
        {
            mOtherList.Clear();
            for (int i = 0; i < attachList.Count; ++i)
            {
                LinkObj temp = attachList[i];
                if (temp == null)
                {
                    continue;
                }

                string tempStr = API.UITools.GetBuildName((CityType)temp.nType);
                PlayerInfoHelper.LandresInfo landInfo = new PlayerInfoHelper.LandresInfo();
                landInfo.Init(tempStr, temp.Level, PlayerInfoHelper.LandInfoType.Other, temp.nPosX, temp.nPosY, tempStr);
                mOtherList.Add(landInfo);
            }

            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.Other))
            {
                mResDataDic[PlayerInfoHelper.LandInfoType.Other] = mOtherList;
            }
            else
            {
                mResDataDic.Add(PlayerInfoHelper.LandInfoType.Other, mOtherList);
            }
        }
        #endregion

        /// <summary>
        /// Removes the six categories InitLandData rebuilds and empties their lists. mSpecialList
        /// and mSpecialDic are kept, so special rows from earlier calls remain and the coordinate
        /// check stops them being added twice.
        /// </summary>
        private void RemoveLandData()
        {
            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.Food))
            {
                mResDataDic.Remove(PlayerInfoHelper.LandInfoType.Food);
            }
            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.Wood))
            {
                mResDataDic.Remove(PlayerInfoHelper.LandInfoType.Wood);
            }
            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.Stone))
            {
                mResDataDic.Remove(PlayerInfoHelper.LandInfoType.Stone);
            }
            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.Iron))
            {
                mResDataDic.Remove(PlayerInfoHelper.LandInfoType.Iron);
            }
            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.BaseLand))
            {
                mResDataDic.Remove(PlayerInfoHelper.LandInfoType.BaseLand);
            }
            if (mResDataDic.ContainsKey(PlayerInfoHelper.LandInfoType.PerBuild))
            {
                mResDataDic.Remove(PlayerInfoHelper.LandInfoType.PerBuild);
            }

            mFoodList.Clear();
            mWoodList.Clear();
            mStoneList.Clear();
            mIronList.Clear();
            mBaseLandList.Clear();
            mPerbuildList.Clear();
        }

        /// <summary>
        /// 根据坐标查找当前个人建筑列表是否有该坐标的个人建筑
        /// </summary>
        private bool HasPersonalBuildByPos(int x, int y)
        {
            // Returns false when the personal build data service is unavailable, otherwise whether
            // it holds a record at (x, y); InitLandData uses it to leave LEVEL1 tiles that carry a
            // personal build out of the base-land list.
            PersonalBuildDataService personalBuildDS = API.DataService.Get<PersonalBuildDataService>();
            if (personalBuildDS == null)
            {
                return false;
            }

            return personalBuildDS.GetPersonalData(x, y) != null;
        }

        #region 初始化土地数据
        // 所有土地类型的数据初始化
        public void InitLandData(List<Civilization.GameLogic.ServerData.PlayerGridInfo> landList)
        {
            // Runs in two passes: map tiles first, then personal build records, which either
            // overwrite the tile row at the same coordinates or add new rows. At the end the lists
            // are registered, the countdown restarted, the counters updated and the visible list
            // rebuilt.
            RemoveLandData();
            for (int i = 0; i < landList.Count; ++i)
            {
                PlayerGridInfo temp = landList[i];
                // Tiles with any other mCityType value get no row here.
                if (temp.mCityType == 0)//不是附属城的地块
                {
                    string resName = string.Empty;
                    PlayerInfoHelper.LandInfoType tempInfooType = PlayerInfoHelper.LandInfoType.None;
                    // Region name is looked up once per tile and stored with its row.
                    string tempStr = WorldMapManager.Instance.GetRegionCityName(temp.mX, temp.mY);
                    PlayerInfoHelper.LandresInfo landInfo = null;
                    switch ((ResType)temp.mResType)
                    {
                        case ResType.RESOURCE_TYPE_CROP://食物
                            {
                                resName = ResourcesBlockSer.GetBlockName(1, temp.mLevel);
                                tempInfooType = PlayerInfoHelper.LandInfoType.Food;

                                landInfo = new PlayerInfoHelper.LandresInfo();
                                landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                mFoodList.Add(landInfo);
                            }
                            break;
                        case ResType.RESOURCE_TYPE_WOOD://木材
                            {
                                resName = ResourcesBlockSer.GetBlockName(2, temp.mLevel);
                                tempInfooType = PlayerInfoHelper.LandInfoType.Wood;
                                landInfo = new PlayerInfoHelper.LandresInfo();
                                landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                mWoodList.Add(landInfo);
                            }
                            break;
                        case ResType.RESOURCE_TYPE_STONE://石头
                            {
                                resName = ResourcesBlockSer.GetBlockName(4, temp.mLevel);
                                tempInfooType = PlayerInfoHelper.LandInfoType.Stone;
                                landInfo = new PlayerInfoHelper.LandresInfo();
                                landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                mStoneList.Add(landInfo);
                            }
                            break;
                        case ResType.RESOURCE_TYPE_METAL://金属
                            {
                                resName = ResourcesBlockSer.GetBlockName(3, temp.mLevel);
                                tempInfooType = PlayerInfoHelper.LandInfoType.Iron;
                                landInfo = new PlayerInfoHelper.LandresInfo();
                                landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                mIronList.Add(landInfo);
                            }
                            break;
                        case ResType.RESOURCE_TYPE_LEVEL1://农场
                            {
                                //个人建筑农场已在初始化个人建筑数据中添加
                                if (HasPersonalBuildByPos(temp.mX, temp.mY))
                                {
                                    // continue here applies to the enclosing for loop, so this
                                    // tile gets no base-land row at all.
                                    continue;
                                }

                                resName = ResourcesBlockSer.GetBlockName(0, temp.mLevel);
                                tempInfooType = PlayerInfoHelper.LandInfoType.BaseLand;
                                landInfo = new PlayerInfoHelper.LandresInfo();
                                landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                mBaseLandList.Add(landInfo);
                            }
                            break;
                        default:
                            {
                                // Types not named in the cases above: below 9 they become food
                                // rows named by their own type id, 9 and above become special
                                // rows.
                                if (temp.mResType < 9)
                                { //其他食物-猎场(兼容服务器错误数据)
                                    resName = ResourcesBlockSer.GetBlockName(temp.mResType, temp.mLevel);
                                    tempInfooType = PlayerInfoHelper.LandInfoType.Food;
                                    landInfo = new PlayerInfoHelper.LandresInfo();
                                    landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                    mFoodList.Add(landInfo);
                                }
                                else
                                {
                                    resName = ResourcesBlockSer.GetBlockName(temp.mResType, temp.mLevel);
                                    tempInfooType = PlayerInfoHelper.LandInfoType.SpecialRes;
                                    landInfo = new PlayerInfoHelper.LandresInfo();
                                    // A special tile whose block name is exactly Res_15 is listed
                                    // as food instead of special.
                                    if (resName == "Res_15")  //内格夫矿晶是食物
                                    {
                                        tempInfooType = PlayerInfoHelper.LandInfoType.Food;
                                        landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                        mFoodList.Add(landInfo);
                                    }
                                    else
                                    {
                                        landInfo.Init(resName, temp.mLevel, tempInfooType, temp.mX, temp.mY, tempStr, temp.mAbandonTime, temp.mDelayedTime, temp.GetSumYield());
                                        // Special rows are deduplicated by Coord; because
                                        // RemoveLandData keeps mSpecialDic, a coordinate seen in
                                        // an earlier call is not added again and the older row
                                        // stays.
                                        if (!mSpecialDic.ContainsKey(landInfo.Coord))
                                        {
                                            mSpecialDic.Add(landInfo.Coord, landInfo);
                                            mSpecialList.Add(landInfo);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            #region 初始化个人建筑数据
            // The personal build pass runs only while PersonalBuildDataService is running and both
            // the build config serializer and the record list are available.
            if (API.DataService.StateRunning<PersonalBuildDataService>())
            {
                DPersonalBuildInfoSer personalBuildSer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>();
                PersonalBuildDataService personalBuildDS = API.DataService.Get<PersonalBuildDataService>();

                if (personalBuildSer != null && personalBuildDS.perBuildRecord != null && personalBuildDS.perBuildRecord.Data != null)
                {
                    PlayerInfoHelper.LandresInfo landInfo = null;
                    List<PersonalBuildRecordData> lst = personalBuildDS.perBuildRecord.Data;
                    PersonalBuildRecordData recordData = null;
                    for (int i = 0; i < lst.Count; ++i)
                    {
                        // Records whose type has no build config are skipped.
                        DPersonalBuildInfo config = personalBuildSer.GetBuildConfig(lst[i].Type);
                        if (config == null)
                        {
                            continue;
                        }

                        recordData = lst[i];
                        DPersonalBuildInfo.LvInfo lvInfo = config.GetLvInfo(recordData.BuildLevel);
                        // ResInc of the record's level, or 0 when that level has no entry; only
                        // rows created in this pass receive it.
                        int resVal = 0;
                        if (lvInfo != null)
                        {
                            resVal = lvInfo.ResInc;
                        }

                        PersonalBuildRecordData data = lst[i];
                        ushort xpos = 0;
                        ushort ypos = 0;
                        // The record's packed Coord is split into the x and y used to match tile
                        // rows and look up the region name.
                        MathTools.SplitShort((uint)recordData.Coord, out xpos, out ypos);
                        string regionName = WorldMapManager.Instance.GetRegionCityName(xpos, ypos);
                        // Resource builds overwrite the name, level, timers and cancel flag of the
                        // matching tile row in the list for grid types 1 to 4. The return value is
                        // ignored, so a build with no matching tile, or with another grid type,
                        // adds no row.
                        if (config.BuildingType == DPersonalBuildInfo.PersonalBuildingType.PBT_RES)
                        {
                            switch (config.BuildGridType)
                            {
                                case 1://食物
                                    SetResBuildValue(ref mFoodList, xpos, ypos, recordData.BuildName, recordData.BuildLevel, recordData.lUpgradeTime, recordData.lAbandonTime, recordData.lBuildFinishTime, true);
                                    break;
                                case 2://木材
                                    SetResBuildValue(ref mWoodList, xpos, ypos, recordData.BuildName, recordData.BuildLevel, recordData.lUpgradeTime, recordData.lAbandonTime, recordData.lBuildFinishTime, true);
                                    break;
                                case 3://铁矿
                                    SetResBuildValue(ref mIronList, xpos, ypos, recordData.BuildName, recordData.BuildLevel, recordData.lUpgradeTime, recordData.lAbandonTime, recordData.lBuildFinishTime, true);
                                    break;
                                case 4://石料
                                    SetResBuildValue(ref mStoneList, xpos, ypos, recordData.BuildName, recordData.BuildLevel, recordData.lUpgradeTime, recordData.lAbandonTime, recordData.lBuildFinishTime, true);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (config.BuildingType == DPersonalBuildInfo.PersonalBuildingType.PBT_SPECIAL_RES)
                        {
                            //无特殊资源添加
                            if (!SetResBuildValue(ref mSpecialList, xpos, ypos, recordData.BuildName, recordData.BuildLevel, recordData.lUpgradeTime, recordData.lAbandonTime, recordData.lBuildFinishTime, true))
                            {
                                // A special build with no matching special row becomes a new
                                // special row, deduplicated by Coord in the same way as the tile
                                // rows.
                                landInfo = new PlayerInfoHelper.LandresInfo();
                                landInfo.Init(data.BuildName, data.BuildLevel, PlayerInfoHelper.LandInfoType.SpecialRes, xpos, ypos, regionName, data.lAbandonTime, 0, resVal, data.lUpgradeTime, data.lBuildFinishTime);
                                if (!mSpecialDic.ContainsKey(landInfo.Coord))
                                {
                                    mSpecialDic.Add(landInfo.Coord, landInfo);
                                    mSpecialList.Add(landInfo);
                                }
                            }
                        }
                        else
                        {
                            // Every other build type is listed under PerBuild; these rows are not
                            // deduplicated, and they are the only ones created with the final Init
                            // argument set to true.
                            landInfo = new PlayerInfoHelper.LandresInfo();
                            landInfo.Init(data.BuildName, data.BuildLevel, PlayerInfoHelper.LandInfoType.PerBuild, xpos, ypos, regionName, data.lAbandonTime, 0, resVal, data.lUpgradeTime, data.lBuildFinishTime, true);
                            mPerbuildList.Add(landInfo);
                        }
                    }
                }
            }
            #endregion

            // Registers or replaces each rebuilt list, restoring the keys RemoveLandData removed
            // and pointing them at the same list objects.
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.Food, ref mFoodList);
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.Wood, ref mWoodList);
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.Stone, ref mStoneList);
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.Iron, ref mIronList);
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.BaseLand, ref mBaseLandList);
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.SpecialRes, ref mSpecialList);
            TryItemAdd(ref mResDataDic, PlayerInfoHelper.LandInfoType.PerBuild, ref mPerbuildList);

            // The countdown restarts before rows are drawn; ShowResGridByToggle then applies the
            // saved sort to the new rows.
            SubTimeEverySecond();
            // 显示各数量面板
            ShowResCountInfo();
            //3号图标刷新显示土地件数量数
            ShowResGridByToggle();
        }

        /// <summary>
        /// 资源类建筑，需要显示还原
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool SetResBuildValue(ref List<PlayerInfoHelper.LandresInfo> resList, int x, int y, string resName, int lv)
        {
            // Overwrites name and level of the first row at (x, y) in resList; returns false for a
            // null list or when no row matches.
            if (resList == null)
            {
                return false;
            }

            for (int i = 0; i < resList.Count; ++i)
            {
                if (resList[i].mCoordX == x && resList[i].mCoordY == y)
                {
                    resList[i].mResName = resName;
                    resList[i].mLevel = lv;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search, also setting upgrade, abandon and finish times and the cancel flag;
        /// InitLandData uses the returned bool to decide whether a special build needs a new row.
        /// </summary>
        private bool SetResBuildValue(ref List<PlayerInfoHelper.LandresInfo> resList, int x, int y, string resName, int lv, long lUpgradeTime, long lAbandonTime, long lFinishTime, bool bCancelDestroyPersonal)
        {
            if (resList == null)
            {
                return false;
            }

            for (int i = 0; i < resList.Count; ++i)
            {
                if (resList[i].mCoordX == x && resList[i].mCoordY == y)
                {
                    resList[i].mResName = resName;
                    resList[i].mLevel = lv;
                    resList[i].mUpradeTime = lUpgradeTime;
                    resList[i].mAbandonTime = lAbandonTime;
                    resList[i].mFinishTime = lFinishTime;
                    resList[i].mbCancelDestroyPersonal = bCancelDestroyPersonal;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds or replaces the list for type; both branches leave dic[type] referring to list.
        /// </summary>
        private void TryItemAdd(ref Dictionary<PlayerInfoHelper.LandInfoType, List<PlayerInfoHelper.LandresInfo>> dic, PlayerInfoHelper.LandInfoType type, ref List<PlayerInfoHelper.LandresInfo> list)
        {
            if (!dic.ContainsKey(type))
            {
                dic.Add(type, list);
            }
            else
            {
                dic[type] = list;
            }
        }

        /// <summary>
        /// Keeps one countdown timer at most: any timer under mTimeKeyName is destroyed before a
        /// new one-second repeating timer starts, so repeated InitLandData calls do not stack
        /// ticks.
        /// </summary>
        private void SubTimeEverySecond()
        {
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mTimeKeyName))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mTimeKeyName);
            }
            Civilization.Core.Helpers.Helper.Timer.CreateRepeatTimer(mTimeKeyName, 1f, OnTimer);
        }

        /// <summary>
        /// Each tick lowers abandon time on food, wood, stone and iron rows only; base land,
        /// special, city and personal build rows are not counted down here. Only row data changes;
        /// RefreshAbandonTime is what redraws a cell.
        /// </summary>
        private void OnTimer(VarStore varStore)
        {
            SetLandTime(ref mFoodList);
            SetLandTime(ref mWoodList);
            SetLandTime(ref mStoneList);
            SetLandTime(ref mIronList);
        }

        private void SetLandTime(ref List<PlayerInfoHelper.LandresInfo> fList)
        {
            for (int i = 0; i < fList.Count; i++)
            {
                // Stops at 0: a row holding 3 reads 2, 1 and 0 over three ticks and then stays at
                // 0.
                if (fList[i].mAbandonTime > 0)
                {
                    fList[i].mAbandonTime--;
                }
            }
        }
        #endregion

        #region 显示土地数量信息
        /// <summary>
        /// 显示个面板的数量信息
        /// </summary>
        private void ShowResCountInfo()
        {

            // Sub and attach cities show count over the role's limit, e.g. 3 and 5 make 3/5; other
            // buildings are shown over a fixed 60; every remaining category shows the bare count.
            ShowSubCityNums(mSubCityList.Count, API.Role.PartCityMaxCount);
            ShowOtherNums(mOtherList.Count, 60);
            ShowAttachCityNums(mAttachCityList.Count, API.Role.ExtraCityMaxCount);
            // The special counter uses mSpecialDic.Count, which equals mSpecialList.Count because
            // rows are added to both together.
            ShowSpecilResNums(mSpecialDic.Count);
            ShowFoodLandNums(mFoodList.Count);
            ShowWoodNums(mWoodList.Count);
            ShowStoneNums(mStoneList.Count);
            ShowIronNums(mIronList.Count);
            ShowBaseLandNums(mBaseLandList.Count);
            ShowPerBuildNums(mPerbuildList.Count);
        }

        /// <summary>
        /// 显示城市数量
        /// </summary>
        private void ShowSubCityNums(int curNums, int maxNums)
        {
            // Slot 0, the text under button1.
            mlbSumsArray[0].text = API.StringHelper.StringBuilder(curNums, "/", maxNums);
        }

        /// <summary>
        /// 显示其它数量
        /// </summary>
        private void ShowOtherNums(int curNums, int maxNums)
        {
            // Slot 8, the text under button9.
            mlbSumsArray[8].text = API.StringHelper.StringBuilder(curNums, "/", maxNums);
        }

        /// <summary>
        /// 显示附属城数量
        /// </summary>
        private void ShowAttachCityNums(int curNums, int maxNums)
        {
            // Slot 1, the text under button2.
            mlbSumsArray[1].text = API.StringHelper.StringBuilder(curNums, "/", maxNums);
        }

        /// <summary>
        /// 显示特殊资源建筑
        /// </summary>
        private void ShowSpecilResNums(int nums)
        {
            // Slot 2 shows a plain count with no limit.
            mlbSumsArray[2].text = nums.ToString();
        }
        /// <summary>
        /// 显示食物地块数量
        /// </summary>
        private void ShowFoodLandNums(int nums)
        {
            // Slot 3 counts every row in mFoodList, including the low-type and Res_15 tiles routed
            // there by InitLandData.
            mlbSumsArray[3].text = nums.ToString();
        }
        /// <summary>
        /// 显示木材地块数量
        /// </summary>
        private void ShowWoodNums(int nums)
        {
            mlbSumsArray[4].text = nums.ToString();
        }
        /// <summary>
        /// 显示石头地块数量
        /// </summary>
        private void ShowStoneNums(int nums)
        {
            // Slot 6 holds the text under button6. See the swap in OnStart.
            mlbSumsArray[6].text = nums.ToString();
        }
        /// <summary>
        /// 显示金属地块数量
        /// </summary>
        private void ShowIronNums(int nums)
        {
            // Slot 5 holds the text under button7.
            mlbSumsArray[5].text = nums.ToString();
        }
        /// <summary>
        /// 显示基础地块数量
        /// </summary>
        private void ShowBaseLandNums(int nums)
        {
            // Slot 7, the text under button8.
            mlbSumsArray[7].text = nums.ToString();
        }

        /// <summary>
        /// 显示个人建筑数量
        /// </summary>
        private void ShowPerBuildNums(int nums)
        {
            // Slot 9, the text under buttonPerBuild.
            mlbSumsArray[9].text = nums.ToString();
        }

        #endregion
        #endregion
    }
}
