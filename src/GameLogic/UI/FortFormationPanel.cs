/*
 * Drives an army formation screen in Unity. A left list shows up to ten armies and five slot
 * widgets show one army, where slot 1 holds the main general and slots 2 to 5 hold subordinates. A
 * draggable, filterable card strip lists the generals that can be placed. When the army has no
 * generals, a create panel replaces the show panel so a main general and a formation can be
 * picked. Most edits are not applied here: the panel dispatches UIEvents carrying army, city and
 * general UIDs, and its owner pushes results back through ShowArmyGeneral, AddArmyInfoAll,
 * ChangeGeneral(list) and UpdateGeneralAllItem. These methods share myGeneral, mySubordinates,
 * mCurFormation, mStrArmyID and mArmyList. OnStart must run before Init(serializer, weary,
 * heroNum, hero), because that Init fills the slot widgets OnStart builds.
 */
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using System.Collections.Generic;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Event;
using Civilization.Core.Event;
using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// A formation slot's position is a 1-based nArmyIndex, where 1 is the main general and 2 to 5
    /// are subordinates. The matching widget in mFormationGeneralInfo is at nArmyIndex - 1, so
    /// nArmyIndex 3 is drawn by widget 2.
    /// </summary>
    public class FortFormationPanel : IPanel
    {
        /// <summary>
        /// Event ids. SHOW_HERO_INFO, ADD_GENERAL, CHANGE_GENERAL, CHANGE_FORMATION, QUERY_ARMYHERO
        /// and DISSOLVE_ARMY are dispatched to the owner. CLICK_LEFT_ARMYINFO,
        /// CLICKGENERAL_FORMATION, DROPADDGENERAL and DROPSCROLL, along with SHOW_HERO_INFO again,
        /// are the keys this panel listens on for its child widgets.
        /// </summary>
        public const int SHOW_HERO_INFO = 1001;//查看武将详细
        public const int CHOOSE_FORMATION = 1002;//选择阵型
        public const int ADD_GENERAL = 1003;//增加武将
        public const int CHANGE_GENERAL = 1004;//替换武将
        public const int CHANGE_FORMATION = 1005;//阵型变更
        /// <summary>
        /// Dispatched by QueryArmyGeneralInfo with the current army UID as its only payload.
        /// </summary>
        public const int QUERY_ARMYHERO = 1006;
        public const int CLICK_LEFT_ARMYINFO = 1007;//选中军队信息
        public const int CLICKGENERAL_FORMATION = 1008;// 点击阵型中的武将
        public const int DRAG_GENERAL = 1010;//拖动武将
        public const int DROP_GENERAL = 1011;//放下武将
        public const int DROPADDGENERAL = 1012;//拖动到任务位置上
        public const int DROPSCROLL = 1013;//拖动到固定ScrollView上面
        /// <summary>
        /// Dispatched by OnDissolveArmy with the army UID, only after the user confirms the message
        /// box.
        /// </summary>
        public const int DISSOLVE_ARMY = 1015;   //解散军队

        #region  UI组件
        private Transform mTranUI; //整体UI
        private CRawImage mRawImageFormation;//军队阵型
        private CText CityName;//创建军队时显示城池名字 
        private HeroItem mHeroItemCreat;//当前武将
        private Transform mHeroItemParentCreat;//武将显示容器
        private CText mTextGeneral;//武将名字显示
        #endregion

        #region 阵型数据
        /// <summary>
        /// Backing field for mFormationSer. OnDestroy drops it, and the property fetches it again
        /// on next use.
        /// </summary>
        private Civilization.GameLogic.Xml.Serializer.DFormationSer formationSer;
        private DFormationSer mFormationSer
        {
            get
            {
                // The table is fetched again not only when it is missing but also when it reports
                // no data, so an empty table is retried on every access instead of being cached.
                if (formationSer == null || formationSer.DataIsEmpty())
                {
                    formationSer = API.Serial.GetXmlSerializer<Civilization.GameLogic.Xml.Serializer.DFormationSer>(string.Empty);
                }
                return formationSer;
            }
        }
        private General.SoldierType mCurSoldierType = General.SoldierType.AllSolierType;
        private General.SoldierType mCurSoldierTypeGroup = General.SoldierType.None;
        /// <summary>
        /// Injected by Init(serializer, ...). While it is null, GetSumConsumeFood returns an empty
        /// result.
        /// </summary>
        private SoldierSubTypeLvSerializer mSoldierSubTypelvSer;//计算粮草数量
        #endregion

        #region 数据
        /// <summary>
        /// The list most recently given to ShowGeneralAll, kept by reference. GetGeneralByID and
        /// UpdateGeneralAllItem search it by strUID, and UpdateGeneralAllItem replaces its entries
        /// in place.
        /// </summary>
        private List<General> mListGeneral = null;
        /// <summary>
        /// The general in slot 1. In show mode ShowArmyGeneral sets it from the entry whose
        /// nArmyIndex is 1. In create mode AddGeneral sets it to a clone of the dropped card, and
        /// CreatArmy clears it after sending.
        /// </summary>
        private General myGeneral = null;
        /// <summary>
        /// Set by OnSureDismissOneArmy when the dismissed slot is 1.
        /// </summary>
        private General mReMyGeneral = null;
        /// <summary>
        /// The army's generals in slots 2 to 5, in the order they arrived. Each one carries its own
        /// nArmyIndex, so list position and slot number are unrelated.
        /// </summary>
        private List<General> mySubordinates = new List<General>();
        /// <summary>
        /// City UID taken from the first string of the OnShow payload. It is sent with add, change
        /// and recruit requests.
        /// </summary>
        private string mStrCityID = null;
        private int mnFormationHeroNum = 0;
        /// <summary>
        /// UID of the army on screen. OnShow sets it first; OnClickArmyInfo and ChangeGeneral(list)
        /// change it when the user switches armies or the main general leaves.
        /// </summary>
        private string mStrArmyID = null;
        #endregion

        #region UI控件
        private CText mTextCityName;//部队城池名字
        private CText mTextArmyName;//部队名字
        private CText mTextArmyState;//部队状态
        private Button mbtnClose;//关闭界面
        private Button mbtnConscription;//征兵按钮
        private Button mBtnDissolve;//解散预览
        private GameObject mobjCreatPanel;//还没有创建军队
        private GameObject mobjShowPanel;//展示军队信息
        private Button mbtnCreatArmy;//创建军队
        private CText mTextCreateSpeed;//速度
        private GameObject mobjGeneralInfo;
        private LoopScrollRect mGridFormation;
        private GameObject mobjFormationLeft;
        private Button mbtnHideGeneralAll;//隐藏武将选择区域
        private CText mTextFormationTitle;//阵型名称
        private CText mTextFormationTitle_Create;//创建面板阵型名称
        private FormationShow mMidFormationShow;
        private CText mTextTroops;
        private Slider mSliderTroops;
        private Button mBtnFoodConsume;//显示粮草消耗界面
        private CText mTextFoodConsume;//粮草消耗
        private Button mBtnFoodConsumeShade;//粮草消耗遮罩
        private CText mTextSpeed;//速度
        private LoopScrollRect mConsumeScroll;//粮草消耗小界面
        private Button mbtnAddGeneral;//增加武将按钮
        private CRawImage mRawImageMainGeneral;
        private Button mObjChooseGeneralBg;//武将列表背景
        private Button mObjChooseGeneralHide;//隐藏武将列表按钮
        private GameObject mObjShowFormationArmy;
        /// <summary>
        /// Ten entries are built in OnStart. Entry i shows mArmyList[i], so both lists share
        /// indexes.
        /// </summary>
        private List<LeftArmyInfo> mLeftArmyInfo = new List<LeftArmyInfo>();
        /// <summary>
        /// Five slot widgets, where widget i draws the general whose nArmyIndex is i + 1.
        /// </summary>
        private List<FormationGeneralInfoShow> mFormationGeneralInfo = new List<FormationGeneralInfoShow>();
        /// <summary>
        /// The army list given by the latest non-empty AddArmyInfoAll, kept by reference.
        /// </summary>
        private List<ArmyInfo> mArmyList = new List<ArmyInfo>();
        /// <summary>
        /// True while the card strip is raised, as set by SetGridPosUp and cleared by
        /// SetGridPosDown. ShowGeneralInfo reads it to decide whether to lock slot dragging.
        /// </summary>
        private bool bGridPosUp;//武将位置是否是上移状态
        /// <summary>
        /// Stamina threshold from Init. A general whose nStamina is below it gets the
        /// ArmyStaticStatus2 state key in its slot.
        /// </summary>
        private int nWearyValue = 0;
        /// <summary>
        /// True when OnShow received -1 as the source id. OnClickClose sends it with the hide
        /// event.
        /// </summary>
        private bool bFlag = false;//是否是征调过来的
        /// <summary>
        /// This and mRepatriatePosY are read from the OnShow payload only when the source id is -1.
        /// </summary>
        private int mRepatriatePosX;
        private int mRepatriatePosY;
        /// <summary>
        /// The formation on screen or picked for creation. It is set by ShowArmyGeneral,
        /// ChangeFormation, OnSelectedFormation and ShowFormationDesc, and read for texts, speed,
        /// the save string and CreatArmy.
        /// </summary>
        private DFormationInfo mCurFormation = null;
        private CText mTextFormationdesc;
        private CText mTextFormationdesc_Create;
        private CText mTextFormationEffect;
        private CText mTextFormationRequire;
        private CText mTextFormationEffect_Create;
        private CText mTextFormationRequire_Create;
        /// <summary>
        /// Hero item prefab from Init. SetHeroItem gives it to every slot widget and clones it once
        /// for the create panel.
        /// </summary>
        private GameObject mObjHeroItem;
        private CRawImage mRawImageFormation_Creat;
        /// <summary>
        /// Tween on the card strip. PlayForward raises the strip and PlayReverse lowers it.
        /// </summary>
        private TweenTransform mGridTween;
        /// <summary>
        /// The draggable card strip. Its cells are FormationLoopScrollItem and its drag logic is
        /// ScrollDragCardLogic.
        /// </summary>
        private CHorizontalCardLayoutGroup cHorizontalCardLayoutGroup;//可以拖动的武将
        private DragHandler generalDragHandler;
        private Button mBtnGeneralCreate;
        private FormationShow mFormationShow_Create = null;
        private CText mTextShowName;
        private CText mTextSiegeNum;
        private CRawImage mBg;
        private CRawImage mMask;
        private CRawImage mMask2;
        private GameObject mCreateTips;
        private Button mFaceBookBtn;
        private HeroFilterSubPanel mHavingGeneralHeroFilterSubPanel;
        #endregion
        #region  本地化阵型信息
        private GameObject mObjSaveFormation;
        private Button mBtnSaveFormation;
        private CInputField mInputFormationName;
        private Button mBtnCloseSaveFormation;
        private Button mBtnReadFormation;
        #endregion

        /// <summary>
        /// Registers the panel under the name FortFormationPanel with the base class.
        /// </summary>
        public FortFormationPanel() : base("FortFormationPanel", true)
        {
        }

        /// <summary>
        /// Resolves every child widget by path, wires its listeners and builds the ten army entries
        /// and five slot widgets. Init() runs first so the lists are recreated empty before widgets
        /// are added to them.
        /// </summary>
        public override void OnStart()
        {
            Init();
            // The background, the mask and the second mask all load the same background texture,
            // and each is skipped when its node is absent.
            mBg = this.GetChild<CRawImage>("UI/BG");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = this.GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask2 = this.GetChild<CRawImage>("UI/Mask2");
            if (mMask2 != null)
            {
                API.UITools.SetRawImage(mMask2, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mTranUI = this.GetChild<RectTransform>("UI");//整体UI
            mobjCreatPanel = GetChild("UI/CreatPanel");
            CityName = this.GetChild<CText>("UI/CreatPanel/CityDropdown/Label");
            mobjShowPanel = GetChild("UI/ShowPanel");
            //大界面关闭
            mbtnClose = this.GetChild<Button>("UI/Close");
            mbtnClose.onClick.AddListener(OnClickClose);
            mTextCityName = this.GetChild<CText>("UI/txtCityName");
            mTextArmyName = this.GetChild<CText>("UI/txtArmyName");
            mTextArmyState = this.GetChild<CText>("UI/txtState");
            //顶部武将列表
            cHorizontalCardLayoutGroup = this.GetChild<CHorizontalCardLayoutGroup>("UI/GeneralScrollView/ViewPort/Content");
            cHorizontalCardLayoutGroup.SetCellClass<FormationLoopScrollItem>();
            cHorizontalCardLayoutGroup.SetDragLogic<ScrollDragCardLogic>();
            // Global subscription, removed in OnDestroy. A click on any card raised through
            // API.Event reaches OnClickGeneral.
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnClickGeneral, OnClickGeneral);
            // The create panel's main-general item is both a drag source and a button. Clicking it
            // raises the card strip, and dropping a card on it or dragging it back out runs the
            // two handlers below.
            generalDragHandler = this.GetChild<DragHandler>("UI/CreatPanel/General/dragImage/Item");
            mBtnGeneralCreate = this.GetChild<Button>("UI/CreatPanel/General/dragImage/Item");
            mBtnGeneralCreate.onClick.AddListener(OnGeneralCreate);
            // The drag logic receives the strip's prefab pool and layout group, so dragging from
            // the create panel uses the same card objects as the strip.
            generalDragHandler.Logic = new GeneralCardDragLogic(cHorizontalCardLayoutGroup.PrefabPool, cHorizontalCardLayoutGroup);
            // DROP_GENERAL places a dropped card, while DROP_SCROLLL treats a drag back onto the
            // strip as removing the general and goes through ChangeGeneral(BubbleEventBase).
            generalDragHandler.Logic.AddEventListener(GeneralCardDragLogic.DROP_GENERAL, OnGeneralDropCallBack);
            generalDragHandler.Logic.AddEventListener(GeneralCardDragLogic.DROP_SCROLLL, ChangeGeneral);
            //中间展示阵型
            GameObject midFormation = GetChild("UI/ShowPanel/FormationShow");
            // The component is looked up and added only when missing, so a prefab that already
            // carries a FormationShow keeps its own instance.
            if (midFormation != null)
            {
                mMidFormationShow = midFormation.GetComponent<FormationShow>();
                if (mMidFormationShow == null)
                {
                    mMidFormationShow = midFormation.AddComponent<FormationShow>();
                }
                mMidFormationShow.Init();
            }

            // Army entries are the children named "1" to "10". The entry at list index i is the
            // child named i + 1, and its click event carries that number back to OnClickArmyInfo.
            for (int i = 0; i < 10; i++)
            {
                GameObject armyChooseInfoChild = GetChild("UI/ShowPanel/ArmyList/" + (i + 1));
                LeftArmyInfo armyChooseInfo = new LeftArmyInfo(armyChooseInfoChild);
                armyChooseInfo.OnStart();
                armyChooseInfo.AddEventListener(CLICK_LEFT_ARMYINFO, OnClickArmyInfo);
                mLeftArmyInfo.Add(armyChooseInfo);
            }
            // Slot widgets are the children named "1" to "5" under FormationArmy. Each can accept
            // drops, start a drag back to the strip and open hero info, and InitDrag ties its
            // drags to the card strip.
            for (int j = 0; j < 5; j++)
            {
                GameObject armyChooseInfoChild = GetChild("UI/ShowPanel/FormationArmy/" + (j + 1));
                FormationGeneralInfoShow armyChooseInfo = new FormationGeneralInfoShow(armyChooseInfoChild);
                armyChooseInfo.OnStart();
                armyChooseInfo.AddEventListener(DROPADDGENERAL, OnGeneralDropCallBack);
                armyChooseInfo.AddEventListener(CLICKGENERAL_FORMATION, OnClickFormationArmy);
                armyChooseInfo.AddEventListener(DROPSCROLL, ChangeGeneral);
                armyChooseInfo.InitDrag(cHorizontalCardLayoutGroup);
                armyChooseInfo.AddEventListener(SHOW_HERO_INFO, OnClickGeneralInfo);
                mFormationGeneralInfo.Add(armyChooseInfo);
            }
            mobjFormationLeft = GetChild("UI/ShowPanel/FormationInfo");
            mTextFormationdesc = this.GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/Desc");
            mTextFormationTitle = this.GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/title");
            mTextFormationEffect = this.GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/Desc/EffectDesc");
            mTextFormationRequire = this.GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/Desc/RequireDesc");
            // The mask over the slot area. Clicking it lowers the card strip unless a guide is
            // running, as checked in OnClickChangeGeneral.
            mObjChooseGeneralBg = this.GetChild<Button>("UI/ShowPanel/FormationArmy/Mask");
            mObjChooseGeneralBg.onClick.AddListener(OnClickChangeGeneral);
            mObjChooseGeneralHide = this.GetChild<Button>("UI/GeneralScrollView/btnHide");
            mObjChooseGeneralHide.onClick.AddListener(SetGridPosDown);
            // The strip's hide button starts hidden. SetGridPosUp shows it only in show mode with
            // a main general.
            mObjChooseGeneralHide.gameObject.SetActive(false);
            mObjShowFormationArmy = GetChild("UI/ShowPanel/FormationArmy");
            mTextTroops = this.GetChild<CText>("UI/ShowPanel/FormationInfo/txtTroops/SliderTroops/SliderText");
            mSliderTroops = this.GetChild<Slider>("UI/ShowPanel/FormationInfo/txtTroops/SliderTroops");
            mTextSpeed = this.GetChild<CText>("UI/ShowPanel/FormationInfo/txtSpeed");
            mTextFoodConsume = this.GetChild<CText>("UI/ShowPanel/FormationInfo/FoodConsume/text");
            mBtnFoodConsume = this.GetChild<Button>("UI/ShowPanel/FormationInfo/FoodConsume");
            mBtnFoodConsume.onClick.AddListener(OnClickShowConsume);
            mBtnFoodConsumeShade = this.GetChild<Button>("UI/ShowPanel/FormationInfo/ConsumeFood/Shade");
            mBtnFoodConsumeShade.onClick.AddListener(OnClickHideConsume);
            mConsumeScroll = this.GetChild<LoopScrollRect>("UI/ShowPanel/FormationInfo/ConsumeFood");
            // The food consumption list uses ConsumeCell rows and starts with the first row
            // selected. It is toggled by the FoodConsume button and its shade.
            mConsumeScroll.SetCellClass<ConsumeCell>();
            mConsumeScroll.SelectedIndex = 0;
            mbtnAddGeneral = this.GetChild<Button>("UI/ShowPanel/btnGoto");
            mbtnAddGeneral.onClick.AddListener(ShowAddGeneral);
            mRawImageMainGeneral = this.GetChild<CRawImage>("UI/ShowPanel/FormationArmy/1/Card/ImageGeneral");
            mbtnConscription = this.GetChild<Button>("UI/ShowPanel/Conscription");
            mbtnConscription.onClick.AddListener(OnClickConscription);
            mBtnDissolve = this.GetChild<Button>("UI/ShowPanel/BtnDissolve");
            mBtnDissolve.onClick.AddListener(OnClickDissolve);
            mobjGeneralInfo = GetChild("UI/CreatPanel/GeneralInfo");
            mbtnCreatArmy = this.GetChild<Button>("UI/CreatPanel/GeneralInfo/CreatBtn");
            if (mbtnCreatArmy != null)
            {
                mbtnCreatArmy.onClick.AddListener(CreatArmy);
            }
            mTextCreateSpeed = this.GetChild<CText>("UI/CreatPanel/GeneralInfo/ArmySpeed/txtSpeed");
            mRawImageFormation_Creat = this.GetChild<CRawImage>("UI/CreatPanel/GeneralInfo/FormationOverview/Image");
            mTextGeneral = this.GetChild<CText>("UI/CreatPanel/GeneralInfo/textGeneralName");
            mHeroItemParentCreat = GetChild("UI/CreatPanel/General/dragImage/Item").transform;
            mbtnHideGeneralAll = this.GetChild<Button>("UI/btnHideGeneralAll");
            mbtnHideGeneralAll.onClick.AddListener(HideGeneralAll);
            //创建军队阵型选择列表
            mGridFormation = GetChild(typeof(LoopScrollRect), "UI/CreatPanel/GeneralInfo/FormationGrid") as LoopScrollRect;
            mGridFormation.SetCellClass<CreatArmyLoopScrollItem>();
            mGridFormation.SelectedIndex = 0;
            mGridFormation.AddEventListener(CreatArmyLoopScrollItem.FormationPanel_ChooseFormation, OnSelectedFormation);
            GameObject midFormation2 = GetChild("UI/CreatPanel/GeneralInfo/FormationShow");
            if (midFormation2 != null)
            {
                mFormationShow_Create = midFormation2.GetComponent<FormationShow>();
                if (mFormationShow_Create == null)
                {
                    mFormationShow_Create = midFormation2.AddComponent<FormationShow>();
                }
                mFormationShow_Create.Init();
            }

            mTextFormationTitle_Create = this.GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/title");
            mTextFormationEffect_Create = this.GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/Desc/EffectDesc");
            mTextFormationRequire_Create = this.GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/Desc/RequireDesc");
            mTextFormationdesc_Create = this.GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/Desc");
            mGridTween = this.GetChild<TweenTransform>("UI/GeneralScrollView");
            mTextShowName = this.GetChild<CText>("UI/ShowPanel/txtTitle");
            mTextSiegeNum = this.GetChild<CText>("UI/ShowPanel/FormationInfo/SiegeNum/num");
            mCreateTips = GetChild("UI/CreatPanel/General/txtTips");
            mFaceBookBtn = this.GetChild<Button>("UI/btnFacebook");
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtnClick);
                // The share button is wired but starts hidden, and nothing in this class shows it
                // again.
                mFaceBookBtn.gameObject.SetActive(false);
            }

            //阵型本地化
            mObjSaveFormation = GetChild("UI/SaveFormation");
            mBtnSaveFormation = this.GetChild<Button>("UI/SaveFormation/BtnSure");
            if (mBtnSaveFormation != null)
            {
                mBtnSaveFormation.onClick.AddListener(OnSaveLocalFormation);

            }
            mInputFormationName = this.GetChild<CInputField>("UI/SaveFormation/InputName");
            mBtnCloseSaveFormation = this.GetChild<Button>("UI/SaveFormation/BtnClose");
            if (mBtnCloseSaveFormation != null)
            {
                mBtnCloseSaveFormation.onClick.AddListener(OnClickCloseSaveFormation);
            }

            //武将筛选器
            GameObject havingGeneralHeroFilterObj = GetChild("UI/GeneralScrollView/Filtrate");

            // The filter subpanel is built at this panel's depth. Toggling filters reaches
            // OnGeneralTogglesNotify, and RefreshGeneralList reuses its current filter.
            mHavingGeneralHeroFilterSubPanel = new HeroFilterSubPanel(havingGeneralHeroFilterObj, this.Deep);
            mHavingGeneralHeroFilterSubPanel.AddEventListener((int)ViewEvent.HavingGeneralHeroFilterSubPanel_TogglesClicked, OnGeneralTogglesNotify);
        }


        /// <summary>
        /// facebook 分享续领兵力快速行军图片
        /// </summary>
        private void OnFaceBookBtnClick()
        {
            // Takes a screenshot asynchronously. ShareFaceBook receives the resulting image path.
            API.UITools.ScreenShot(ShareFaceBook);
        }

        private void ShareFaceBook(string url, object[] args)
        {
            // Passes the screenshot's local path to the SDK's Facebook image share call.
            Helper.Sdk.Abroad.ShareFacebookLocalImage(url);
        }

        #region  过滤器逻辑

        /// <summary>
        /// Handles a card click raised globally. It dispatches SHOW_HERO_INFO with the clicked
        /// general, the int 0 and the whole card strip list, which is the same payload shape
        /// OnClickGeneralInfo uses with the army's own generals.
        /// </summary>
        private void OnClickGeneral(ObjectEvent oEvent)
        {

            if (oEvent != null && oEvent.data != null)
            {
                General general = oEvent.data.GetObject(0) as General;
                var var = VarStore.CreateVarStore();
                var.AddObject(general);
                var.AddInt(0);
                var.AddObject(mListGeneral);
                DispatchEvent(new UIEvent(SHOW_HERO_INFO, var));
            }

        }

        /// <summary>
        /// 点击展开武将选择区域
        /// </summary>
        private void OnGeneralCreate()
        {
            // Raises the card strip so a main general can be picked in the create panel. Unlike
            // SetGridPosUp, it leaves bGridPosUp and the slot drag flags unchanged.
            if (mGridTween != null)
            {
                mGridTween.enabled = true;
                mGridTween.PlayForward();
            }
        }

        /// <summary>
        /// 刷新武将列表
        /// </summary>
        public void RefreshGeneralList()
        {
            // When GeneralInfoService is not running the method logs and stops, and the strip
            // keeps its old contents. When the filter subpanel is null, nothing is refreshed
            // either.
            if (!API.DataService.StateRunning<GeneralInfoService>())
            {
                LogHelper.LogError("GeneralInfoService is Stop at FormationPanel.SetGeneralList()");
                return;
            }
            GeneralInfoService genSer = API.DataService.Get<GeneralInfoService>();
            if (mHavingGeneralHeroFilterSubPanel != null)
            {
                // Uses whatever filter the subpanel currently holds, so a refresh after switching
                // armies keeps the user's filter.
                List<General> list = genSer.GetHerosByFilter(mHavingGeneralHeroFilterSubPanel.GetFilter());
                ShowGeneralAll(list);
            }
        }

        /// <summary>
        /// 武将筛选面板变化
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGeneralTogglesNotify(BubbleEventBase bEvent)
        {
            // Payload position 0 is the HeroFilterClass chosen in the subpanel. A non-UIEvent or a
            // missing filter or service leaves the strip unchanged.
            UIEvent evt = bEvent as UIEvent;
            if (evt == null) { return; }
            GeneralInfoService generalInfoService = API.DataService.Get<GeneralInfoService>();
            GeneralInfoService.HeroFilterClass filter = evt.data.GetObject(0) as GeneralInfoService.HeroFilterClass;
            if (generalInfoService != null && filter != null)
            {
                List<General> heroList = generalInfoService.GetHerosByFilter(filter);

                ShowGeneralAll(heroList);

                // ShowGeneralAll has already scheduled this reset. This call schedules the same
                // 0.01 second DelayRefreshDrag again after the cells were rebuilt.
                Helper.Timer.CreateNormalTimer("DelayRefreshDrag", 0.01f, DelayRefreshDrag);
            }
        }

        #endregion

        #region 粮草消耗

        /// <summary>
        /// 不显示粮草列表
        /// </summary>
        private void OnClickHideConsume()
        {
            // Hides the consumption list; the shade button behind it calls this.
            if (mConsumeScroll != null)
            {
                mConsumeScroll.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 显示粮草列表
        /// </summary>
        private void OnClickShowConsume()
        {
            if (mConsumeScroll != null)
            {
                mConsumeScroll.gameObject.SetActive(true);
            }
        }
        #endregion
        #region 武将拖拽
        /// <summary>
        /// 拖动武将放下
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGeneralDropCallBack(BubbleEventBase bEvent)
        {
            // Payload is (DropHandler target, General dropped). The target's node name decides the
            // action. "Drag" or "Mask" means the card was dropped outside a slot, which is handled
            // as removing that general from its slot. Any other target names a slot by its
            // parent's number, or its grandparent's when the parent is "heroParent".
            API.Sound.PlayUIAudio("ButtonClick");
            Civilization.Launch.Event.BubbleEvent evt = bEvent as Civilization.Launch.Event.BubbleEvent;
            if (evt != null)
            {
                DropHandler drop = evt.data.GetObject(0) as DropHandler;
                General general = evt.data.GetObject(1) as General;
                if (general == null || drop == null)
                {
                    LogHelper.LogError("General or DropHandler is NULL at FortFormationPanel.OnGeneralDropCallBack()");
                    return;
                }
                // GetMyGeneralArmyIndexByGeneral returns -1 for a general not in this army. In
                // show mode ChangeGeneral(-1) then finds no subordinate and does nothing, while in
                // create mode it resets the create panel.
                if (drop.transform.name.Equals("Drag") || drop.transform.name.Equals("Mask"))
                {
                    int nArmyIndex = GetMyGeneralArmyIndexByGeneral(general);
                    ChangeGeneral(nArmyIndex);
                }
                else
                {
                    //含有人物头像父节点
                    int nIndexdrop = API.StringHelper.IntParse(drop.transform.parent.name, 0);
                    if (drop.transform.parent.name.Equals("heroParent"))
                    {
                        nIndexdrop = API.StringHelper.IntParse(drop.transform.parent.parent.name, 0);
                    }
                    if (nIndexdrop > 0)
                    {
                        //增加随从
                        AddSubordinate(nIndexdrop, general);
                    }
                    else
                    {
                        //增加主将
                        AddGeneral(general);
                        // Once a main general is chosen, the create tips and the read-formation
                        // button are hidden.
                        SetCreateTips(false);
                    }
                }
            }
        }
        /// <summary>
        /// 创建面板提示信息SetCreateTips
        /// </summary>
        private void SetCreateTips(bool flag)
        {
            // The tip text and the read-formation button are shown or hidden together, and each
            // one is skipped when null.
            if (mCreateTips != null)
            {
                mCreateTips.SetActive(flag);
            }
            if (mBtnReadFormation != null)
            {
                mBtnReadFormation.gameObject.SetActive(flag);
            }
        }
        #endregion
        #region 基础
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            // Replaces the four lists with new empty ones. OnStart calls it before filling them.
            mLeftArmyInfo = new List<LeftArmyInfo>();
            mySubordinates = new List<General>();
            mArmyList = new List<ArmyInfo>();
            mFormationGeneralInfo = new List<FormationGeneralInfoShow>();
        }
        #endregion
        #region UI逻辑
        /// <summary>
        /// Dissolving starts by dismissing slot 1. An idle army goes straight to ChangeGeneral(1),
        /// which asks for confirmation. A marching army only shows the UIFormationMsg16 text. Any
        /// other moving state asks through an OK/CANCEL box, and OK dispatches DISSOLVE_ARMY. When
        /// ArmyInfoService is not running it calls ChangeGeneral(1) directly, and when the army is
        /// not found nothing happens.
        /// </summary>
        private void OnClickDissolve()
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfo army = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(mStrArmyID);
                if (army != null)
                {
                    if (army.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                    {
                        ChangeGeneral(1);
                    }
                    else if (army.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFormationMsg16"), SystemType.Text);
                    }
                    else
                    {
                        // The message text is UIFormationMsg17 formatted with the game config
                        // value MarchArmyRetreat.
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIFormationMsg17", API.Text.GetGameConfigString("MarchArmyRetreat")), MessageBoxType.OK_CANCEL, OnDissolveArmy);
                    }
                }
            }
            else
            {
                ChangeGeneral(1);
            }
        }
        /// <summary>
        /// 解散军队
        /// </summary>
        /// <param name="var"></param>
        private void OnDissolveArmy(VarStore var)
        {
            // The box's own VarStore is ignored; the dispatched payload is only the current army
            // UID.
            VarStore var1 = VarStore.CreateVarStore();
            var1.AddString(mStrArmyID);
            DispatchEvent(new UIEvent(DISSOLVE_ARMY, var1));
        }

        /// <summary>
        /// 征兵界面委托过来
        /// </summary>
        private void OnClickConscription()
        {
            // Recruiting opens only for an army whose dynamic status is NULL. Any other status
            // shows the UIArmyStateNotNull box. When ArmyInfoService is not running, the click
            // does nothing.
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfoService armySer = API.DataService.Get<ArmyInfoService>();
                if (armySer.GetArmyDynamicStatus(mStrArmyID) == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    // RecruitPanelService reads its payload in this order: city UID, then army
                    // UID.
                    varStore.AddString(mStrCityID);
                    varStore.AddString(mStrArmyID);
                    API.UIService.Open<Civilization.GameLogic.Service.RecruitPanelService>(varStore);
                }
                else
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIArmyStateNotNull"), MessageBoxType.OK);
                }
            }
        }

        /// <summary>
        /// 判断城内部队
        /// </summary>
        /// <returns></returns>
        private bool bInnerCity()
        {
            // True only when MainCityDataService is running and returns a virtual city object.
            if (API.DataService.StateRunning<MainCityDataService>() && API.DataService.Get<MainCityDataService>().GetVirtualCityObject() != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 选中阵型
        /// </summary>
        /// <param name="evt"></param>
        private void OnSelectedFormation(BubbleEventBase bEvent)
        {
            // Payload position 0 is the chosen DFormationInfo. Its mCurIndex, stamped by
            // GetFormationByFormationId, becomes the grid's selected index, and RefillCells
            // redraws the highlight.
            BubbleEvent evt = bEvent as BubbleEvent;
            DFormationInfo formationInfo = evt.data.GetObject(0) as DFormationInfo;
            if (formationInfo != null)
            {
                if (mFormationShow_Create != null)
                {
                    mFormationShow_Create.ShowFormationInfo(formationInfo);
                }
                mGridFormation.SelectedIndex = formationInfo.mCurIndex;
                mGridFormation.RefillCells();
                // The formation stored here is the one CreatArmy sends with the new army, and the
                // texts and speed below preview it.
                mCurFormation = formationInfo;
                API.UITools.SetRawImage(mRawImageFormation_Creat, ResourceDefine.FormationPath, formationInfo.TextureName);
                mTextFormationTitle_Create.text = API.Text.GetUIString(mCurFormation.Name);
                mTextFormationEffect_Create.text = API.Text.GetUIString(mCurFormation.Effect);
                mTextFormationRequire_Create.text = API.Text.GetUIString(mCurFormation.Require);
                mTextFormationdesc_Create.text = API.Text.GetUIString(mCurFormation.Desc);
                mTextCreateSpeed.text = mCurFormation.Speed.ToString();
            }
        }
        /// <summary>
        /// 点击军队信息
        /// </summary>
        /// <param name="evt"></param>
        private void OnClickArmyInfo(BubbleEventBase bEvent)
        {
            // The card strip is refreshed first, so the current filter is applied again whichever
            // army is chosen.
            RefreshGeneralList();
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                evt.data.Position = 0;
                // The entry number is 1-based, so number 1 reads mArmyList[0]. An army with a null
                // UID is ignored and the view stays on the previous army.
                int armyID = evt.data.GetInt();
                if (mArmyList[armyID - 1].strUID == null)
                {
                    return;
                }
                // All five slot widgets are cleared before the query, so they stay empty until the
                // next ShowArmyGeneral fills them with the new army's generals.
                for (int i = 0; i < mFormationGeneralInfo.Count; i++)
                {
                    if (mFormationGeneralInfo[i] != null)
                    {
                        mFormationGeneralInfo[i].ClearGeneral();
                    }
                }
                mStrArmyID = mArmyList[armyID - 1].strUID;
                SetArmyState(mArmyList[armyID - 1]);
                mTextArmyName.text = armyID.ToString();
                QueryArmyGeneralInfo();
                SetChooseArmy();
            }
        }
        /// <summary>
        /// 查询部队中武将信息
        /// </summary>
        public void QueryArmyGeneralInfo()
        {
            // Asks the owner for the generals of the current army. The only payload is the army
            // UID.
            VarStore var = VarStore.CreateVarStore();
            var.AddString(mStrArmyID);
            DispatchEvent(new UIEvent(QUERY_ARMYHERO, var));
        }
        /// <summary>
        /// 查看部队武将信息
        /// </summary>
        /// <param name="evt"></param>
        private void OnClickFormationArmy(BubbleEventBase bEvent)
        {
            // Clicking a slot only plays the click sound and shows the army_msg_error_13 system
            // text. Hero details go through SHOW_HERO_INFO instead.
            API.Sound.PlayUIAudio("ButtonClick");
            API.CommonUI.ShowSystemText(API.Text.GetSysString("army_msg_error_13"), SystemType.Text);
        }
        //点击阵型选择区域遮罩
        private void OnClickChangeGeneral()
        {
            // While a guide is active, clicks on the mask are ignored, so the strip stays raised
            // for the guide's steps.
            if (API.DataService.StateRunning<GuideDataService>() && API.DataService.Get<GuideDataService>().HasGuide())
            {
                return;
            }
            else
            {
                SetGridPosDown();
            }
        }
        /// <summary>
        /// 查看武将界面
        /// </summary>
        /// <param name="evt"></param>
        private void OnClickGeneralInfo(BubbleEventBase bEvent)
        {
            // Payload position 0 is the general to show. The context list passed on holds the main
            // general first and then the subordinates in mySubordinates order, so the hero view
            // covers this army's generals and not the whole strip.
            API.Sound.PlayUIAudio("ButtonClick");
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                General general = evt.data.GetObject(0) as General;

                var var = VarStore.CreateVarStore();
                var.AddObject(general);
                var.AddInt(0);
                var list = new List<General>();
                list.Add(myGeneral);
                for (int i = 0; i < mySubordinates.Count; i++)
                {
                    list.Add(mySubordinates[i]);
                }
                var.AddObject(list);
                DispatchEvent(new UIEvent(SHOW_HERO_INFO, var));
            }

        }
        /// <summary>
        /// 通过武将配置ID查询随从同配置表武将(配置表ID)
        /// </summary>
        /// <param name="nID"></param>
        /// <returns></returns>
        private General GetSubordinatesByConfigID(string strID)
        {
            // Matches on config id (strID), so two different generals built from the same config
            // both match, and the first one in list order is returned. Null means none.
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                if (mySubordinates[i].strID.Equals(strID))
                {
                    return mySubordinates[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 通过武将唯一ID查询随从武将(服务器ID)
        /// </summary>
        /// <param name="nID"></param>
        /// <returns></returns>
        private General GetSubordinatesByConfigUID(string strUID)
        {
            // Matches on the server UID (strUID), which identifies a single general.
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                if (mySubordinates[i].strUID.Equals(strUID))
                {
                    return mySubordinates[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 通过阵型索引查找随从存储位置
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        private int GetSubordinatesByArmyIndex(int nIndex)
        {
            // Returns the position in mySubordinates, not a slot number, and -1 when no
            // subordinate sits at that slot. Example: with subordinates stored as [slot 5, slot
            // 3], a call for slot 3 returns 1.
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                if (mySubordinates[i].nArmyIndex == nIndex)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 如果查询到是主将则返回1
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        private int GetMyGeneralArmyIndexByGeneral(General general)
        {
            // Matches by strUID and returns 1 for the main general, the subordinate's nArmyIndex
            // (2 to 5) for a subordinate, and -1 for a general not in this army.
            if (myGeneral != null && general.strUID.Equals(myGeneral.strUID))
            {
                return 1;
            }
            else
            {
                for (int i = 0; i < mySubordinates.Count; i++)
                {
                    if (mySubordinates[i].strUID.Equals(general.strUID))
                    {
                        return mySubordinates[i].nArmyIndex;
                    }
                }
            }
            return -1;
        }
        #region  增加武将
        /// <summary>
        /// 点击收起武将选择区域按钮
        /// </summary>
        private void HideGeneralAll()
        {
            // Handler of the "hide all" button; it only lowers the strip.
            SetGridPosDown();
        }
        /// <summary>
        /// 创建武将选择表
        /// </summary>
        private void ShowAddGeneral()
        {
            // Unlocks dragging on the main slot and on each slot that holds a subordinate before
            // raising the strip. nIndex > 0 skips widget 0, which was already unlocked.
            mFormationGeneralInfo[0].CanDrag(true);
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                int nIndex = mySubordinates[i].nArmyIndex - 1;
                if (nIndex > 0 && nIndex < mFormationGeneralInfo.Count)
                {
                    mFormationGeneralInfo[nIndex].CanDrag(true);
                }
            }
            mObjChooseGeneralBg.gameObject.SetActive(true);
            SetGridPosUp();
        }
        /// <summary>
        /// 收起武将选择表
        /// </summary>
        private void OnSureChange(VarStore var)
        {
            // Position 0 of the box's VarStore is the formation id passed on by SendFormation.
            int nType = var.GetInt(0);
            SendFormation(nType);
        }
        #endregion
        #region 阵型本地化

        private bool bLocalFormationInfo()
        {
            // Returns true, so ShowArmyGeneral's create-mode branch shows the read-formation
            // button whenever that button exists.
            return true;
        }

        private void OnSaveLocalFormation()
        {
            // An empty input falls back to the localized name of mCurFormation, so a save without
            // typing still sends a name.
            string name = mInputFormationName.text;
            if (string.IsNullOrEmpty(name))
            {
                name = API.Text.GetUIString(mCurFormation.Name);
            }
            // Custom message payload in order: the int 1, the name as a wide string, then the army
            // UID. The dialog is hidden right after sending, without waiting for a reply.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(1);
            var.AddWideStr(name);
            var.AddString(mStrArmyID);
            Helper.Net.SendCustom((int)ClientCustomAction.ClientCustomAction_ModifyCustom, var);
            if (mObjSaveFormation != null)
            {
                mObjSaveFormation.SetActive(false);
            }
        }

        private string GetSaveFormationString(string name)
        {
            // Builds "name,formationId,1:mainConfigId,slot:configId,..." from config ids. Example:
            // name "A", formation 7, main "101", subordinates at slot 2 "205" and slot 4 "330"
            // gives "A,7,1:101,2:205,4:330". With no subordinates the result ends in a comma, as
            // "A,7,1:101,".
            string strID = string.Empty;
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                if (i < mySubordinates.Count - 1)
                {
                    strID = strID + mySubordinates[i].nArmyIndex + ":" + mySubordinates[i].strID + ",";
                }
                else
                {
                    strID = strID + mySubordinates[i].nArmyIndex + ":" + mySubordinates[i].strID;
                }
            }
            return name + "," + mCurFormation.ID + "," + "1:" + myGeneral.strID + "," + strID;
        }

        private bool bHasHero(string heroId)
        {
            // Compares config ids (strID) and checks subordinates only, not the main general.
            if (mySubordinates != null)
            {
                for (int i = 0; i < mySubordinates.Count; i++)
                {
                    if (mySubordinates[i].strID.Equals(heroId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnClickCloseSaveFormation()
        {
            // Only hides the save dialog, leaving the typed name in the input field.
            if (mObjSaveFormation != null)
            {
                mObjSaveFormation.SetActive(false);
            }
        }

        #endregion
        /// <summary>
        /// 更改阵型
        /// </summary>
        /// <param name="mFormationID"></param>
        public void ChangeFormation(int mFormationID)
        {
            // Uses the numeric id. An unknown id leaves the screen as it was.
            mCurFormation = GetFormationByFormationId(mFormationID);
            if (mCurFormation != null)
            {
                List<DFormationInfo> forInfo = GetFormationByFormationId(myGeneral.strFormationID);
                ShowFormationInfo();
                // After a formation change the subordinates are dropped locally. ShowGeneralInfo
                // then fills slot 1 and empties slots 2 to 5, and UpdateArmyInfo totals only the
                // main general until the owner sends the army again.
                mySubordinates.Clear();
                ShowGeneralInfo();
                UpdateArmyInfo();
            }
        }
        /// <summary>
        /// 显示军队情况
        /// </summary>
        private void ShowGeneralInfo()
        {
            //Subordinates
            if (myGeneral == null)
            {
                return;
            }
            // Widget 0 always shows myGeneral. Widgets 1 to 4 show the subordinate whose
            // nArmyIndex is i + 1, or are cleared, so subordinates are placed by slot number and
            // not by list order.
            SetGeneralInfo(0, myGeneral);
            for (int i = 1; i < 5; i++)
            {
                int index = GetSubordinatesByArmyIndex(i + 1);
                if (index == -1)
                {
                    SetGeneralInfo(i, null);
                }
                else
                {
                    SetGeneralInfo(i, mySubordinates[index]);
                }
            }
            // While the strip is down, every slot is locked against dragging. A raised strip keeps
            // the state SetGridPosUp gave it.
            if (!bGridPosUp)
            {
                for (int i = 0; i < mFormationGeneralInfo.Count; i++)
                {
                    mFormationGeneralInfo[i].CanDrag(false);
                }
            }
        }
        /// <summary>
        /// 设置武将
        /// </summary>
        /// <param name="index"></param>
        /// <param name="general"></param>
        private void SetGeneralInfo(int index, General general)
        {
            // The middle formation view uses the same 0 to 4 index as the slot widgets. A null
            // general clears the view's entry and the widget's card, state text and contents.
            mMidFormationShow.SetGeneral(general, index);
            if (general == null)
            {
                mFormationGeneralInfo[index].SetHeroItemShow(false);
                mFormationGeneralInfo[index].SetTextGeneralState(string.Empty);
                mFormationGeneralInfo[index].ClearGeneral();
            }
            else
            {
                // A general below the stamina threshold gets the ArmyStaticStatus2 state key,
                // otherwise the state text is cleared.
                if (general.nStamina < nWearyValue)
                {
                    mFormationGeneralInfo[index].SetTextGeneralState("ArmyStaticStatus2");
                }
                else
                {
                    mFormationGeneralInfo[index].SetTextGeneralState(string.Empty);
                }
                mFormationGeneralInfo[index].SetHeroItem(general);
                mFormationGeneralInfo[index].SetHeroItemShow(true);
                // When a hurt or tired timer is still running, the one that ends later is counted
                // down. Example: hurt ends at now + 30 and tired at now + 90, so the widget counts
                // 90 seconds with the ArmyStaticStatus2 text. With both in the past, the timer is
                // cleared.
                if (general.lHurtTime > API.GameTime.GetServerTimestamp ||
                        general.lTiredToTime > API.GameTime.GetServerTimestamp)
                {
                    if (general.lHurtTime > general.lTiredToTime)
                    {
                        mFormationGeneralInfo[index].SetTime(general.lHurtTime - API.GameTime.GetServerTimestamp, API.Text.GetUIString("ArmyStaticStatus3"));
                    }
                    else
                    {
                        mFormationGeneralInfo[index].SetTime(general.lTiredToTime - API.GameTime.GetServerTimestamp, API.Text.GetUIString("ArmyStaticStatus2"));
                    }
                }
                else
                {
                    mFormationGeneralInfo[index].SetTime(0, string.Empty);
                }
            }
        }
        /// <summary>
        /// Returns the list position of the first subordinate with that config id, and 0 when none
        /// matches.
        /// </summary>
        private int GetGeneralBySubordinates(string strID)
        {
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                if (mySubordinates[i].strID.Equals(strID))
                {
                    return i;
                }
            }
            return 0;
        }
        private void OnClickClose()
        {
            // Payload is bFlag only, which tells the receiver whether OnShow was opened with
            // source id -1.
            VarStore var = VarStore.CreateVarStore();
            var.AddBool(bFlag);
            DispatchEvent(new UIEvent((int)EventDefine.HeroBookPanelHide, var));
        }
        private General GetGeneralByID(string id)
        {
            // Searches the card strip list by server UID and returns null when the list is null,
            // empty or has no match.
            if (mListGeneral == null || mListGeneral.Count < 1)
            {
                return null;
            }
            for (int i = 0; i < mListGeneral.Count; i++)
            {
                if (mListGeneral[i].strUID.Equals(id))
                {
                    return mListGeneral[i];
                }
            }
            return null;
        }
        private void SendAddGeneral(int nIndex, General genera, string CityUID, DFormationInfo info = null)
        {
            // Redraws the target slot from local state before sending. A new subordinate is not in
            // mySubordinates yet, so its slot only changes once the owner sends the army back.
            SetGeneralByFormation(nIndex);
            // Payload order: army UID, slot number, general UID, the formation id (only when info
            // is non-null), then city UID. A reader must allow for the optional int before the
            // city UID.
            VarStore var = VarStore.CreateVarStore();
            var.AddString(mStrArmyID);
            var.AddInt(nIndex);
            var.AddString(genera.strUID);
            if (info != null)
            {
                var.AddInt(info.ID);
            }
            var.AddString(CityUID);
            string msgs = API.StringHelper.StringBuilder("DragDrop===", genera.strID);
            LogHelper.Log(msgs);
            DispatchEvent(new UIEvent(ADD_GENERAL, var));
        }
        /// <summary>
        /// 获取城池UID和军队UID
        /// </summary>
        /// <param name="cityUID"></param>
        /// <param name="armyUID"></param>
        public void GetCityUIDAndArmyUID(ref string cityUID, ref string armyUID)
        {
            // Hands both UIDs back through ref parameters; either may be null before OnShow.
            cityUID = mStrCityID;
            armyUID = mStrArmyID;
        }
        /// <summary>
        /// 设置阵型中的武将
        /// </summary>
        /// <param name="gnIndex"></param>
        private void SetGeneralByFormation(int nIndex)
        {
            // Slot 1 redraws widget 0 from myGeneral. Other slots redraw widget nIndex - 1 from
            // the first subordinate with that nArmyIndex and leave it untouched if none is found.
            if (nIndex == 1)
            {
                mFormationGeneralInfo[0].SetHeroItem(myGeneral);
            }
            else
            {
                for (int i = 0; i < mySubordinates.Count; i++)
                {
                    if (mySubordinates[i].nArmyIndex == nIndex)
                    {
                        mFormationGeneralInfo[nIndex - 1].SetHeroItem(mySubordinates[i]);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 发送武将替换消息
        /// </summary>
        /// <param name="nIndex">替换武将保存的阵营位置</param>
        private void SendChangeGeneral(int nIndex)
        {
            // Payload order: city UID, army UID, slot number. It is sent for both the main slot
            // (after confirmation) and subordinate slots.
            VarStore var = VarStore.CreateVarStore();
            var.AddString(mStrCityID);
            var.AddString(mStrArmyID);
            var.AddInt(nIndex);
            DispatchEvent(new UIEvent(CHANGE_GENERAL, var));
        }
        /// <summary>
        /// 创建军队
        /// </summary>
        private void CreatArmy()
        {
            // Creation needs a chosen main general and an army UID. The missing UID case shows the
            // UIFormationMsg14 text and the missing general case only logs a warning.
            if (myGeneral == null)
            {
                LogHelper.LogWarning("myGeneral is NULL");
                return;
            }
            if (string.IsNullOrEmpty(mStrArmyID))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFormationMsg14"), SystemType.Text);
                return;
            }
            // The new army is sent as an add to slot 1 with the formation picked in the grid, and
            // myGeneral is cleared at once. The card strip reloads after 0.5 seconds through
            // DelayUpdateGeneralList.
            SendAddGeneral(1, myGeneral, mStrCityID, mCurFormation);
            myGeneral = null;
            Helper.Timer.CreateNormalTimer("DelayUpdateGeneralList", 0.5f, DelayUpdateGeneralList);
        }
        //延迟0.5秒刷新武将列表
        private void DelayUpdateGeneralList(VarStore var)
        {
            // Timer callback from CreatArmy. The VarStore is not read.
            RefreshGeneralList();
        }

        private void ShowFormationInfo()
        {
            // Needs both a main general and a formation. Without either, the formation texts and
            // icons keep their previous contents.
            if (myGeneral == null)
            {
                return;
            }
            if (mCurFormation == null)
            {
                return;
            }
            mTextFormationdesc.text = API.Text.GetUIString(mCurFormation.Desc);
            mTextFormationTitle.text = API.Text.GetUIString(mCurFormation.Name);
            mTextFormationEffect.text = API.Text.GetUIString(mCurFormation.Effect);
            mTextFormationRequire.text = API.Text.GetUIString(mCurFormation.Require);
            mMidFormationShow.ShowFormationInfo(mCurFormation);
            // Each of the five widgets takes its soldier icon and station name from the station at
            // the same index. A blank SoldierType uses the "default" icon, otherwise
            // "SoldierType_" plus the type. Widgets beyond Arrays.Length keep their old icon and
            // name, so a three-station formation leaves widgets 3 and 4 as they were.
            for (int i = 0; i < 5; i++)
            {
                if (mCurFormation.Arrays.Length > i)
                {
                    if (string.IsNullOrEmpty(mCurFormation.Arrays[i].SoldierType))
                    {
                        mFormationGeneralInfo[i].SetImageSoldier("default");
                    }
                    else
                    {
                        mFormationGeneralInfo[i].SetImageSoldier("SoldierType_" + mCurFormation.Arrays[i].SoldierType);
                    }
                    mFormationGeneralInfo[i].SetmTextSoldierPosName(API.Text.GetUIString(mCurFormation.Arrays[i].StationName));
                }
            }

        }
        /// <summary>
        ///统计总兵力 显示阵型信息 
        /// </summary>
        private void UpdateArmyInfo()
        {
            // Refreshes the troop totals, then the formation speed and the siege count. Each part
            // is skipped when its data or widget is missing.
            GetSumTroops();
            if (mCurFormation != null)
            {
                mTextSpeed.text = mCurFormation.Speed.ToString();
            }
            if (mTextSiegeNum != null)
            {
                mTextSiegeNum.text = GetSiegeNum();
            }
        }
        /// <summary>
        /// 获得攻城器械数量
        /// </summary>
        /// <returns></returns>
        private string GetSiegeNum()
        {
            // Each general adds Ceiling(nCurSoldiers × SiegeRatio), rounded per general before
            // summing, and a zero total is shown as 1. Example: the main general has 1000 soldiers
            // at ratio 0.005, giving 5, and a subordinate has 300 at 0.004, giving Ceiling(1.2) =
            // 2, so "7" is shown.
            int num = 0;
            if (myGeneral != null)
            {
                num = (int)Math.Ceiling(myGeneral.SiegeRatio * myGeneral.nCurSoldiers);
            }
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                num = (int)Math.Ceiling(mySubordinates[i].nCurSoldiers * mySubordinates[i].SiegeRatio) + num;
            }
            if (num == 0)
                num = 1;
            return num.ToString();
        }

        private void ShowConsume()
        {
        }
        /// <summary>
        /// 统计消耗粮草数据
        /// </summary>
        /// <returns></returns>
        private DictionaryEx<int, int> GetSumConsumeFood()
        {
            // Returns item id to amount. Each general adds Ceiling(nCurSoldiers × ItemVaule ×
            // 0.01) for each consumed item, so ItemVaule works as a percentage per soldier.
            // Example: 450 soldiers at value 3 give 13.5, rounded up to 14. Zero amounts are
            // skipped, and the same item from several generals is summed under one key.
            DictionaryEx<int, int> itemEx = new DictionaryEx<int, int>();
            if (mSoldierSubTypelvSer == null)
            {
                return itemEx;
            }
            if (myGeneral == null)
            {
                return itemEx;
            }
            // 计算主将粮草消耗
            SoldierLvTypeInfo info = mSoldierSubTypelvSer.GetSoldierInfoByType(myGeneral.nSoldierLvType);
            for (int j = 0; j < info.SoldierConsume.Count; j++)
            {
                int nItemID = info.SoldierConsume[j].ItemName;
                int num = Mathf.CeilToInt(myGeneral.nCurSoldiers * info.SoldierConsume[j].ItemVaule * 0.01f);
                if (num == 0) continue;
                if (itemEx.ContainsKey(nItemID))
                {
                    itemEx[nItemID] = itemEx[nItemID] + num;
                }
                else
                {
                    itemEx.Add(nItemID, num);
                }
            }
            // 计算副将粮草消耗
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                info = mSoldierSubTypelvSer.GetSoldierInfoByType(mySubordinates[i].nSoldierLvType);
                for (int j = 0; j < info.SoldierConsume.Count; j++)
                {
                    int nItemID = info.SoldierConsume[j].ItemName;
                    int num = Mathf.CeilToInt(mySubordinates[i].nCurSoldiers * info.SoldierConsume[j].ItemVaule * 0.01f);
                    if (num == 0) continue;
                    if (itemEx.ContainsKey(nItemID))
                    {
                        itemEx[nItemID] = itemEx[nItemID] + num;
                    }
                    else
                    {
                        itemEx.Add(nItemID, num);
                    }
                }
            }
            return itemEx;
        }
        /// <summary>
        /// 计算军队总兵力
        /// </summary>
        private void GetSumTroops()
        {
            // Totals current and maximum soldiers over the main general and subordinates, and
            // gives each slot widget its own pair. Without a main general nothing is updated.
            // Example: main 800/1000 plus one subordinate 200/500 gives 1000/1500, so the slider
            // is at 0.667 and recruiting stays enabled.
            int nSum;
            int nMaxSum = 0;
            if (myGeneral == null)
            {
                return;
            }
            nSum = myGeneral.nCurSoldiers;
            nMaxSum = myGeneral.nMaxSoldiers;
            mFormationGeneralInfo[0].SetTroops(nSum, nMaxSum);
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                nSum = nSum + mySubordinates[i].nCurSoldiers;
                nMaxSum = nMaxSum + mySubordinates[i].nMaxSoldiers;
                // Subordinates are matched to widgets by nArmyIndex - 1, and an index outside 0 to
                // 4 only adds to the totals.
                int index = mySubordinates[i].nArmyIndex - 1;
                if (index >= 0 && index < mFormationGeneralInfo.Count)
                {
                    mFormationGeneralInfo[index].SetTroops(mySubordinates[i].nCurSoldiers, mySubordinates[i].nMaxSoldiers);
                }
            }
            if (mTextTroops != null)
            {
                
                mTextTroops.text = API.Text.GetUIString("UIFacility3", nSum, nMaxSum);
            }
            // The nMaxSum check keeps the slider from dividing by zero. In that case the slider
            // keeps its old value.
            if (mSliderTroops != null && nMaxSum != 0)
            {
                mSliderTroops.value = (float)nSum / (float)nMaxSum;
            }
            // A full army (current at or above max) disables recruiting. With 0/0 the button is
            // disabled as well.
            if (nSum >= nMaxSum)
            {
                if (mbtnConscription != null)
                {
                    mbtnConscription.interactable = false;
                }
            } 
            else
            {
                if (mbtnConscription != null)
                {
                    mbtnConscription.interactable = true;
                }
            }
        }
        /// <summary>
        /// 网格向下
        /// </summary>
        private void SetGridPosDown()
        {
            // Lowers the strip and the slot area, hides the mask and the hide button, and locks
            // every slot against dragging. It also runs from the hide button, the mask and the
            // switch into show mode.
            bGridPosUp = false;
            if (mObjChooseGeneralBg != null)
            {
                mObjChooseGeneralBg.gameObject.SetActive(false);
            }
            if (mGridTween != null)
            {
                mGridTween.PlayReverse();
            }
            if (mObjShowFormationArmy != null)
            {
                TweenTransform tt = mObjShowFormationArmy.GetComponent<TweenTransform>();
                if (tt != null)
                {
                    tt.PlayReverse();
                }
            }
            if (mFormationGeneralInfo != null)
            {
                for (int i = 0; i < mFormationGeneralInfo.Count; i++)
                {
                    mFormationGeneralInfo[i].CanDrag(false);
                }
            }
            mObjChooseGeneralHide.gameObject.SetActive(false);
        }
        /// <summary>
        /// 表格展开后延迟数帧隐藏武将显示的隐藏按钮
        /// </summary>
        /// <param name="varStore"></param>
        private void OnHideGeneralHideBtn(VarStore varStore)
        {
            // Called five frames after ShowArmyGeneral enters create mode, so the hide button is
            // hidden after the strip's raise has started.
            if (mObjChooseGeneralHide != null)
            {
                mObjChooseGeneralHide.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 网格向上
        /// </summary>
        private void SetGridPosUp()
        {
            // Raises the strip and the slot area and unlocks every slot for dragging. The tweens
            // are enabled before PlayForward because they may have been disabled.
            bGridPosUp = true;
            mObjChooseGeneralBg.gameObject.SetActive(true);
            if (mGridTween != null)
            {
                mGridTween.enabled = true;
                mGridTween.PlayForward();
            }
            TweenTransform mAbove = mObjShowFormationArmy.GetComponent<TweenTransform>();
            if (mAbove != null)
            {
                mAbove.enabled = true;
                mAbove.PlayForward();
            }
            // The hide button appears only in show mode with a main general. In create mode the
            // strip stays up until a general is chosen.
            if (myGeneral != null && mObjChooseGeneralHide != null && !mobjCreatPanel.activeSelf)
            {
                mObjChooseGeneralHide.gameObject.SetActive(true);

            }
            for (int i = 0; i < mFormationGeneralInfo.Count; i++)
            {
                mFormationGeneralInfo[i].CanDrag(true);
            }
        }
        #region 武将列表
        /// <summary>
        /// 增加自己进军队中的武将
        /// </summary>
        /// <param name="general"></param>
        private void AddGeneral(General general)
        {
            // A null card is ignored. Otherwise the create panel works on a clone of the dropped
            // card, shows its suit name and item, and loads the formations listed in its
            // strFormationID.
            if (general == null)
            {
                return;
            }
            myGeneral = general.Clone();
            mobjGeneralInfo.gameObject.SetActive(true);
            mTextGeneral.text = API.Text.GetNameString("HeroSuit_" + myGeneral.nCharacterSuitID);
            mHeroItemCreat.SetData(myGeneral, true);
            mHeroItemCreat.gameObject.SetActive(true);
            ShowFormationDesc(myGeneral.strFormationID);
        }

        private void CreatStarItem(GameObject item, Transform parent)
        {
            // Instantiates a copy of item under parent with unit scale and item's local position,
            // and activates it. A failed instantiate adds nothing.
            GameObject child = Helper.Asset.Instantiate(item.gameObject) as GameObject;
            if (child == null)
            {
                return;
            }
            child.transform.SetParent(parent);
            child.transform.localScale = Vector3.one;
            child.transform.localPosition = item.transform.localPosition;
            child.gameObject.SetActive(true);
        }

        /// <summary>
        /// 选择阵型
        /// </summary>
        /// <param name="strFromationID"></param>
        private void ShowFormationDesc(string strFromationID)
        {
            // strFromationID is a comma-separated list of formation ids. The grid is filled with
            // them and the first one becomes mCurFormation. When the list is empty, mCurFormation
            // keeps its previous value and its texts are shown.
            List<DFormationInfo> formationlist = GetFormationByFormationId(strFromationID);
            mGridFormation.SelectedIndex = 0;
            mGridFormation.SetObjectsToFill(new System.Collections.ArrayList(formationlist));
            mGridFormation.RefreshCells();
            if (formationlist.Count > 0)
            {
                mCurFormation = formationlist[0];
            }
            if (mFormationShow_Create != null)
            {
                mFormationShow_Create.ShowFormationInfo(mCurFormation);
            }
            mTextFormationTitle_Create.text = API.Text.GetUIString(mCurFormation.Name);
            mTextFormationEffect_Create.text = API.Text.GetUIString(mCurFormation.Effect);
            mTextFormationRequire_Create.text = API.Text.GetUIString(mCurFormation.Require);
            mTextFormationdesc_Create.text = API.Text.GetUIString(mCurFormation.Desc);
            mTextCreateSpeed.text = mCurFormation.Speed.ToString();
        }
        /// <summary>
        /// 主将下阵
        /// </summary>
        /// <param name="varStore"></param>
        private void OnSureDismissOneArmy(VarStore var)
        {
            // Position 0 is the slot number set by ChangeGeneral. For slot 1, the object at
            // position 1 is also kept in mReMyGeneral before the change request is sent.
            int nPos = var.GetInt(0);
            if (nPos == 1)
            {
                mReMyGeneral = var.GetObject(1) as General;
            }
            SendChangeGeneral(nPos);
        }
        /// <summary>
        /// 军队解散
        /// </summary>
        /// <param name="varStore"></param>
        private void OnSureDismissAllArmy(VarStore var)
        {
        }
        /// <summary>
        /// 顶部武将拖动列表添加武将到副将
        /// </summary>
        /// <param name="general"></param>
        private void AddSubordinate(int nIndex, General general)
        {
            // A null general only logs a warning. Otherwise it sends an add for the drop target's
            // slot with the current formation.
            if (general == null)
            {
                LogHelper.LogWarning("FortFormationPanel::AddSubordinate general is null.");
                return;
            }
            SendAddGeneral(nIndex, general, mStrCityID, mCurFormation);
        }
        /// <summary>
        /// 改变武将
        /// </summary>
        /// <param name="list"></param>
        public void ChangeGeneral(List<string> list)
        {
            // Receives the UIDs of generals that have left this army. When the main general leaves
            // and there is more than one army, the view moves to the next army in mArmyList, or
            // the previous one when the current army is last. Example: armies [A, B, C] with C
            // current gives k = 1, so B is shown. With no other army the panel closes. A leaving
            // subordinate has its slot hidden, is dropped from mySubordinates, and the slots are
            // redrawn.
            if (list == null || list.Count < 1)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (myGeneral != null && list[i].Equals(myGeneral.strUID))
                {
                    if (mArmyList != null && mArmyList.Count > 1)
                    {
                        for (int j = 0; j < mFormationGeneralInfo.Count; j++)
                        {
                            if (mFormationGeneralInfo[j] != null)
                            {
                                mFormationGeneralInfo[j].ClearGeneral();
                            }
                        }
                        int k = -1;
                        for (int j = 0; j < mArmyList.Count; j++)
                        {
                            if (mArmyList[j] != null)
                            {
                                if (mArmyList[j].strUID == mStrArmyID)
                                {
                                    if (j + 1 < mArmyList.Count)
                                    {
                                        k = j + 1;
                                    }
                                    else if (j - 1 >= 0)
                                    {
                                        k = j - 1;
                                    }
                                    break;
                                }
                            }
                        }
                        if (k != -1)
                        {
                            mStrArmyID = mArmyList[k].strUID;
                            SetArmyState(mArmyList[k]);
                            // The label here is the 0-based list position k.
                            mTextArmyName.text = k.ToString();
                            QueryArmyGeneralInfo();
                            SetChooseArmy();
                            return;
                        }
                    }
                    OnClickClose();
                }
                else
                {
                    for (int j = 0; j < mySubordinates.Count; j++)
                    {
                        if (mySubordinates[j].strUID.Equals(list[i]))
                        {
                            mFormationGeneralInfo[mySubordinates[j].nArmyIndex - 1].SetHeroItemShow(false);
                            mySubordinates.RemoveAt(j);
                        }
                    }
                    ShowGeneralInfo();
                }
            }
        }

        private void ChangeGeneral(BubbleEventBase bEvent)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                // Position 0 of the payload is the slot number the general was dragged out of.
                int nArmyIndex = evt.data.GetInt(0);
                ChangeGeneral(nArmyIndex);
            }
        }

        void ChangeGeneral(int nArmyIndex)
        {
            // In create mode (show panel hidden), any removal resets the create panel: the general
            // info and item are hidden and the tips come back.
            if (!mobjShowPanel.activeSelf)
            {
                mobjGeneralInfo.SetActive(false);
                mHeroItemCreat.gameObject.SetActive(false);
                SetCreateTips(true);
                return;
            }
            // Removing the main general needs confirmation. OK goes to OnSureDismissOneArmy with
            // slot 1, while cancel redraws widget 0 so the dragged card returns to its place.
            if (myGeneral != null && nArmyIndex == 1)
            {
                var var = VarStore.CreateVarStore();
                var.AddInt(1);
                //主将下阵
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIFormationMsg18"), MessageBoxType.OK_CANCEL, OnSureDismissOneArmy, var,
                    OnCancelChangeGeneral);
                return;
            }
            else
            {
                // Other slots send the change only when a subordinate is in that slot, so an empty
                // or unknown slot such as -1 is ignored.
                int nGeneralIndex = GetSubordinatesByArmyIndex(nArmyIndex);
                if (nGeneralIndex > -1)
                {
                    SendChangeGeneral(nArmyIndex);
                }
            }
        }
        /// <summary>
        /// 查询主将是否在武将库中
        /// </summary>
        private bool GetMyGeneralPos()
        {
            // True only when there is a main general, CityInfoService is running and it knows
            // mStrCityID.
            if (myGeneral != null && API.DataService.StateRunning<CityInfoService>())
            {
                return API.DataService.Get<CityInfoService>().GetCityByUID(mStrCityID) != null;
            }
            return false;
        }
        private void OnCancelChangeGeneral(VarStore var)
        {
            // Puts the main general's card back into widget 0 after a cancelled drag.
            mFormationGeneralInfo[0].SetHeroItem(myGeneral);
        }
        /// <summary>
        /// 显示武将列表
        /// </summary>
        /// <param name="list"></param>
        public void ShowGeneralAll(List<General> list)
        {
            // Keeps the caller's list by reference, clears and refills the strip, then resets its
            // position 0.01 seconds later, once the new cells are laid out.
            mListGeneral = list;
            cHorizontalCardLayoutGroup.ClearCells();
            cHorizontalCardLayoutGroup.SetObjectsToFill(new System.Collections.ArrayList(list));
            cHorizontalCardLayoutGroup.RefreshCells();

            Helper.Timer.CreateNormalTimer("DelayRefreshDrag", 0.01f, DelayRefreshDrag);
        }

        /// <summary>
        /// 延时移动到起始点，解决卡牌拖拽错误问题
        /// </summary>
        /// <param name="v"></param>
        private void DelayRefreshDrag(VarStore v)
        {
            // Moves the card strip back to its start position, which the summary comment ties to
            // card-drag errors.
            cHorizontalCardLayoutGroup.ResetPos();
        }

        /// <summary>
        /// 刷新单个放在缓动列表中的武将信息
        /// </summary>
        /// <param name="gen"></param>
        /// <returns></returns>
        public bool FreshSingleGeneral(General gen)
        {
            // Finds the strip cell whose data has the same strUID and asks the strip to redraw
            // only that cell. False means not found, null input or a failed redraw, and the caller
            // then rebuilds the whole strip.
            if(gen == null)
            {
                return false;
            }
            System.Collections.ArrayList array = cHorizontalCardLayoutGroup.ObjectData;
            if (array != null)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    General item = array[i] as General;
                    if (item != null && item.strUID == gen.strUID)
                    {
                        if (cHorizontalCardLayoutGroup.FreshSingleItem(gen, i))
                        {
                            return true;
                        }
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 刷新所有武将条目信息       
        /// </summary>
        public void UpdateGeneralAllItem(General general)
        {
            //更新阵型中武将状态
            SetGeneralWithFormation(general);

            // The formation slots are updated first. Then the matching strip entry is replaced and
            // redrawn alone, or the whole strip is rebuilt when that fails. Only the first match
            // is handled.
            for (int i = 0; i < mListGeneral.Count; i++)
            {
                if (mListGeneral[i].strUID.Equals(general.strUID))
                {
                    mListGeneral[i] = general;
                    if (!FreshSingleGeneral(mListGeneral[i]))
                    {
                        ShowGeneralAll(mListGeneral);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 更新阵型中武将
        /// </summary>
        /// <param name="general"></param>
        private void SetGeneralWithFormation(General general)
        {
            // Replaces the main general and its widget when the UIDs match. For a subordinate, the
            // incoming general takes the slot already stored, but only when its own nArmyIndex is
            // between 1 and 5. Totals are recomputed afterwards.
            if (general == null)
            {
                return;
            }
            if (myGeneral != null && myGeneral.strUID.Equals(general.strUID))
            {
                myGeneral = general;
                mFormationGeneralInfo[0].SetHeroItem(general);
            }
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                if (mySubordinates[i].strUID.Equals(general.strUID))
                {
                    if (general.nArmyIndex - 1 >= 0 && general.nArmyIndex - 1 < mFormationGeneralInfo.Count)
                    {
                        general.nArmyIndex = mySubordinates[i].nArmyIndex;
                        mFormationGeneralInfo[general.nArmyIndex - 1].SetHeroItem(general);
                        mySubordinates[i] = general;
                    }
                }
            }
            UpdateArmyInfo();
        }
        #endregion
        #region 更新左侧军队列表
        /// <summary>
        /// 刷新军队列表
        /// </summary>
        /// <param name="info"></param>
        public void UpdateArmyInfoLeft(ArmyInfo info)
        {
            // Stores the new ArmyInfo in place and refreshes the state line when it is the army on
            // screen. When no army matches, infoIndex stays 0 and the first left entry is the one
            // updated below.
            int infoIndex = 0;
            for (int i = 0; i < mArmyList.Count; i++)
            {
                if (mArmyList[i].strUID.Equals(info.strUID))
                {
                    infoIndex = i;
                    mArmyList[i] = info;
                    if (info.strUID.Equals(mStrArmyID))
                    {
                        SetArmyState(info);
                    }
                    break;
                }
            }
            // Label priority is the dynamic move status ("ArmyDynamicStatus" plus its number),
            // then the static status ("ArmyStaticStatus" plus its number), and otherwise no text.
            if (info.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
            {
                mLeftArmyInfo[infoIndex].SetText(API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyDynamicStatus", (int)info.GetMoveStatus())));
            }
            else if (info.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
            {
                mLeftArmyInfo[infoIndex].SetText(API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyStaticStatus", (int)info.Status)));
            }
            else
            {
                mLeftArmyInfo[infoIndex].SetText(string.Empty);
            }

            // The entry's picture is the main general's config id, looked up by generalUID. It is
            // left unchanged when GeneralInfoService is not running and cleared when the army has
            // no main general.
            if (!string.IsNullOrEmpty(info.generalUID))
            {
                if (API.DataService.StateRunning<GeneralInfoService>())
                {
                    General general = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(info.generalUID);
                    mLeftArmyInfo[infoIndex].SetImage(general.strID);
                }
            }
            else
            {
                mLeftArmyInfo[infoIndex].SetImage(string.Empty);
            }
        }
        /// <summary>
        /// 刷新军队列表
        /// </summary>
        /// <param name="agr"></param>
        public void AddArmyInfoAll(List<ArmyInfo> list)
        {
            // An empty list is ignored and the previous armies stay. Otherwise entries with a main
            // general are shown and refreshed, entries without one are hidden, and entries past
            // the list's length are hidden, with at most ten shown.
            if (list.Count == 0)
            {
                return;
            }
            mArmyList = list;
            for (int i = 0; i < mLeftArmyInfo.Count; i++)
            {
                if (i < list.Count)
                {
                    if (string.IsNullOrEmpty(list[i].generalUID))
                    {
                        mLeftArmyInfo[i].Active = false;
                    }
                    else
                    {
                        mLeftArmyInfo[i].Active = true;
                        UpdateArmyInfoLeft(list[i]);
                        if (mStrArmyID.Equals(list[i].strUID))
                        {
                            SetArmyState(list[i]);
                        }
                    }
                }
                else
                {
                    mLeftArmyInfo[i].Active = false;
                }
            }
            SetChooseArmy();
        }
        /// <summary>
        /// 设置军队当前状态
        /// </summary>
        /// <param name="info"></param>
        private void SetArmyState(ArmyInfo info)
        {
            // Uses the same priority as the left labels, but an army with neither status shows the
            // ArmyDynamicStatus0 key instead of blank text.
            if (info.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
            {
                mTextArmyState.text = API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyDynamicStatus", (int)info.GetMoveStatus()));
            }
            else if (info.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
            {
                mTextArmyState.text = API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyStaticStatus", (int)info.Status));
            }
            else
            {
                mTextArmyState.text = API.Text.GetUIString("ArmyDynamicStatus0");
            }
        }
        /// <summary>
        /// 显示军队信息
        /// </summary>
        /// <param name="list"></param>
        public void ShowArmyGeneral(int nFormation, List<General> list, int ArmyPos)
        {
            // An empty list means the army has no generals yet, so the panel enters create mode:
            // the show panel is hidden, the create panel shows with its info and item hidden, and
            // the card strip is raised so a main general can be dragged in.
            if (list == null || list.Count == 0)
            {
                if (mTextArmyState != null)
                {
                    mTextArmyState.text = API.Text.GetUIString("UIFormation9");
                }
                if (mobjCreatPanel != null)
                {
                    mobjCreatPanel.SetActive(true);
                }
                if (mobjShowPanel != null)
                {
                    mobjShowPanel.SetActive(false);
                }
                if (mobjGeneralInfo != null)
                {
                    mobjGeneralInfo.SetActive(false);
                }
                if (mHeroItemCreat != null)
                {
                    mHeroItemCreat.gameObject.SetActive(false);
                }
                if (mObjChooseGeneralHide != null)
                {
                    // Hiding the strip's hide button is delayed by five frames.
                    API.NextFrame.Add(5, OnHideGeneralHideBtn);
                }
                if (mGridTween != null)
                {
                    mGridTween.enabled = true;
                    mGridTween.PlayForward();
                }
                if (mBtnReadFormation != null && mBtnReadFormation.gameObject != null)
                {
                    if (bLocalFormationInfo())
                    {
                        mBtnReadFormation.gameObject.SetActive(true);
                    }
                    else
                    {
                        mBtnReadFormation.gameObject.SetActive(false);
                    }
                }
                return;
            }
            if (list.Count > 0)
            {
                // Leaving create mode switches the panels, sets the title from the army's position
                // and lowers the strip. This runs only on the switch, so a refresh of an army
                // already on screen leaves the strip where it is.
                if (mobjCreatPanel.activeSelf || !mobjShowPanel.activeSelf)
                {
                    if (mobjCreatPanel != null)
                    {
                        mobjCreatPanel.SetActive(false);
                    }
                    if (mobjShowPanel != null)
                    {
                        mobjShowPanel.SetActive(true);
                    }
                    ShowCityName(ArmyPos, list[0]);
                    SetGridPosDown();
                }
            }
            if (list.Count == 1)
            {
                if (!bGridPosUp)
                {
                    SetGridPosDown();
                }
            }
            if (mySubordinates != null)
            {
                mySubordinates.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    // nArmyIndex 1 gives index -1 and marks the main general, and any other value
                    // is a subordinate stamped with the current army UID. Example: entries at
                    // slots 1, 3 and 4 give myGeneral plus two subordinates. The list's General
                    // objects are kept by reference, not copied.
                    int index = list[i].nArmyIndex - 2;
                    if (index == -1)
                    {
                        myGeneral = list[i];
                    }
                    else
                    {
                        General general = list[i];
                        general.strArmyID = mStrArmyID;
                        mySubordinates.Add(general);
                    }
                }
            }
            // nFormation is the army's formation id. Slots, formation texts and totals are drawn
            // in that order from the state just set.
            if (mFormationSer != null)
            {
                mCurFormation = mFormationSer.GetFormationById(nFormation);
            }
            ShowGeneralInfo();
            ShowFormationInfo();
            UpdateArmyInfo();
        }
        #endregion
        public override void OnShow(VarStore varStore)
        {
            // Payload order: city UID, army UID, source id, and two more ints for the position
            // when the source id is -1. Both branches hide the add-general button and show
            // recruiting, and only bFlag and the position differ.
            varStore.Position = 0;
            mStrCityID = varStore.GetString();
            mStrArmyID = varStore.GetString();
            int nFromID = varStore.GetInt();
            if (nFromID == -1)
            {
                bFlag = true;
                mRepatriatePosX = varStore.GetInt();
                mRepatriatePosY = varStore.GetInt();
                mbtnAddGeneral.gameObject.SetActive(false);
                mbtnConscription.gameObject.SetActive(true);
            }
            else
            {
                bFlag = false;
                mbtnAddGeneral.gameObject.SetActive(false);
                mbtnConscription.gameObject.SetActive(true);
            }
 
            // The top title is the UIRedeployName text with the player's role name.
            mTextCityName.text = API.Text.GetUIString("UIRedeployName", API.Role.Name);

            base.OnShow(varStore);
        }
        /// <summary>
        /// 设置选择军队
        /// </summary>
        private void SetChooseArmy()
        {
            // Highlights the left entry whose army UID equals mStrArmyID and clears the others.
            // This relies on entry i showing mArmyList[i].
            for (int i = 0; i < mArmyList.Count; i++)
            {
                if (mStrArmyID.Equals(mArmyList[i].strUID))
                {
                    mLeftArmyInfo[i].SetActiveChoose(true);
                }
                else
                {
                    mLeftArmyInfo[i].SetActiveChoose(false);
                }
            }
        }
        /// <summary>
        /// 显示军队信息
        /// </summary>
        private void ShowCityName()
        {
            // Sets the title from the army's stored ArmyPos. Only guild barracks and guild fort
            // set the text, and any other position leaves the title unchanged.
            if (mTextShowName == null)
            {
                return;
            }
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(mStrArmyID);
                if (armyInfo != null)
                {
                    switch (armyInfo.ArmyPos)
                    {
                        case ARMY_POS.GUILD_BARRACKS:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "UIRedeploy34", armyInfo.strPosCityName);
                            break;
                        case ARMY_POS.GUILD_FORT:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "GuildBuilding_121", armyInfo.strPosCityName);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Same as the overload above, but the position comes from the caller (ShowArmyGeneral's
        /// ArmyPos) instead of the stored ArmyInfo.
        /// </summary>
        private void ShowCityName(int ArmPos, General general)
        {
            if (mTextShowName == null)
            {
                return;
            }
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(mStrArmyID);
                if (armyInfo != null)
                {
                    switch (ArmPos)
                    {
                        case (int)ARMY_POS.GUILD_BARRACKS:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "UIRedeploy34", armyInfo.strPosCityName);
                            break;
                        case (int)ARMY_POS.GUILD_FORT:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "GuildBuilding_121", armyInfo.strPosCityName);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 发送更改阵型消息
        /// </summary>
        /// <param name="p">表示ID</param>
        private void SendFormation(int p)
        {
            // Payload is only the formation id.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(p);
            DispatchEvent(new UIEvent(CHANGE_FORMATION, var));
        }
        private List<DFormationInfo> GetFormationByFormationId(string strFormationId)
        {
            // Splits the comma-separated ids, skipping empty entries, so "3,5,,8" gives 3, 5, 8.
            // Each formation is stamped with its position as mCurIndex for grid selection. An
            // unknown id logs an error and stops, so "3,99,8" with 99 unknown returns only
            // formation 3.
            List<DFormationInfo> list = new List<DFormationInfo>();
            string[] strFormationList = API.StringHelper.Split(strFormationId, ',', StringSplitOptions.RemoveEmptyEntries);
            //无阵型信息
            if (strFormationList.Length == 1 && string.IsNullOrEmpty(strFormationList[0]))
            {
                return null;
            }
            for (int i = 0; i < strFormationList.Length; i++)
            {
                // A non-numeric id parses as 0 before the lookup.
                DFormationInfo formationInfo = GetFormationByFormationId(API.StringHelper.IntParse(strFormationList[i], 0));
                if (formationInfo == null)
                {
                    LogHelper.LogError("Not Find FormationInfo ID " + strFormationList[i] + "  at FortFormationPanel.GetFormationByFormationId");
                    break;
                }
                formationInfo.mCurIndex = i;
                list.Add(formationInfo);
            }

            return list;
        }

        private DFormationInfo GetFormationByFormationId(int nId)
        {
            // Looks the id up in the lazily loaded formation table and returns null when the table
            // is unavailable.
            if (mFormationSer != null)
            {
                return mFormationSer.GetFormationById(nId);
            }
            return null;
        }

        /// <summary>
        /// Gives the panel its consumption table, stamina threshold, slot count and hero item
        /// prefab, then builds hero items. It must run after OnStart, which creates the slot
        /// widgets and the create panel's parent.
        /// </summary>
        public void Init(SoldierSubTypeLvSerializer solderSer, int WearyValue, int nHeroNum, GameObject hero)
        {
            nWearyValue = WearyValue;
            mnFormationHeroNum = nHeroNum;
            mObjHeroItem = hero;
            mSoldierSubTypelvSer = solderSer;
            SetHeroItem();
        }

        /// <summary>
        /// Each slot widget gets the prefab, and one clone is placed at the create panel's item
        /// parent, hidden, with its transform reset. The clone reuses an existing HeroItem or adds
        /// one, and is initialized with null either way.
        /// </summary>
        private void SetHeroItem()
        {
            if (mFormationGeneralInfo != null)
            {
                for (int i = 0; i < mFormationGeneralInfo.Count; i++)
                {
                    mFormationGeneralInfo[i].InitHeroItem(mObjHeroItem);
                }
            }
            if (mHeroItemParentCreat != null)
            {
                GameObject child = GameObject.Instantiate(mObjHeroItem);
                child.transform.SetParent(mHeroItemParentCreat);
                child.transform.localScale = Vector3.one;
                child.transform.localPosition = Vector3.zero;
                child.transform.localRotation = Quaternion.identity;
                child.SetActive(false);
                mHeroItemCreat = child.GetComponent<HeroItem>();
                if (mHeroItemCreat == null)
                {
                    mHeroItemCreat = child.AddComponent<HeroItem>();
                    mHeroItemCreat.Init(null);
                }
                else
                {
                    mHeroItemCreat.Init(null);
                }
            }
        }

        public override void OnHide()
        {
            // Hiding keeps all state, so reopening shows the last army until new data arrives.
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Tears down in reverse of OnStart. It unregisters listeners, destroys the army
            // entries, slot widgets and middle view, and drops cached tables and prefab items.
            if (mHavingGeneralHeroFilterSubPanel != null)
            {
                mHavingGeneralHeroFilterSubPanel.RemoveEventListener((int)ViewEvent.HavingGeneralHeroFilterSubPanel_TogglesClicked, OnGeneralTogglesNotify);
                mHavingGeneralHeroFilterSubPanel = null;
            }
            if (mRawImageFormation != null)
            {
                if (mRawImageFormation.texture != null)
                {
                    mRawImageFormation.texture = null;
                }
                mRawImageFormation = null;
            }
            myGeneral = null;
            mTextGeneral = null;

            if (mbtnConscription != null)
            {
                mbtnConscription.onClick.RemoveListener(OnClickConscription);
                mbtnConscription = null;
            }
            if (mBtnDissolve != null)
            {
                mBtnDissolve.onClick.RemoveListener(OnClickDissolve);
                mBtnDissolve = null;
            }

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickClose);
                mbtnClose = null;
            }
            if (mbtnAddGeneral != null)
            {
                mbtnAddGeneral.onClick.RemoveListener(ShowAddGeneral);
                mbtnAddGeneral = null;
            }
            if (mbtnHideGeneralAll != null)
            {
                mbtnHideGeneralAll.onClick.RemoveListener(HideGeneralAll);
                mbtnHideGeneralAll = null;
            }
            if (mbtnCreatArmy != null)
            {
                mbtnCreatArmy.onClick.RemoveListener(CreatArmy);
                mbtnCreatArmy = null;
            }
            if (mBtnSaveFormation != null)
            {
                mBtnSaveFormation.onClick.RemoveListener(OnSaveLocalFormation);
                mBtnSaveFormation = null;
            }
            if (mBtnCloseSaveFormation != null)
            {
                mBtnCloseSaveFormation.onClick.RemoveListener(OnClickCloseSaveFormation);
                mBtnCloseSaveFormation = null;
            }
            // Listeners are removed from the widgets at indexes 0 to 4 of each list, and those
            // widgets are destroyed before both lists are cleared and dropped.
            for (int i = 0; i < 5; i++)
            {
                if (mLeftArmyInfo[i] != null)
                {
                    mLeftArmyInfo[i].RemoveEventListener(CLICK_LEFT_ARMYINFO, OnClickArmyInfo);
                    mLeftArmyInfo[i].OnDestroy();
                    mLeftArmyInfo[i] = null;
                }

                if (mFormationGeneralInfo[i] != null)
                {
                    mFormationGeneralInfo[i].RemoveEventListener(CLICKGENERAL_FORMATION, OnClickFormationArmy);
                    mFormationGeneralInfo[i].RemoveEventListener(SHOW_HERO_INFO, OnClickGeneralInfo);
                    mFormationGeneralInfo[i].OnDestroy();
                    mFormationGeneralInfo[i] = null;
                }
            }
            mFormationGeneralInfo.Clear();
            mFormationGeneralInfo = null;
            mLeftArmyInfo.Clear();
            mLeftArmyInfo = null;
            mMidFormationShow.OnDestroy();
            mMidFormationShow = null;

            if (mObjChooseGeneralBg != null)
            {
                mObjChooseGeneralBg.onClick.RemoveListener(OnClickChangeGeneral);
                mObjChooseGeneralBg = null;
            }
            if (mObjChooseGeneralHide != null)
            {
                mObjChooseGeneralHide.onClick.RemoveListener(SetGridPosDown);
                mObjChooseGeneralHide = null;
            }
            if (mGridFormation != null)
            {
                mGridFormation.RemoveEventListener(CreatArmyLoopScrollItem.FormationPanel_ChooseFormation, OnSelectedFormation);
                mGridFormation = null;
            }
            // Only the DROP_GENERAL listener is removed here before the drag logic is detached
            // from the handler.
            if (generalDragHandler != null)
            {
                if (generalDragHandler.Logic != null)
                {
                    generalDragHandler.Logic.RemoveEventListener(GeneralCardDragLogic.DROP_GENERAL, OnGeneralDropCallBack);
                    generalDragHandler.Logic = null;
                }
                generalDragHandler = null;
            }
            ClearHeroItem();
            if (mSoldierSubTypelvSer != null)
            {
                mSoldierSubTypelvSer = null;
            }
            if (formationSer != null)
            {
                formationSer = null;
            }
            if (mBtnFoodConsume != null)
            {
                mBtnFoodConsume.onClick.RemoveListener(OnClickShowConsume);
                mBtnFoodConsume = null;
            }
            if (mBtnFoodConsumeShade != null)
            {
                mBtnFoodConsumeShade.onClick.RemoveListener(OnClickHideConsume);
                mBtnFoodConsumeShade = null;
            }
            if (mBtnGeneralCreate != null)
            {
                mBtnGeneralCreate.onClick.RemoveListener(OnGeneralCreate);
                mBtnGeneralCreate = null;
            }
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.RemoveListener(OnFaceBookBtnClick);
                mFaceBookBtn = null;
            }

            // Pairs with the API.Event.Add in OnStart, so a destroyed panel stops receiving card
            // clicks.
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnClickGeneral, OnClickGeneral);

            // After closing, a running ArmyPanelService is told to refresh its UI, and
            // base.OnDestroy runs last.
            if (API.UIService.StateRunning<ArmyPanelService>())
            {
                API.UIService.Get<ArmyPanelService>().RefreshUI();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Destroys the HeroItem on the prefab object and the create panel's clone, then drops both
        /// references.
        /// </summary>
        private void ClearHeroItem()
        {
            HeroItem item = mObjHeroItem.GetComponent<HeroItem>();
            if (item != null)
            {
                item.Destroy();
                item = null;
            }
            mObjHeroItem = null;
            if (mHeroItemCreat != null)
            {
                mHeroItemCreat.Destroy();
                mHeroItemCreat = null;
            }
        }
        #endregion
    }
}
