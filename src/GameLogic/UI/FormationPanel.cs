/*
 * Runs the army reorganisation panel, where the player picks a city, picks one of its armies from
 * a column of ten rows, and drags owned generals into a five-slot formation. Slot 1 holds the lead
 * general (myGeneral) and slots 2 to 5 hold subordinates (mySubordinates), and each subordinate
 * carries its own nArmyIndex. The panel does not change army data itself. It dispatches UIEvents
 * such as ADD_GENERAL, CHANGE_GENERAL, QUERY_ARMYHERO and DISSOLVE_ARMY, and outside code feeds
 * results back through the public methods ShowArmyGeneral, AddArmyInfoAll, UpdateGeneralAllItem,
 * ChangeGeneral(List) and FreshCityArmyInfo. OnStart builds the widgets, and Init(serializer, …)
 * must then create the hero-item copy that AddGeneral relies on. OnShow reads its VarStore in a
 * fixed order, and a one-second repeat timer keeps the army rows current.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Tools;
using System;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	///  阵型整编
	/// </summary>
	public class FormationPanel : IPanel
	{
		#region 常量

		/// <summary>
		/// Event codes carried in the data of UIEvent and BubbleEvent. SHOW_HERO_INFO, ADD_GENERAL,
		/// CHANGE_GENERAL, CHANGE_FORMATION, QUERY_ARMYHERO, QUERY_CITY_COUNT, DISSOLVE_ARMY,
		/// OPEN_SAVEFORMATION and SELECT_CITY are dispatched outward by this panel.
		/// CLICK_LEFT_ARMYINFO, CLICKGENERAL_FORMATION, DROPADDGENERAL, DROPSCROLL and
		/// SHOW_HERO_INFO are listened for on the child row and slot widgets.
		/// </summary>
		public const int SHOW_HERO_INFO = 1001; // 显示英雄信息
		public const int CHOOSE_FORMATION = 1002; // 选择阵型
		public const int ADD_GENERAL = 1003; // 添加将领
		public const int CHANGE_GENERAL = 1004; // 更换将领
		public const int CHANGE_FORMATION = 1005; // 改变阵型
		public const int QUERY_ARMYHERO = 1006; // 查询军队信息
		public const int CLICK_LEFT_ARMYINFO = 1007; // 军队信息界面的军队
		public const int CLICKGENERAL_FORMATION = 1008; // 点击阵型中的将领
		public const int DRAG_GENERAL = 1010;
		public const int DROP_GENERAL = 1011;
		public const int DROPADDGENERAL = 1012; // 拖拽添加将领
		public const int DROPSCROLL = 1013; // 拖动时对scroll的影响
		public const int QUERY_CITY_COUNT = 1014;  // 查询城市士兵点数
		public const int DISSOLVE_ARMY = 1015;  // 解散军队
		public const int OPEN_SAVEFORMATION=1016; // 读取阵容配置
		public const int SELECT_CITY = 1020; // 选择城市

		/// <summary>
		/// Filter toggles over the card strip of owned generals. RefreshGeneralList asks it for the
		/// current filter, and both RefreshGeneralList and ShowGeneralAll do nothing while it is
		/// still null before OnStart.
		/// </summary>
		private HeroFilterSubPanel mHavingGeneralHeroFilterSubPanel = null;

		#endregion

		public FormationPanel():base("FormationPanel", true){}

		// 更换编队刷新英雄列表的timer event
		private string mUpdateArmyStateTimer = "UpdateArmyStateTimer";

		private const string mLocalFormationKey="Formation";
		
		#region UI修改

		private Transform mTranUI;
		private CRawImage mRawImageFormation; // 阵型


		private CButton dropdown;
		private CText CityName;//选择的城市名
		private GameObject mCityRoot;// 城市组
		private LoopVerticalScrollRect CityloopVerticalScroll;
		private CButton CloseCityList;

		/// <summary>
		/// Index into mCityArmyList of the city shown in the dropdown. Every reader checks it
		/// against the list bounds first, except the dropdown handlers.
		/// </summary>
		private int mCitySelectIndex;//城市的选择的索引

		private HeroItem mHeroItemCreat;// 头像
		private Transform mHeroItemParentCreat; //头像


		private CText mTextGeneral;

		private DFormationSer formationSer;

		private SoldierSubTypeLvSerializer mSoldierSubTypelvSer;

		/// <summary>
		/// The filtered and sorted list last shown in the card strip. ShowGeneralAll replaces it,
		/// and OnClickGeneral passes this same list with SHOW_HERO_INFO.
		/// </summary>
		List<General> mListGeneral = new List<General>(); //我拥有的将领列表

		/// <summary>
		/// Lead general of slot 1. It is set from a dragged card by AddGeneral while a new army is
		/// being created, or from the server list in ShowArmyGeneral. CreatArmy clears it.
		/// </summary>
		private General myGeneral = null; // 我的将领
		/// <summary>
		/// Lead general remembered by OnSureDismissOneArmy. ChangeGeneral(List) puts it back as
		/// lead on the create panel once the old lead has been removed.
		/// </summary>
		private General mReMyGeneral = null; // 重编队给我的
		/// <summary>
		/// Subordinates of the selected army. Their order in this list is not their slot; each
		/// one's nArmyIndex (2..5) says which slot it fills.
		/// </summary>
		private List<General> mySubordinates = new List<General>(); // 我的栏位内的将领

		private List<CityArmyInfo> mCityArmyList = new List<CityArmyInfo>();
		/// <summary>
		/// UID of the city that the panel acts on. It is synced from the dropdown selection in
		/// CreatArmy and in the GetCityUID… helpers.
		/// </summary>
		private string mStrCityID; // 当前选中城市
		private int mnFormationHeroNum;
		/// <summary>
		/// UID of the selected army. It is sent with almost every outgoing event, and SetChooseArmy
		/// and AddArmyInfoAll compare against it, so it must not be null once armies are listed.
		/// </summary>
		private string mStrArmyID; // 当前选中军队
		
		private CText mTextCityName;
		private CText mTextArmyName;
		private CText mTextArmyState;// 军队状态

        private Button mbtnClose;
		private Button mbtnConscription; // 征兵按钮
		private Button mBtnDissolve; // 解散按钮

		private GameObject mobjCreatPanel; // 新建编队画面
		private GameObject mobjShowPanel; // 阵型画面

		private Button mbtnCreatArmy; // 编队按钮

		private CText mTextCreateSpeed; // 新建编队速度文本
		private GameObject mobjGeneralInfo; // 新建编队将领
		private LoopScrollRect mGridFormation; // 阵型网格
		private GameObject mobjFormationLeft;  // 阵型文字描述
		private Button mbtnHideGeneralAll; // 隐藏武将列表

		private CText mTextFormationTitle; // 阵型标题
		private CText mTextFormationTitle_Create;

		private FormationShow mMidFormationShow; // 中间阵型
		private Button mbtnFormationSave; // 保存编队
		private CText mTextTroops; // 编队兵力
		private Slider mSliderTroops; // 编队兵力
		private Button mBtnFoodConsume; // 军备按钮
		private CText mTextFoodConsume; // 军备
		private Button mBtnFoodConsumeShade; // 军备点击区
		private CText mTextSpeed; // 速度
		private LoopScrollRect mConsumeScroll; // 军备消耗滚动

		private Button mbtnAddGeneral; // 添加将领

		private CRawImage mRawImageMainGeneral; // 显示带入的武将
		private Button mObjChooseGeneralBg; // 更换武将蒙板
		private Button mObjChooseGeneralHide; // 隐藏按钮
		private GameObject mObjShowFormationArmy; // 阵型隐藏

		/// <summary>
		/// Ten army rows created in OnStart. Row i shows mArmyList[i].
		/// </summary>
		private List<LeftArmyInfo> mLeftArmyInfo = new List<LeftArmyInfo>(); // 军队信息
		/// <summary>
		/// Five formation slot widgets. Widget 0 is the lead, and widget k shows the general whose
		/// nArmyIndex is k+1.
		/// </summary>
		private List<FormationGeneralInfoShow> mFormationGeneralInfo = new List<FormationGeneralInfoShow>(); // 一号，五号武将
		private List<ArmyInfo> mArmyList; // 军队信息
		/// <summary>
		/// True while the card strip is raised. RefreshGridPos replays this state, and
		/// ShowGeneralInfo leaves slot dragging enabled only while it is true.
		/// </summary>
		private bool bGridPosUp = false;
		private int nWearyValue; //征兵疲劳度。

		/// <summary>
		/// Set in OnShow when the incoming mode value is -1, and sent back with the return event
		/// when the panel is closed.
		/// </summary>
		private bool bFlag;
		/// <summary>
		/// Coordinates read in OnShow only when the mode value is -1. OnClickRepatriate sends them.
		/// </summary>
		private int mRepatriatePosX;
		private int mRepatriatePosY;

		/// <summary>
		/// Formation currently shown or chosen. On the create panel it is picked in the grid; on
		/// the show panel it comes from the server's formation id.
		/// </summary>
		private DFormationInfo mCurFormation; // 当前阵型
		private CText mTextFormationdesc;//stontextUIFormation5   Desc
		private CText mTextFormationdesc_Create;
		private CText mTextFormationEffect;// 描述文本
		private CText mTextFormationRequire;// 需求文本
		private CText mTextFormationEffect_Create;// 描述文本
		private CText mTextFormationRequire_Create;// 需求文本
		private GameObject mObjHeroItem; // 子武将
		private CRawImage mRawImageFormation_Creat; // 阵型
		private TweenTransform mGridTween; // 整个Scrollview
		private RectTransform mGeneralScrollViewTrans;
		private CHorizontalCardLayoutGroup cHorizontalCardLayoutGroup;
		private DragHandler generalDragHandler;
		private Button mBtnGeneralCreate;

		private FormationShow mFormationShow_Create;
		private CText mTextShowName; // 阵型中心 城市名描述
		private CText mTextSiegeNum;
		private CRawImage mBg;
		private CRawImage mMask;
		private CRawImage mMask2;
		private GameObject mCreateTips;
		private Button mFaceBookBtn; 
	
		private GameObject mObjSaveFormation;
		private Button mBtnSaveFormation;
		private CInputField mInputFormationName;
		private Button mBtnCloseSaveFormation;
		private Button mBtnReadFormation;
		#endregion


		#region 属性


		/// <summary>
		/// Lazily fetches the formation XML serializer. It fetches again whenever the cached one is
		/// null or reports empty data, so every read retries until data is present.
		/// </summary>
		private DFormationSer mFormationSer
		{
			get
			{
				if(null==formationSer || formationSer.DataIsEmpty())
				{
					formationSer= API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
				}
				return formationSer;
			}
		}
		
		#endregion
		

		/// <summary>
		/// 打开界面
		/// </summary>
        public override void OnStart()
        {
			// Init allocates fresh lists. It has to run before the loops below add the ten army
			// rows and five slots, or those widgets would land in lists that are then thrown away.
			Init();
			mMask = GetChild<CRawImage>("Mask");
			if (mMask != null)
			{
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mMask2 = GetChild<CRawImage>("UI/Mask2");
            if (mMask2 != null)
            {
                API.UITools.SetRawImage(mMask2, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mTranUI = GetChild<RectTransform>("UI");
			
			mobjCreatPanel = GetChild("UI/CreatPanel");
			dropdown = GetChild<CButton>("UI/CreatPanel/CityDropdown");
			// Clicking the dropdown label only opens the city list. Choosing a city or the close
			// button closes it.
			dropdown.onClick.AddListener(OnShowCityListHandler);

			CloseCityList = GetChild<CButton>("UI/CreatPanel/CityDropdown/CityList/CloseCityList");
			CloseCityList.onClick.AddListener(CloseCityListHanlder);

			CityName = GetChild<CText>("UI/CreatPanel/CityDropdown/Label");
			mCityRoot = GetChild("UI/CreatPanel/CityDropdown/CityList");
			mCityRoot.SetActive(false);

			CityloopVerticalScroll = GetChild<LoopVerticalScrollRect>("UI/CreatPanel/CityDropdown/CityList/LoopVerticalScrollRect");
			// Each city cell raises CityArmyInfoCell.OnSelect with its index, which is handled by
			// OnSelectCityHandler.
			CityloopVerticalScroll.SetCellClass<CityArmyInfoCell>();
			CityloopVerticalScroll.AddEventListener(CityArmyInfoCell.OnSelect, OnSelectCityHandler);


			mobjShowPanel = GetChild("UI/ShowPanel");

            mbtnClose = GetChild<Button>("UI/Close");
			mbtnClose.onClick.AddListener(OnClickClose);

			mTextCityName = GetChild<CText>("UI/txtCityName");
			mTextArmyName = GetChild<CText>("UI/txtArmyName");
			mTextArmyState = GetChild<CText>("UI/txtState");

			// Card strip of the player's generals. Each card is a FormationLoopScrollItem dragged
			// through ScrollDragCardLogic. Card clicks arrive through the global OnClickGeneral
			// event, not through the strip.
			cHorizontalCardLayoutGroup = GetChild<CHorizontalCardLayoutGroup>("UI/GeneralScrollView/ViewPort/Content");
			cHorizontalCardLayoutGroup.SetCellClass<FormationLoopScrollItem>();
			cHorizontalCardLayoutGroup.SetDragLogic<ScrollDragCardLogic>();
			API.Event.Add(EventDefine.OnClickGeneral, OnClickGeneral);

			generalDragHandler = GetChild<DragHandler>("UI/CreatPanel/General/dragImage/Item");
			mBtnGeneralCreate = GetChild<Button>("UI/CreatPanel/General/dragImage/Item");
			mBtnGeneralCreate.onClick.AddListener(OnGeneralCreate);//武将一键编队

			// Drop target on the create panel. A card dropped here (MY_CARD_DROP_CASE) goes to
			// OnGeneralDropCallBack to start a new army, and CROSS_CARD_DROP_CASE goes to the
			// bubble-event ChangeGeneral overload.
			generalDragHandler.Logic = new GeneralCardDragLogic(cHorizontalCardLayoutGroup.PrefabPool, cHorizontalCardLayoutGroup);
			generalDragHandler.Logic.AddEventListener((int)EventDefine.MY_CARD_DROP_CASE, OnGeneralDropCallBack);
			generalDragHandler.Logic.AddEventListener((int)EventDefine.CROSS_CARD_DROP_CASE, ChangeGeneral);

            // The centre formation view, found or added as a component and initialised once.
            // SetGeneralInfo mirrors every slot change into it.
            GameObject obj = GetChild("UI/ShowPanel/FormationShow");
			
			if (obj != null)
			{
                mMidFormationShow = obj.GetComponent<FormationShow>();
				if (mMidFormationShow == null)
				{
                    mMidFormationShow = obj.AddComponent<FormationShow>();
                }
                mMidFormationShow.Init();
            }

			// 创建军队信息
			for (int i = 0; i < 10; i++)
			{
				// Army rows are children named "1" to "10" under ArmyList. Each starts empty until
				// AddArmyInfoAll fills it.
				obj = GetChild("UI/ShowPanel/ArmyList/" + (i + 1));
				LeftArmyInfo leftArmyInfo = new LeftArmyInfo(obj);
				leftArmyInfo.OnStart();
				leftArmyInfo.AddEventListener(CLICK_LEFT_ARMYINFO, OnClickArmyInfo);
				mLeftArmyInfo.Add(leftArmyInfo);
				leftArmyInfo.SetEmpty();
			}

			// 创建阵型将领
			for (int i = 0; i < 5; i++)
			{
				// Slots are children named "1" to "5". Each one forwards drops of strip cards
				// (DROPADDGENERAL), clicks, drags back into the strip (DROPSCROLL, which removes
				// the general) and info requests to this panel.
				obj = GetChild("UI/ShowPanel/FormationArmy/Layout/" + (i + 1));
                FormationGeneralInfoShow generalInfo = new FormationGeneralInfoShow(obj);
                generalInfo.OnStart();
                generalInfo.AddEventListener(DROPADDGENERAL, OnGeneralDropCallBack);
                generalInfo.AddEventListener(CLICKGENERAL_FORMATION, OnClickFormationArmy);
                generalInfo.AddEventListener(DROPSCROLL, ChangeGeneral);
                generalInfo.InitDrag (cHorizontalCardLayoutGroup);
				generalInfo.AddEventListener(SHOW_HERO_INFO, OnClickGeneralInfo);
                mFormationGeneralInfo.Add(generalInfo);
            }

			mobjFormationLeft = GetChild("UI/ShowPanel/FormationInfo"); // 阵型左侧
			mTextFormationdesc = GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/Desc");
			mTextFormationTitle = GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/title");
			mTextFormationEffect = GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/Desc/EffectDesc");
            mTextFormationRequire = GetChild<CText>("UI/ShowPanel/FormationInfo/FormationInfo/Desc/RequireDesc");

            // Full-screen mask shown while the strip is raised. Clicking it lowers the strip
            // unless a guide is running.
            mObjChooseGeneralBg = GetChild<Button>("UI/ShowPanel/FormationArmy/Mask");
            mObjChooseGeneralBg.onClick.AddListener(OnClickChangeGeneral); // 关闭武将更换页面
            mObjChooseGeneralHide = GetChild<Button>("UI/GeneralScrollView/btnHide");
			mObjChooseGeneralHide.onClick.AddListener(SetGridPosDown); // 关闭武将更换页面
			// The hide button stays hidden until SetGridPosUp shows it.
			mObjChooseGeneralHide.gameObject.SetActive(false);
			mObjShowFormationArmy = GetChild("UI/ShowPanel/FormationArmy");

			mbtnFormationSave = GetChild<Button>("UI/ShowPanel/FormationInfo/btnFormationChange");
			mbtnFormationSave.onClick.AddListener(OnClickSaveFormation); // 保存编队

			mTextTroops = GetChild<CText>("UI/ShowPanel/FormationInfo/txtTroops/SliderTroops/SliderText");
			mSliderTroops = GetChild<Slider>("UI/ShowPanel/FormationInfo/txtTroops/SliderTroops");
			mTextSpeed = GetChild<CText>("UI/ShowPanel/FormationInfo/txtSpeed");
			mTextFoodConsume = GetChild<CText>("UI/ShowPanel/FormationInfo/FoodConsume/text");
			mBtnFoodConsume = GetChild<Button>("UI/ShowPanel/FormationInfo/FoodConsume");
			mBtnFoodConsume.onClick.AddListener(OnClickShowConsume);
			mBtnFoodConsumeShade = GetChild<Button>("UI/ShowPanel/FormationInfo/ConsumeFood/Shade");
			mBtnFoodConsumeShade.onClick.AddListener(OnClickHideConsume);
			mConsumeScroll = GetChild<LoopScrollRect>("UI/ShowPanel/FormationInfo/ConsumeFood");
			mConsumeScroll.SetCellClass<ConsumeCell>();
			mConsumeScroll.SelectedIndex = 0;

			mbtnAddGeneral = GetChild<Button>("UI/ShowPanel/btnGoto");
			mbtnAddGeneral.onClick.AddListener(ShowAddGeneral);
			mRawImageMainGeneral = GetChild<CRawImage>("UI/ShowPanel/FormationArmy/Layout/1/Card/ImageGeneral");
			mbtnConscription = GetChild<Button>("UI/ShowPanel/Conscription");
			mbtnConscription.onClick.AddListener(OnClickConscription);
			mBtnDissolve=GetChild<Button>("UI/ShowPanel/BtnDissolve");
			mBtnDissolve.onClick.AddListener(OnClickDissolve);
			mobjGeneralInfo = GetChild("UI/CreatPanel/GeneralInfo");

			mbtnCreatArmy = GetChild<Button>("UI/CreatPanel/GeneralInfo/CreatBtn");
			if (mbtnCreatArmy != null)
			{
                mbtnCreatArmy.onClick.AddListener(CreatArmy);
            }
			

			mTextCreateSpeed = GetChild<CText>("UI/CreatPanel/GeneralInfo/ArmySpeed/txtSpeed");
			mRawImageFormation_Creat = GetChild<CRawImage>("UI/CreatPanel/GeneralInfo/FormationOverview/Image");
			mTextGeneral = GetChild<CText>("UI/CreatPanel/GeneralInfo/textGeneralName");
			mHeroItemParentCreat = GetChild("UI/CreatPanel/General/dragImage/Item").transform;


			mbtnHideGeneralAll = GetChild<Button>("UI/btnHideGeneralAll");
			mbtnHideGeneralAll.onClick.AddListener(HideGeneralAll);
			
			// Formation choices for the lead general on the create panel. A cell click raises
			// OnClickFormationId, handled by OnSelectedFormation.
			mGridFormation = GetChild(typeof(LoopScrollRect), "UI/CreatPanel/GeneralInfo/FormationGrid") as LoopScrollRect;
			mGridFormation.SetCellClass<CreatArmyLoopScrollItem>();
			mGridFormation.SelectedIndex = 0;
			mGridFormation.AddEventListener((int)EventDefine.OnClickFormationId, OnSelectedFormation);

            obj= GetChild("UI/CreatPanel/GeneralInfo/FormationShow");
			if (obj != null)
            {
                mFormationShow_Create = obj.GetComponent<FormationShow>();
                if(mFormationShow_Create == null)
				{
                    mFormationShow_Create = obj.AddComponent<FormationShow>();
                }
                mFormationShow_Create.Init();
            }
			
			mTextFormationTitle_Create = GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/title");
			mTextFormationEffect_Create = GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/Desc/EffectDesc");
			mTextFormationRequire_Create = GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/Desc/RequireDesc");
			mTextFormationdesc_Create = GetChild<CText>("UI/CreatPanel/GeneralInfo/FormationInfo/FormationInfo/Desc");
			mGridTween=GetChild<TweenTransform>("UI/GeneralScrollView");
			mGeneralScrollViewTrans= GetChild<RectTransform>("UI/GeneralScrollView");

			mTextShowName = GetChild<CText>("UI/ShowPanel/txtTitle");
			mTextSiegeNum=GetChild<CText>("UI/ShowPanel/FormationInfo/SiegeNum/num");
			mCreateTips = GetChild("UI/CreatPanel/General/txtTips");

            mFaceBookBtn = GetChild<Button>("UI/btnFacebook");
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtnClick);
                // The share button is wired but starts hidden.
                mFaceBookBtn.gameObject.SetActive(false);
            }
			

            mObjSaveFormation = GetChild("UI/SaveFormation");
            mBtnSaveFormation = GetChild<Button>("UI/SaveFormation/BtnSure");
            if(mBtnSaveFormation != null)
            {
                mBtnSaveFormation.onClick.AddListener(OnSaveLocalFormation);
            }
            mInputFormationName = GetChild<CInputField>("UI/SaveFormation/InputName");
            mBtnCloseSaveFormation = GetChild<Button>("UI/SaveFormation/BtnClose");
            if(mBtnCloseSaveFormation != null)
            {
                mBtnCloseSaveFormation.onClick.AddListener(OnClickCloseSaveFormation);
			}
			mBtnReadFormation= GetChild<Button>("UI/CreatPanel/btnReadFormation");
			if(mBtnReadFormation != null)
			{
				mBtnReadFormation.onClick.AddListener(OnClickReadFormation);
			}
			
			GameObject Toggles = GetChild("UI/GeneralScrollView/Toggles");
			
			// Filter toggles for the strip. A toggle change raises OnFilterTogglesChanged, which
			// refills the strip through OnGeneralTogglesNotify.
			mHavingGeneralHeroFilterSubPanel = new HeroFilterSubPanel(Toggles, Deep);
			mHavingGeneralHeroFilterSubPanel.AddEventListener((int)EventDefine.OnFilterTogglesChanged, OnGeneralTogglesNotify);
			
			// The city list starts open when the panel is built.
			OnShowCityListHandler();


			// Destroy-then-create keeps at most one army refresh timer alive under this name.
			if (Helper.Timer.IsHaveTimer(mUpdateArmyStateTimer))
				Helper.Timer.DestroyTimer(mUpdateArmyStateTimer);
			Helper.Timer.CreateRepeatTimer(mUpdateArmyStateTimer, 1.0f, UpdateArmyStateTimer);

			// The screen event handled here only replays the strip position through
			// RefreshGridPos. OnDestroy removes it.
			API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
		}
		
		
		private void OnFaceBookBtnClick()
		{
			// Captures the screen and hands the resulting image path to ShareFaceBook through the
			// SDK helper.
			API.UITools.ScreenShot(ShareFaceBook);
		}
		
		void ShareFaceBook(string url, object[] args)
		{
			Helper.Sdk.Abroad.ShareFacebookLocalImage(url);
		}
		
		/// <summary>
		/// Builds [general, 0, whole strip list] and dispatches SHOW_HERO_INFO, so the info view
		/// can page through every card in the strip. OnClickGeneralInfo sends only this army's
		/// generals instead.
		/// </summary>
		private void OnClickGeneral(ObjectEvent oEvent)
		{
			if(oEvent != null && oEvent.data != null)
			{
				General click = oEvent.data.GetObject(0) as General;
				var var = VarStore.CreateVarStore();
				var.AddObject(click);
				var.AddInt(0);
				var.AddObject(mListGeneral);
				DispatchEvent(new UIEvent(SHOW_HERO_INFO, var));
			}
		}
		private void CloseCityListHanlder()
		{
			// 关闭城市选择列表
			if (mCityRoot.activeSelf)
			{
				mCityRoot.SetActive(false);
			}
		}
		/// <summary>
		/// A different city is accepted only if it has at least one army left (LeftArmyCount ≥ 1).
		/// For example, with city 0 selected, tapping city 2 with 3 armies moves the bSelect flag,
		/// relabels the dropdown and dispatches SELECT_CITY(2). Tapping a city with 0 armies
		/// returns at once, so the list stays open and nothing is dispatched. Tapping the current
		/// city still closes the list and dispatches SELECT_CITY.
		/// </summary>
		private void OnSelectCityHandler(BubbleEventBase bEvent)// 选择城市事件
		{
			
			if (bEvent != null)
			{
				UIEvent oEvent = bEvent as UIEvent;
				if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
				{
					
					int idx = oEvent.data.GetInt(0);
					if (idx != this.mCitySelectIndex)
					{
						// Early return skips the list close and the SELECT_CITY dispatch below.
						if (mCityArmyList[idx].LeftArmyCount < 1)
						{
							return;
						}

						mCityArmyList[mCitySelectIndex].bSelect = false;
						this.mCitySelectIndex = idx;
						mCityArmyList[mCitySelectIndex].bSelect = true;
						CityName.text = mCityArmyList[mCitySelectIndex].CityName;
						CityloopVerticalScroll.RefreshCells();

					}
					
				}
			}
			// 关闭城市选择列表
			if (mCityRoot.activeSelf)
			{
				mCityRoot.SetActive(false);
			}
			var varList = VarStore.CreateVarStore();
			varList.AddInt(mCitySelectIndex);
			// Sends the index, not the UID. The listener resolves the city from its own list.
			DispatchEvent(new BubbleEvent(SELECT_CITY, varList));
		}
		private void OnShowCityListHandler()
		{
			// 打开城市选择列表
			if (!mCityRoot.activeSelf)
			{
				mCityRoot.SetActive(true);
			}
			
		}
		
		/// <summary>
		/// Plays the strip tween forward to show the cards. Unlike SetGridPosUp, it leaves
		/// bGridPosUp and slot dragging unchanged.
		/// </summary>
		private void OnGeneralCreate()
		{
			if (mGridTween != null)
			{
				mGridTween.enabled = true;
				mGridTween.PlayForward();
			}
		}
		// 刷新自己身上的武将列表
		public void RefreshGeneralList()
		{
			// Without a running GeneralInfoService there is no data to filter, so the strip keeps
			// its current cards.
			if(!API.DataService.StateRunning<GeneralInfoService>())
			{
				LogHelper.LogError("GeneralInfoService is Stop at FormationPanel.SetGeneralList()");
				return;
			}
			
			GeneralInfoService mDataManageService = API.DataService.Get<GeneralInfoService>();
			if(mHavingGeneralHeroFilterSubPanel != null)
			{
				// The query uses the filter currently set on the toggles, so a refresh keeps what
				// the player filtered.
				List<General> generalList = mDataManageService.GetHerosByFilter(mHavingGeneralHeroFilterSubPanel.GetFilter());
				ShowGeneralAll(generalList);
			}
		}
		
		private void OnGeneralTogglesNotify(BubbleEventBase bEvent)
		{
			UIEvent oEvent = bEvent as UIEvent;
			if(oEvent == null)
			{
				return;
			}
			
			GeneralInfoService mDataManageService = API.DataService.Get<GeneralInfoService>();
			// The filter arrives as the first object of the event. If the service or the filter is
			// missing, nothing is refilled.
			GeneralInfoService.HeroFilterClass hfc = oEvent.data.GetObject(0) as GeneralInfoService.HeroFilterClass;
			if(mDataManageService != null && hfc != null)
			{
				List<General> generalList = mDataManageService.GetHerosByFilter(hfc);
				ShowGeneralAll(generalList);
				// Same timer name and delay as the one ShowGeneralAll schedules, so the strip's
				// ResetPos runs after the new cards are laid out.
				Helper.Timer.CreateNormalTimer("DelayRefreshDrag",0.01f, DelayRefreshDrag);
			}
		}
		
		// 隐藏消耗tips
		private void OnClickHideConsume()
		{
			if (mConsumeScroll != null)
			{
				mConsumeScroll.gameObject.SetActive(false);
			}
		}

		// 显示消耗tips
		private void OnClickShowConsume()
		{
			if (mConsumeScroll != null)
			{
				mConsumeScroll.gameObject.SetActive(true);
			}
		}

		//拖拽事件两个处理方法 1.创建编队不显示，2.拖拽创建编队
		private void OnGeneralDropCallBack(global::Civilization.Launch.Event.BubbleEventBase bEvent)
		{
			API.Sound.PlayUIAudio("ButtonClick");
			BubbleEvent oEvent = bEvent as BubbleEvent;
			if (null != oEvent)
			{
				//拖进去的
				DropHandler mOwnDropHandler = oEvent.data.GetObject(0) as DropHandler;
				//拖出来的.目标对象
				General general = oEvent.data.GetObject(1) as global::Civilization.GameLogic.ServerData.General;
				if (null == general || null == mOwnDropHandler)
				{
					LogHelper.LogError("General or DropHandler is NULL at FormationPanel.OnGeneralDropCallBack()");
					return;
				}

                // Drops on targets named "Drag" or "Mask" mean the card was pulled off the
                // formation, so it is handled as removing that general, not adding one.
                if (mOwnDropHandler.transform.name.Equals("Drag") || mOwnDropHandler.transform.name.Equals("Mask"))
                {
                    ChangeGeneral(general);
                    return;
                }

                // The slot number comes from the drop target's parent name, or from its
                // grandparent when the parent is "heroParent". A name that isn't a number parses
                // to 0. For example, a drop on slot "3" gives 3 and calls AddSubordinate(3,
                // general). A drop on the create panel gives 0, makes the general the lead of a
                // new army and hides the create tips.
                int nArmyIndex = API.StringHelper.IntParse(mOwnDropHandler.transform.parent.name, 0);
                if (mOwnDropHandler.transform.parent.name.Equals("heroParent"))
                {
                    nArmyIndex = API.StringHelper.IntParse(mOwnDropHandler.transform.parent.parent.name, 0);
                }
                    
				
				if (nArmyIndex > 0)
				{
					// 加入第N个武将
					AddSubordinate(nArmyIndex, general);
				}
				else
				{
					// 创建部队
					AddGeneral(general);
					//拖拽创建部队表现
					CloseCityListHanlder();
					SetCreateTips(false);
				}
			}
		}
		
		/// <summary>
		/// The create tip and the read-saved-formation button are always shown or hidden together.
		/// </summary>
		private void SetCreateTips(bool flag)
		{
			if (mCreateTips != null)
			{
				mCreateTips.SetActive(flag);
			}
			
			if (mBtnReadFormation != null)
				mBtnReadFormation.gameObject.SetActive(flag);
		}
		
		/// <summary>
		/// Replaces every list with an empty one. OnStart relies on this before filling the rows
		/// and slots.
		/// </summary>
		private void Init()
		{
			mLeftArmyInfo= new List<LeftArmyInfo>();
			mySubordinates=new List<General>();
			mArmyList=new List<ArmyInfo>();
			mFormationGeneralInfo = new List<FormationGeneralInfoShow>();
			mCityArmyList = new List<CityArmyInfo>();
		}
		
		private void OnScreenChanged(ObjectEvent oEvent)
		{
			RefreshGridPos();
		}
		
		/// <summary>
		/// With ArmyInfoService running, an idle army goes straight to ChangeGeneral(1), which
		/// still asks through a message box. A marching army only shows a notice. Any other moving
		/// state asks for confirmation, and OK dispatches DISSOLVE_ARMY through OnDissolveArmy. If
		/// the army UID isn't found, nothing happens; if the service isn't running, it falls back
		/// to ChangeGeneral(1).
		/// </summary>
		private void OnClickDissolve()
		{
			if (API.DataService.StateRunning<ArmyInfoService>())
			{
				ArmyInfoService svr = API.DataService.Get<ArmyInfoService>();
				ArmyInfo armyinfo = svr.GetArmyInfoByUID(mStrArmyID);
				if (armyinfo != null)
				{
					if (armyinfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
					{
						// 空闲军队直接解散不提示
						ChangeGeneral(1);
					}
					else if (armyinfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH)
					{
						API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFormationMsg16"), Civilization.Lanuch.SystemText.SystemType.Text, false);
					}
					else
					{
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
		/// Callback of the dissolve confirmation. It sends only the selected army UID.
		/// </summary>
		private void OnDissolveArmy(VarStore var)
		{
			var varStore = VarStore.CreateVarStore();
			varStore.AddString(mStrArmyID);
			DispatchEvent(new UIEvent(DISSOLVE_ARMY, varStore));
			
		}
		
		// 请求征兵界面
		private void OnClickConscription()
		{
			if (API.DataService.StateRunning<ArmyInfoService>())
			{
				ArmyInfoService svr = API.DataService.Get<ArmyInfoService>();
				if (svr.GetArmyDynamicStatus(mStrArmyID) == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
				{
					VarStore var = VarStore.CreateVarStore();
					var.AddString(mStrCityID);
					var.AddString(mStrArmyID);
					API.UIService.Open<RecruitPanelService>(var);
				}
				else
				{
					API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIArmyStateNotNull"), MessageBoxType.OK);
				}
			}
		}
		
		/// <summary>
		/// True only when MainCityDataService is running and returns a virtual city object.
		/// </summary>
		private bool bInnerCity()
		{
			if(API.DataService.StateRunning<MainCityDataService>() && (null != API.DataService.Get<MainCityDataService>().GetVirtualCityObject()))
				return true;
			return false;
		}
		
		/// <summary>
		/// 选中阵型
		/// </summary>
		/// <param name="bEvent">选中的阵型事件</param>
		private void OnSelectedFormation(BubbleEventBase bEvent)
		{
			// The chosen formation is the first object of the event. Its mCurIndex, set when the
			// grid was filled in GetFormationByFormationId, becomes the grid selection, and
			// RefillCells redraws the highlight.
			BubbleEvent oEvent = bEvent as BubbleEvent;
			DFormationInfo dFormation = oEvent.data.GetObject(0) as DFormationInfo;
			if(dFormation != null)
			{
                // 展现阵型
				if(mFormationShow_Create != null)
				{
					mFormationShow_Create.ShowFormationInfo(dFormation);
				}
				mGridFormation.SelectedIndex = dFormation.mCurIndex;
				mGridFormation.RefillCells();

				// Later sends (CreatArmy, AddSubordinate) take this formation's ID from here, so
				// the choice made here is the one created.
				mCurFormation = dFormation;
				API.UITools.SetRawImage(mRawImageFormation_Creat, ResourceDefine.FormationPath, dFormation.TextureName);//RawImage;
				mTextFormationTitle_Create.text = API.Text.GetUIString( mCurFormation.Name);
				mTextFormationEffect_Create.text =API.Text.GetUIString(mCurFormation.Effect);
				mTextFormationRequire_Create.text =API.Text.GetUIString(mCurFormation.Require);
				mTextFormationdesc_Create.text =API.Text.GetUIString(mCurFormation.Desc);
				mTextCreateSpeed.text = mCurFormation.Speed.ToString();
			}
        }

        private void OnClickRepatriate()
        {
            // Sends the leading integer as given, followed by the coordinates stored by OnShow and
            // the selected army UID, as a custom union message.
            VarStore varstore = VarStore.CreateVarStore();
            varstore.AddInt(9);
            varstore.AddInt(mRepatriatePosX);
            varstore.AddInt(mRepatriatePosY);
            varstore.AddString(mStrArmyID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, varstore);
        }

		private void OnClickArmyInfo(BubbleEventBase bEvent)
		{
			// The strip is refreshed first so its cards reflect the armies before a new army is
			// shown.
			RefreshGeneralList();

			BubbleEvent oEvent = bEvent as BubbleEvent;
			if (oEvent != null)
			{
				
				// Rewinds the event data so GetInt reads the row number from the start.
				oEvent.data.Position = 0;
				int nIndex = oEvent.data.GetInt();
				// Rows send 1-based numbers; mArmyList is 0-based.
				nIndex--;
				if (nIndex < 0 || nIndex >= mArmyList.Count)
				{
					return;
				}
				// Picking an army without a general jumps to the first army that has a UID but no
				// general. For example, with rows 1–2 staffed and rows 3–4 empty, tapping row 4
				// gives index 3, which is redirected to index 2, and row 3 becomes selected.
				if(string.IsNullOrEmpty(mArmyList[nIndex].generalUID))
				{
					for (int i = 0; i < mArmyList.Count; i++)
					{
						if (string.IsNullOrEmpty(mArmyList[i].generalUID) && !string.IsNullOrEmpty(mArmyList[i].strUID))
						{
							nIndex = i;
							break;
						}
					}
				}
				if(mArmyList[nIndex].strUID == null)
					return;
			    // 清空阵型中的武将
                for (int i = 0; i < mFormationGeneralInfo.Count; i++)
                {
                    if (mFormationGeneralInfo[i] != null)
                    {
                        mFormationGeneralInfo[i].ClearGeneral();
                    }
                }
				mStrArmyID = mArmyList[nIndex].strUID;
				SetArmyState(mArmyList[nIndex]);
				// The army name label shows the 1-based row number.
				mTextArmyName.text = (nIndex + 1).ToString();
				QueryArmyGeneralInfo();
				SetChooseArmy();
				
			}
		}

		/// <summary>
		/// Asks the listener for the generals of mStrArmyID. The result is rendered through the
		/// public ShowArmyGeneral.
		/// </summary>
		public void QueryArmyGeneralInfo()
		{
			VarStore varStore = VarStore.CreateVarStore();
			varStore.AddString(mStrArmyID);
			DispatchEvent(new UIEvent(QUERY_ARMYHERO, varStore));
		}
		
		private void OnClickFormationArmy(BubbleEventBase bEvent)
		{
			API.Sound.PlayUIAudio("ButtonClick");
			BubbleEvent oEvent = bEvent as BubbleEvent;
			if (oEvent == null)
			{
				LogHelper.LogError("BubbleEvent is NULL");
				return;
			}
			// Slot numbers are 1-based; anything below 1 is ignored with a warning.
			int nIndexArmy = oEvent.data.GetInt(0);
			if(nIndexArmy < 1)
			{
				// 错误的队形索引
				LogHelper.LogWarning("Index Less than 1 ");
				return;
			}
			int nIndex = GetSubordinatesByArmyIndex(nIndexArmy); // 获取武将索引
			// Tapping an empty slot raises the strip so a card can be dragged onto it. Tapping an
			// occupied slot does nothing here.
			if (nIndex == -1) // 没有武将
			{
				for (int i = 0; i < mySubordinates.Count; i++)
				{
					nIndexArmy = mySubordinates[i].nArmyIndex - 1;
				}
				SetGridPosUp();
			}
			
		}
		
		private void OnClickChangeGeneral()
		{
			// While a guide is active the mask click is ignored, so the strip stays up for the
			// guide.
			if (API.DataService.StateRunning<GuideDataService>() && API.DataService.Get<GuideDataService>().HasGuide())
			{
				
			}
			else
			{
				SetGridPosDown();
			}
			
		}

		// 弹出将领属性信息
		private void OnClickGeneralInfo(BubbleEventBase bEvent)
		{
			API.Sound.PlayUIAudio("ButtonClick");
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null)
            {
                // Sends [tapped general, 0, lead plus all subordinates], so the info view pages
                // only through this army's generals.
                General click = oEvent.data.GetObject(0) as General;
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(click);
				var.AddInt(0);
				List<General> tempGenLst = new List<General>();
				tempGenLst.Add(myGeneral);
                for (int i = 0; i < mySubordinates.Count; i++)
                {
					tempGenLst.Add(mySubordinates[i]);
                }
				var.AddObject(tempGenLst);
                DispatchEvent(new UIEvent(SHOW_HERO_INFO, var));
            }
		}
		/// <summary>
		/// First subordinate whose config id (strID) matches, or null.
		/// </summary>
		private General GetSubordinatesByConfigID(string strID)
		{
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if(mySubordinates[i].strID.Equals(strID))
				{
					return mySubordinates[i];
				}
			}
			return null;
		}
		/// <summary>
		/// First subordinate whose UID matches, or null.
		/// </summary>
		private General GetSubordinatesByConfigUID(string strUID)
		{
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if(mySubordinates[i].strUID.Equals(strUID))
				{
					return mySubordinates[i];
				}
			}
			return null;
		}
		// 通过军队位置来获取武将
		private int GetSubordinatesByArmyIndex(int nIndex)
		{
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if(mySubordinates[i].nArmyIndex == nIndex)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 获取我带入的将领 在队伍的索引
		/// </summary>
		/// <returns>The my general army index by general.</returns>
		private int GetMyGeneralArmyIndexByGeneral(General general)
		{
			if(myGeneral != null && general.strUID .Equals(myGeneral.strUID))
			{
				return 1;
			}
			
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if(mySubordinates[i].strUID .Equals(general.strUID))
				{
					return mySubordinates[i].nArmyIndex;
				}
			}
			return -1;
		}
		private void HideGeneralAll()
		{
			SetGridPosDown();
		}
		
		/// <summary>
		/// Slot 0 and each occupied subordinate slot become draggable. Widget index 0 is skipped in
		/// the loop because it was handled above. SetGridPosUp then enables dragging on all five
		/// slots anyway and shows the mask.
		/// </summary>
		private void ShowAddGeneral()
		{
            // 让5个武将阵地响应拖拽事件
            mFormationGeneralInfo[0].CanDrag(true);
            for (int i = 0; i < mySubordinates.Count; i++)
            {
                int idx = mySubordinates[i].nArmyIndex - 1;
                if (idx > 0 && idx < mFormationGeneralInfo.Count)
                {
                    mFormationGeneralInfo[idx].CanDrag(true);
                }
            }

            mObjChooseGeneralBg.gameObject.SetActive(true);
			SetGridPosUp();
		}
		
		/// <summary>
		/// Confirmation callback. The first int is the formation value passed to SendFormation.
		/// </summary>
		private void OnSureChange(VarStore var)
		{
			int nIndex = var.GetInt(0);
			SendFormation(nIndex);
		}
		
		/// <summary>
		/// Always returns true, so OnClickReadFormation always dispatches and ShowArmyGeneral
		/// always shows the read button.
		/// </summary>
		private bool bLocalFormationInfo()
		{
			return true;
		}
		
		private void OnClickReadFormation()
		{
			if(!bLocalFormationInfo())
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFormation45"), Civilization.Lanuch.SystemText.SystemType.Text, false);
				return;
			}
			
			// Only the city UID is sent. The listener opens the saved-formation view for that
			// city.
			VarStore vars=VarStore.CreateVarStore();
			vars.AddString(mStrCityID);
			DispatchEvent(new BubbleEvent(OPEN_SAVEFORMATION,vars));
		}
		private void OnClickSaveFormation()
		{
			if (mObjSaveFormation != null)
			{
				mObjSaveFormation.SetActive(true);
			}
		}
		
		private void OnSaveLocalFormation()
		{
			// Names flagged illegal by the filter manager clear the input and show an error
			// without sending.
			string name=mInputFormationName.text;
			if(API.mFilterManager.GetFilterType(name) == FilterManager.NameFilterType.Illegality)
            {
				mInputFormationName.text = string.Empty;
				API.CommonUI.ShowSystemText(API.Text.GetSysString("ErrorCode21109"), Civilization.Lanuch.SystemText.SystemType.Text, false);
				return;
            }
			// An empty name falls back to the current formation's localized name, so mCurFormation
			// must be set when the input is blank.
			if(string.IsNullOrEmpty(name))
			{
				name  = API.Text.GetUIString(mCurFormation.Name);
			}

			VarStore vars=VarStore.CreateVarStore();
			vars.AddInt(1);//设计商店是1，个人为2
			vars.AddWideStr(name);
			vars.AddString(mStrArmyID);
			// The leading 1 is the save category noted above. The server builds the formation from
			// the army UID, not from the local slots.
			Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORMATION_ARYM,vars);
			
			// The popup closes right after sending, without waiting for a reply.
			if (mObjSaveFormation != null)
			{
				mObjSaveFormation.SetActive(false);
			}
		}
		
		// 获取要保存的阵型提交给服务器的字符串
		private string GetSaveFormationString(string name)
		{
			string subordinateText = string.Empty;
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if (i < mySubordinates.Count - 1)
				{
					subordinateText += API.StringHelper.StringBuilder( mySubordinates[i].nArmyIndex,":", mySubordinates[i].strID,",");
				}
				else
				{
					subordinateText +=API.StringHelper.StringBuilder( mySubordinates[i].nArmyIndex,":", mySubordinates[i].strID);
				}
			}
			return API.StringHelper.StringBuilder(name, ",", mCurFormation.ID, ",","1:", myGeneral.strID, ",",subordinateText);
		}
		/// <summary>
		/// Matches by config id (strID), not by UID.
		/// </summary>
		private bool bHasHero(string heroId)
		{
			if(null!=mySubordinates)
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
			if (mObjSaveFormation != null)
			{
				mObjSaveFormation.SetActive(false);
			}
		}
		public void ChangeFormation(int mFormationID)
		{
			// If the ID is not in the formation config, nothing changes.
			mCurFormation = GetFormationByFormationId(mFormationID);
            // 配置里没有该编号的阵型
			if (mCurFormation != null)
			{
				// Reads myGeneral.strFormationID, so a lead must be set before this is called.
				List<DFormationInfo> OldFormations=GetFormationByFormationId(myGeneral.strFormationID);
				ShowFormationInfo();
				// A new formation drops every subordinate locally. The slots redraw with only the
				// lead, and the totals then count the lead alone.
				mySubordinates.Clear();
				ShowGeneralInfo();

				UpdateArmyInfo();
			}
            
		}
		// 显示将领信息
		private void ShowGeneralInfo()
		{
			if (myGeneral == null)
			{
				return;
			}
			
			SetGeneralInfo(0, myGeneral);

			for (int i = 1; i < 5; i++)
			{
				int idx = GetSubordinatesByArmyIndex(i + 1);
				if (idx == -1)
				{
					SetGeneralInfo(i,null);
				}
				else
				{
					SetGeneralInfo(i,mySubordinates[idx]);
				}
			}
            // With the strip down, slots must not accept drags, so dragging is switched off on all
            // five.
            if (!bGridPosUp)
            {
                for (int i = 0; i < mFormationGeneralInfo.Count; i++)
                {
                    mFormationGeneralInfo[i].CanDrag(false);
                }
            }
        }

        /// <summary>
        /// Keeps the centre formation view and the slot widget in step. A null general hides and
        /// clears the slot.
        /// </summary>
        private void SetGeneralInfo(int index, General general)
        {
			mMidFormationShow.SetGeneral(general, index);
            if (general == null)
            {
                mFormationGeneralInfo[index].SetHeroItemShow(false);
                mFormationGeneralInfo[index].ClearGeneral();
            }
            else
            {
                mFormationGeneralInfo[index].SetHeroItem(general);
                mFormationGeneralInfo[index].SetHeroItemShow(true);
            }

        }

        /// <summary>
        /// 根据索引获取武将信息（备用）
        /// </summary>
        /// <returns>The general by subordinates.</returns>
        /// <param name="strID">String identifier.</param>
        private int GetGeneralBySubordinates(string strID)
		{
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if(mySubordinates[i].strID.Equals(strID))
				{
					return i;
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Sends bFlag back with the return event, so the listener knows whether the panel was
		/// opened in the mode OnShow marks with -1.
		/// </summary>
		private void OnClickClose()
		{
			VarStore varstore = VarStore.CreateVarStore();
			varstore.AddBool(bFlag);
			DispatchEvent(new UIEvent(DragEventDefine.OnClickReturn, varstore));

		}

		/// <summary>
		/// Looks up the strip list by UID (strUID). Returns null for an empty list or no match.
		/// </summary>
		private General GetGeneralByID(string id)
		{
			if(mListGeneral == null || mListGeneral.Count < 1)
			{
				return null;
			}
			for (int i = 0; i < mListGeneral.Count; i++)
			{
				if(mListGeneral[i].strUID.Equals(id))
				{
					return mListGeneral[i];
				}
			}
			
			return null;
		}

		/// <summary>
		/// 添加武将
		/// </summary>
		/// <param name="nIndex">要添加武将的位置索引 0代表我的 从1开始</param>
		/// <param name="genera">General.</param>
		private void SendAddGeneral(int nIndex, General genera, string CityUID, DFormationInfo info=null)
		{
			if (mCityArmyList == null || mCityArmyList.Count == 0)
			{
				LogHelper.LogError("CityList Is NUll || Not City Can Creat Army !");
				return;
			}

			if (dropdown == null)
			{
				LogHelper.LogError("dropdown is Null !");
				return;
			}
			if (mCitySelectIndex < 0 || mCitySelectIndex >= mCityArmyList.Count)
			{
				LogHelper.LogError("OutRange Index !");
				return;
			}

			// 先生成武将画面，等待返回
			SetGeneralByFormation(nIndex);
			
			
			VarStore Vars = VarStore.CreateVarStore();
			Vars.AddString(mStrArmyID);
			Vars.AddInt(nIndex);
			Vars.AddString(genera.strUID);
			if(info!=null)
				Vars.AddInt(info.ID);
			
			Vars.AddString(CityUID);

			string log = API.StringHelper.StringBuilder("DragDrop===",genera.strID);
			LogHelper.Log(log);
			DispatchEvent(new UIEvent(ADD_GENERAL, Vars));
		}
		
		
		/// <summary>
		/// Syncs mStrCityID from the dropdown selection when the index is valid, then returns the
		/// city and army UIDs by ref.
		/// </summary>
		public void GetCityUIDAndArmyUID(ref string cityUID, ref string armyUID)
		{
			if (mCityArmyList != null && mCityArmyList.Count > 0
			 && mCitySelectIndex > -1 && mCitySelectIndex < mCityArmyList.Count)
			{
				mStrCityID = mCityArmyList[mCitySelectIndex].CityUID;
			}
			cityUID = mStrCityID;
			armyUID = mStrArmyID;
		}

		/// <summary>
		/// Finds the first army, within the selected city's max army count, that has a UID but no
		/// general. For example, with max 5 and armies 0–1 staffed, army 2 is returned and
		/// restArmySlot becomes 5 − 2 = 3. If none is found, armyUID and restArmySlot keep the
		/// caller's values, and a non-empty caller armyUID still becomes mStrArmyID.
		/// </summary>
		public void GetCityUIDAndEmptyArmyUID(ref string cityUID, ref string armyUID, ref int restArmySlot)
		{
			int mArmyMaxCount = 0;
			if (mCityArmyList != null && mCityArmyList.Count > 0
			 && mCitySelectIndex > -1 && mCitySelectIndex < mCityArmyList.Count && mCityArmyList[mCitySelectIndex] != null)
			{
				mStrCityID = mCityArmyList[mCitySelectIndex].CityUID;
				mArmyMaxCount = mCityArmyList[mCitySelectIndex].CityArmyMaxCount;
			}
			cityUID = mStrCityID;
			for(int i = 0; i < mArmyList.Count && i < mArmyMaxCount; i++)
			{
				if(string.IsNullOrEmpty(mArmyList[i].generalUID) && !string.IsNullOrEmpty(mArmyList[i].strUID))
				{
					armyUID = mArmyList[i].strUID;
					restArmySlot = mArmyMaxCount - i;
					break;
				}
			}
			if(!string.IsNullOrEmpty(armyUID))
				mStrArmyID = armyUID;
		}
		
		/// <summary>
		/// 拖动一个武将到一个格子上 将武将信息显示在将领信息框上
		/// </summary>
		/// <param name="nIndex">格子的索引</param>
		private void SetGeneralByFormation(int nIndex)
		{
			if(nIndex == 1)
			{
				mFormationGeneralInfo[0].SetHeroItem(myGeneral);
			}
			else
			{
				for (int i = 0; i < mySubordinates.Count; i++)
				{
					if (mySubordinates[i].nArmyIndex == nIndex)
					{
						mFormationGeneralInfo[nIndex-1].SetHeroItem(mySubordinates[i]);
						return ;
					}
				}
			}
		}
		
		/// <summary>
		/// 更换武将
		/// </summary>
		/// <param name="nIndex">N index.</param>
		private void SendChangeGeneral(int nIndex)
		{
			VarStore Vars = VarStore.CreateVarStore();
			Vars.AddString(mStrCityID);
			Vars.AddString(mStrArmyID);
			Vars.AddInt(nIndex);

			DispatchEvent(new UIEvent(CHANGE_GENERAL, Vars));
		}

		// 一键创建部队
		private void CreatArmy()
		{
			// Creating needs a lead dropped on the create panel and an empty army UID from the
			// dropdown selection.
			if (myGeneral == null)
			{
				LogHelper.LogWarning("myGeneral is NULL");
				return;
			}
			
			if(string.IsNullOrEmpty(mStrArmyID))
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFormationMsg14"), Civilization.Lanuch.SystemText.SystemType.Text, false);
				return;
			}


			
			if (mCityArmyList != null && mCityArmyList.Count > 0
			 && mCitySelectIndex > -1 && mCitySelectIndex < mCityArmyList.Count)
			{
				mStrCityID = mCityArmyList[mCitySelectIndex].CityUID;
			}
			
			
			// Creating is an add to slot 1 with the chosen formation.
			SendAddGeneral(1, myGeneral, mStrCityID, mCurFormation);
			
			
			//防止服务器没有推送
			myGeneral = null;

			// After 0.5 s the strip is re-queried, so the used general's card reflects its new
			// army.
			Helper.Timer.CreateNormalTimer("DelayUpdateGeneralList", 0.5f, DelayUpdateGeneralList);
		}


		private void DelayUpdateGeneralList(VarStore var)
		{
			RefreshGeneralList();
		}

		/// <summary>
		/// 显示阵型信息
		/// </summary>
		private void ShowFormationInfo()
		{
			// The show-panel labels need both a lead and a formation; with either missing they
			// keep their old text.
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
			mTextFormationEffect.text =API.Text.GetUIString(mCurFormation.Effect);
			mTextFormationRequire.text =API.Text.GetUIString(mCurFormation.Require);
			mMidFormationShow.ShowFormationInfo(mCurFormation);

			// Only slots that the formation defines in Arrays get a soldier icon and station name.
			// An empty soldier type uses "default"; otherwise the icon key is "SoldierType_" plus
			// the type.
			for (int i = 0; i < 5; i++)
			{
				if(mCurFormation.Arrays.Length>i)
				{
					if(string.IsNullOrEmpty(mCurFormation.Arrays[i].SoldierType))
					{
						mFormationGeneralInfo[i].SetImageSoldier("default");
					}
					else
					{
						mFormationGeneralInfo[i].SetImageSoldier(API.StringHelper.StringBuilder("SoldierType_",mCurFormation.Arrays[i].SoldierType));
					}
                    
					mFormationGeneralInfo[i]. SetmTextSoldierPosName(API.Text.GetUIString(mCurFormation.Arrays[i].StationName));
				}
			}
		}

		// 更新编队信息
		//攻速移速保持 队伍里面最块
		private void UpdateArmyInfo()
		{ 
			GetSumTroops();
			
			if(mCurFormation!=null)
			{
				mTextSpeed.text = mCurFormation.Speed.ToString();
			}
			
			if(mTextSiegeNum != null)
			{
				mTextSiegeNum.text = GetSiegeNum();
			}
		}
		
		//获得编队紧急集结点数量
		private string GetSiegeNum()
		{
			int SiegeNum = 0;
			if(myGeneral != null)
			{
				       SiegeNum = (int)Math.Ceiling(myGeneral.SiegeRatio*myGeneral.nCurSoldiers);
			}
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				       SiegeNum = (int)Math.Ceiling(mySubordinates[i].nCurSoldiers * mySubordinates[i].SiegeRatio)+SiegeNum;
			}
			if(SiegeNum == 0)
			{
				       SiegeNum = 1;
			}
			return SiegeNum.ToString();
		}

        private void ShowConsume()
        {
            
        }

        // 获取军队兵力与总兵量
		private DictionaryEx<int,int> GetSumConsumeFood()
		{
            DictionaryEx<int, int> result = new DictionaryEx<int, int>();
			if(null==mSoldierSubTypelvSer)
			{
				return result;
			}
			if(null==myGeneral)
				return result;
			SoldierLvTypeInfo myConsumeConfig=mSoldierSubTypelvSer.GetSoldierInfoByType(myGeneral.nSoldierLvType);
			for (int i = 0; i < myConsumeConfig.SoldierConsume.Count; i++)
			{
				int id=myConsumeConfig.SoldierConsume[i].ItemName;
				int nConsume=Mathf.CeilToInt(myGeneral.nCurSoldiers *myConsumeConfig.SoldierConsume[i].ItemVaule*0.01f);
				if(nConsume == 0)
					continue;
                if(result.ContainsKey(id))
                {
                    result[id] =result[id]+ nConsume;
                }
                else
                {
                    result.Add(id, nConsume);
                }
				
            }
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				SoldierLvTypeInfo soldierInfo=mSoldierSubTypelvSer.GetSoldierInfoByType(mySubordinates[i].nSoldierLvType);
				
				for (int j = 0; j < soldierInfo.SoldierConsume.Count; j++)
				{
					int id=soldierInfo.SoldierConsume[j].ItemName;
					int nConsume=Mathf.CeilToInt(mySubordinates[i].nCurSoldiers*soldierInfo.SoldierConsume[j].ItemVaule*0.01f);
					if(nConsume == 0)
						continue;

                    
                    if (result.ContainsKey(id))
                    {
                        result[id] = result[id] + nConsume;
                    }
                    else
                    {
                        result.Add(id, nConsume);
                    }
                }
			}
			return result;//Dictionary<int,int>
		}

		/// <summary>
		/// Totals current and max soldiers over the lead and subordinates, while each slot widget
		/// shows its own pair. For example, a lead at 800/1000 and a subordinate at 500/500 give
		/// 1300/1500 and a slider at about 0.87. With no lead, nothing updates.
		/// </summary>
		private void GetSumTroops()
		{
			int nTroops;
			int nMaxTroops=0;
			if(myGeneral == null)
			{
				return;
			}
			nTroops = myGeneral.nCurSoldiers;
			nMaxTroops = myGeneral.nMaxSoldiers;
			
			mFormationGeneralInfo[0].SetTroops(nTroops, nMaxTroops);
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				nTroops += mySubordinates[i].nCurSoldiers;
				nMaxTroops += mySubordinates[i].nMaxSoldiers;
				
				int idx = mySubordinates[i].nArmyIndex - 1;
				// Subordinates whose nArmyIndex has no widget still count toward the totals but
				// get no slot display.
				if (idx >= 0 && idx < mFormationGeneralInfo.Count)
				{
					mFormationGeneralInfo[idx].SetTroops(mySubordinates[i].nCurSoldiers, mySubordinates[i].nMaxSoldiers);
				}
			}

			if (mTextTroops != null)
			{
				mTextTroops.text = API.Text.GetUIString("UIFacility3", nTroops, nMaxTroops);
			}
			// A zero max would divide by zero, so the slider keeps its old value then.
			if (mSliderTroops != null && nMaxTroops != 0)
			{
				mSliderTroops.value = (float)nTroops / nMaxTroops;
			}
			// Recruiting is disabled once current ≥ max, which also holds when both totals are 0.
			if (nTroops >= nMaxTroops)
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
		/// 下到隐藏位置
		/// </summary>
		private void SetGridPosDown()
		{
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
				TweenTransform mtween = mObjShowFormationArmy.GetComponent<TweenTransform>();
				if (mtween != null)
				{
					mtween.PlayReverse();
				}
			}

			if(mFormationGeneralInfo!=null)
			{
				for (int i = 0; i < mFormationGeneralInfo.Count; i++)
				{
					mFormationGeneralInfo[i].CanDrag(false);
				}
			}
			
			mObjChooseGeneralHide.gameObject.SetActive(false);
		}
		
		private void OnHideGeneralHideBtn(VarStore varStore)
		{
			if (mObjChooseGeneralHide != null)
			{
				mObjChooseGeneralHide.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// 上到展示位置
		/// </summary>
		private void SetGridPosUp()
		{
			bGridPosUp = true;

            if (mObjChooseGeneralBg != null)
            {
                mObjChooseGeneralBg.gameObject.SetActive(true);
            }
            if (mGridTween != null)
            {
                mGridTween.enabled = true;
                mGridTween.PlayForward();
            }

            TweenTransform mtween = mObjShowFormationArmy.GetComponent<TweenTransform>();
            if (mtween != null)
            {
                mtween.enabled = true;
                mtween.PlayForward();
            }
            if(mObjChooseGeneralHide != null)
				mObjChooseGeneralHide.gameObject.SetActive(true);
            // 让5个武将阵地响应拖拽事件
            for (int i = 0; i < mFormationGeneralInfo.Count; i++)
            {
                mFormationGeneralInfo[i].CanDrag(true);
            }
        }
		
		/// <summary>
		/// Replays the current state, so after a screen change the strip and formation settle where
		/// bGridPosUp says.
		/// </summary>
		private void RefreshGridPos()
		{
			if (bGridPosUp)
			{
				SetGridPosUp();
			}
			else
			{
				SetGridPosDown();
			}
		}
		
		/// <summary>
		/// 将武将创建到第一个位置
		/// </summary>
		private void AddGeneral(General general)
		{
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
		
		/// <summary>
		/// Instantiates a copy of item under parent at the item's local position, with unit scale,
		/// and activates it. A null instance is ignored.
		/// </summary>
		private void CreatStarItem(GameObject item,Transform parent)
		{
			GameObject obj = Helper.Asset.Instantiate(item.gameObject) as GameObject;
			if(obj==null)
				return;

			obj.transform.SetParent(parent);
			obj.transform.localScale=Vector3.one;
			obj.transform.localPosition=item.transform.localPosition;
			obj.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// 显示阵型下的文字描述
		/// </summary>
		/// <param name="strFromationID"></param>
		private void ShowFormationDesc(string strFromationID)
		{
            
			List<DFormationInfo> dFormationArray = GetFormationByFormationId(strFromationID); // 真正的阵型，左侧的随机数在选择阵型时由服务器返回
			mGridFormation.SelectedIndex = 0;
			mGridFormation.SetObjectsToFill(new System.Collections.ArrayList(dFormationArray));
			mGridFormation.RefreshCells();
			
			if (dFormationArray.Count > 0)
			{
				mCurFormation = dFormationArray[0];
			}
			if (mFormationShow_Create != null)
			{
				mFormationShow_Create.ShowFormationInfo(mCurFormation);
			}
			mTextFormationTitle_Create.text = API.Text.GetUIString(mCurFormation.Name);
			mTextFormationEffect_Create.text =API.Text.GetUIString(mCurFormation.Effect);
			mTextFormationRequire_Create.text =API.Text.GetUIString(mCurFormation.Require);
			mTextFormationdesc_Create.text =API.Text.GetUIString(mCurFormation.Desc);
			mTextCreateSpeed.text = mCurFormation.Speed.ToString();
		}
		/// <summary>
		/// For slot 1, a General passed as the second item is kept in mReMyGeneral so
		/// ChangeGeneral(List) can restore it as lead. The change is then requested for that slot.
		/// </summary>
		private void OnSureDismissOneArmy(VarStore var)
		{
			int idx = var.GetInt(0);
			if(idx == 1)
			{
				mReMyGeneral = var.GetObject(1) as General;
			}
			SendChangeGeneral(idx);
		}
		/// <summary>
		/// Asks for the lead (slot 1) to be removed from every idle army in mArmyList. Moving
		/// armies are skipped, and a null entry stops the loop.
		/// </summary>
		private void OnSureDismissAllArmy(VarStore var)
		{
			if(null!=mArmyList)
			{
				ArmyInfo mArmyInfo=null;
				for (int i = 0; i < mArmyList.Count; i++)
				{
					mArmyInfo=mArmyList[i];
					if(null==mArmyInfo)
					{
						return ;
					}
					if(mArmyInfo.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
						continue;
					VarStore vars=VarStore.CreateVarStore();
					vars.AddString(mStrCityID);
					vars.AddString(mArmyList[i].strUID);
					vars.AddInt(1);
					DispatchEvent(new UIEvent(CHANGE_GENERAL, vars));
				}
			}
		}
		
		/// <summary>
		/// 给我的队伍添加武将
		/// </summary>
		/// <param name="nIndexdrop">N index.把武将拖到了哪个格子</param>
		/// <param name="general">要添加的武将id.</param>
		private void AddSubordinate(int nIndexdrop,General general)
		{
			if(general == null)
			{
				LogHelper.LogWarning("FormationPanel::AddSubordinate general is null.");
				return;
			}
			
			//添加武将
			SendAddGeneral(nIndexdrop, general, mStrCityID, mCurFormation);
			return;
		}

		

		/// <summary>
		/// 改变格子中的武将
		/// </summary>
		/// <param name="list"></param>
		public void ChangeGeneral(List<string> list)
		{
			if(list == null || list.Count<1)
			{
				return;
			}
            for (int i = 0; i < list.Count; i++)
            {
                if (myGeneral != null && list[i].Equals(myGeneral.strUID))
                {
                    mobjCreatPanel.SetActive(true);
                    mobjShowPanel.SetActive(false);
                    mobjGeneralInfo.SetActive(false);
                    SetCreateTips(true);
                    mHeroItemCreat.gameObject.SetActive(false);
                    mObjChooseGeneralBg.gameObject.SetActive(false);
                    mySubordinates.Clear();

                    if (mReMyGeneral != null)
                    {
                        AddGeneral(mReMyGeneral);
                        mReMyGeneral=null;
                    }
                    else
                    {
                        mCurFormation = null;
                    }
                    SetGridPosUp();
                    return;
                }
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
        /// <summary>
        /// The dragged general is the second item of the event and is handled like a removal of
        /// that general.
        /// </summary>
        private void ChangeGeneral(BubbleEventBase bEvent)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            BubbleEvent oEvent = bEvent as BubbleEvent;

            if (oEvent != null)
            {
                int nIndex = oEvent.data.GetInt(0);
                General general = oEvent.data.GetObject(1) as General;
                if (general != null)
                {
                    ChangeGeneral(general);
                }
            }
        }

        /// <summary>
        /// Turns the general into its slot number through GetMyGeneralArmyIndexByGeneral, then
        /// applies the slot-based change.
        /// </summary>
        private void ChangeGeneral(General general)
        {
            if (general == null)
            {
                return;
            }
            int idx = GetMyGeneralArmyIndexByGeneral(general);
            ChangeGeneral(idx);
        }
		/// <summary>
		/// 复杂的换将逻辑
		/// </summary>
		/// <param name="nArmyIndex"></param>
		private void ChangeGeneral(int nArmyIndex)
		{
			if(!mobjShowPanel.activeSelf)
			{
				mobjGeneralInfo.SetActive(false);
				mHeroItemCreat.gameObject.SetActive(false);
				SetCreateTips(true);
				return;
			}
			
			
			// 换主将
			if (myGeneral != null&&nArmyIndex==1)
			{
				
				// 解散部队
				VarStore var = VarStore.CreateVarStore();
				var.AddInt(1);
				string str=string.Empty;
				
				if(!GetMyGeneralPos())
				{
					str = API.Text.GetUIString("UIFormationMsg18");
                    API.CommonUI.ShowMsgBox(str, MessageBoxType.OK_CANCEL, OnSureDismissOneArmy, var, OnCancelChangeGeneral);
				}
				else
				{
					str = API.Text.GetUIString("UIFormationMsg7");
                    API.CommonUI.ShowMsgBox(str, MessageBoxType.OK_CANCEL, OnSureDismissOneArmy, var, OnSureDismissAllArmy, null, API.Text.GetUIString("UI_DismissOne"), API.Text.GetUIString("UI_DismissAll"));
                }
			}
			else
			{
				int nIndex = GetSubordinatesByArmyIndex(nArmyIndex);
				if (nIndex > -1)
				{
					// 更换武将消息
					SendChangeGeneral(nArmyIndex);
				}
			}
		}
		
		
		
		
		/// <summary>
		/// 暂时判断城市id是都存在
		/// </summary>
		/// <returns><c>true</c>, if my general position was gott, <c>false</c> otherwise.</returns>
		private bool GetMyGeneralPos()
		{
			if ((myGeneral != null)&&API.DataService.StateRunning<CityInfoService>())
			{
				return API.DataService.Get<CityInfoService>().GetCityByUID(mStrCityID) !=null;
			}
			
			return false;
		}
		
		
		/// <summary>
		/// 返回
		/// </summary>
		/// <param name="var"></param>
		private void OnCancelChangeGeneral(VarStore var)
		{
			// 改变武将显示
			mFormationGeneralInfo[0].SetHeroItem(myGeneral);
		}
		
		
		/// <summary>
		/// 显示所有将领信息
		/// </summary>
		/// <param name="list"></param>
		public void ShowGeneralAll(List<General> list)
		{
			if (list == null || mHavingGeneralHeroFilterSubPanel == null)
			{
				return;
			}
			List<GeneralInfoService.General_State_Filter> typeFilters = mHavingGeneralHeroFilterSubPanel.GetFilterType(false);
			if(typeFilters != null && typeFilters.Contains(GeneralInfoService.General_State_Filter.NOARMY))
			{
				list.Sort(HeroManager.Instance.SortHeroByHealth);
			}
			else
			{
				list.Sort(HeroManager.Instance.SortHeroColorLv);
			}
			mListGeneral = list;
			cHorizontalCardLayoutGroup.ClearCells();
			cHorizontalCardLayoutGroup.SetObjectsToFill(new System.Collections.ArrayList(list));
			cHorizontalCardLayoutGroup.RefreshCells();

			Helper.Timer.CreateNormalTimer("DelayRefreshDrag",0.01f, DelayRefreshDrag);
		}

		private void DelayRefreshDrag(VarStore v)
		{
			cHorizontalCardLayoutGroup.ResetPos();
		}
		
		/// <summary>
		/// 登录用
		/// 外部刷新武将信息（只刷新一个武将）
		/// </summary>
		/// <returns><c>true</c>, if single general was frehed, <c>false</c> otherwise.</returns>
		/// <param name="gen">Gen.</param>
		public bool FreshSingleGeneral(General gen)
		{
			if (gen == null)
			{
				return false;
			}
			System.Collections.ArrayList dataList  = cHorizontalCardLayoutGroup.ObjectData;
			if(dataList != null)
			{
				for(int i = 0; i < dataList.Count; ++i)
				{
					General tmpGen = dataList[i] as General;
					if (tmpGen != null && tmpGen.strUID == gen.strUID)
					{
						if(cHorizontalCardLayoutGroup.FreshSingleItem(gen, i))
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
		/// The incoming object replaces the old one, both in the formation and in mListGeneral. If
		/// the single-card redraw fails, the whole strip is re-queried. A general absent from
		/// mListGeneral updates only the formation.
		/// </summary>
		public void UpdateGeneralAllItem(General general)
		{
            // 前台用到后台下发给这个武将的数据 那么是两边有明显不同的地方 对象也不是同一个了  
            //把队伍中的对象替换掉
            SetGeneralWithFormation(general);
            for (int i = 0; i < mListGeneral.Count; i++)
			{
				if (mListGeneral[i].strUID.Equals(general.strUID))
				{
					mListGeneral[i] = general;
					// 只刷新该部分
					if(!FreshSingleGeneral(mListGeneral[i]))
					{
						RefreshGeneralList();
					}
					break;
				}
			}
		}
		/// <summary>
		/// Swaps in the new object wherever its UID sits in the army. A subordinate keeps its
		/// stored slot: the old nArmyIndex is copied onto the new object, and the incoming object's
		/// own index is range-checked before that.
		/// </summary>
		private void SetGeneralWithFormation(General general)
		{
			if(general == null)
			{
				return ;
			}
			if(myGeneral!=null&&myGeneral.strUID.Equals(general.strUID))
			{
				myGeneral = general;
				mFormationGeneralInfo[0].SetHeroItem(general);
            }
			for (int i = 0; i < mySubordinates.Count; i++)
			{
				if (mySubordinates[i].strUID.Equals(general.strUID) && general.nArmyIndex-1>=0 && general.nArmyIndex-1<mFormationGeneralInfo.Count)
				{
					general.nArmyIndex=mySubordinates[i].nArmyIndex;
					mFormationGeneralInfo[general.nArmyIndex-1].SetHeroItem(general);
					mySubordinates[i]=general;
  				}
				
			}
			UpdateArmyInfo();
		}
		
		/// <summary>
		/// 刷新左边队伍信息显示
		/// </summary>
		/// <param name="info"></param>
		public void UpdateArmyInfoLeft(ArmyInfo info)
		{
			int nI=0;
			for (int i = 0; i < mArmyList.Count; i++)
			{
				if(mArmyList[i].strUID.Equals(info.strUID))
				{
					nI=i;
					mArmyList[i]=info;
					if(info.strUID.Equals(mStrArmyID))
					{
						SetArmyState(info);
					}
					break;
				}
			}
		if (info.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
			{
				mLeftArmyInfo[nI].SetText(API.Text.GetUIString("ArmyDynamicStatus" + (int)info.GetMoveStatus()));
			}
			else if (info.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
			{
				mLeftArmyInfo[nI].SetText(API.Text.GetUIString("ArmyStaticStatus" + (int)info.Status));
			}
			else
			{
				mLeftArmyInfo[nI].SetText(string.Empty);
			}
			if(info.Status == ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT && info.ArmyHurtTime > API.GameTime.GetServerTimestamp)
			{
				mLeftArmyInfo[nI].SetHurtPercentState((info.ArmyHurtTime - API.GameTime.GetServerTimestamp)/300.0f);
			}
			else
			{
				mLeftArmyInfo[nI].SetHurtPercentState(0.0f);
			}
            // The row image uses the general's config id. Without a general UID the row shows
            // empty.
            if (!string.IsNullOrEmpty(info.generalUID))
			{
				if (API.DataService.StateRunning<GeneralInfoService>())
				{
					General general = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(info.generalUID);
					mLeftArmyInfo[nI].SetImage(general.strID);
				}
			}
			else
			{
				mLeftArmyInfo[nI].SetEmpty();
			}
		}

		/// <summary>
		/// 添加队伍
		/// </summary>
		/// <param name="list"></param>
		public void AddArmyInfoAll(List<ArmyInfo> list)
        {
            if (list.Count == 0)
            {
                return;
            }
			mArmyList = list;
			for (int i = 0; i < mLeftArmyInfo.Count; i++)
			{
				if (i < list.Count)
				{
					mLeftArmyInfo[i].Active = true;
					UpdateArmyInfoLeft(list[i]);
					if (mStrArmyID.Equals(list[i].strUID))
					{
						SetArmyState(list[i]);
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
		/// 更新编队状态计时器触发函数
		/// </summary>
		/// <param name="var"></param>
		private void UpdateArmyStateTimer(VarStore var)
		{
			if (mArmyList != null && mLeftArmyInfo != null)
			{
				for (int i = 0; i < mLeftArmyInfo.Count && i < mArmyList.Count; i++)
				{
					UpdateArmyInfoLeft(mArmyList[i]);
				}
			}

		}
		
		/// <summary>
		/// Same precedence as the row text, except that an army with no status shows the
		/// "ArmyDynamicStatus0" string instead of empty.
		/// </summary>
		private void SetArmyState(ArmyInfo info)
		{
			if (info.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
			{
				mTextArmyState.text = API.Text.GetUIString("ArmyDynamicStatus" + (int)info.GetMoveStatus());
			}
			else if (info.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
			{
				mTextArmyState.text = API.Text.GetUIString("ArmyStaticStatus" + (int)info.Status);
			}
			else
			{
				mTextArmyState.text = API.Text.GetUIString("ArmyDynamicStatus0");
			}
		}
		
		/// <summary>
		/// 显示指定队伍将领信息
		/// </summary>
		/// <param name="nFormation"></param>
		/// <param name="list"></param>
		/// <param name="ArmyPos"></param>
		public void ShowArmyGeneral(int nFormation, List<General> list, int ArmyPos)
        {
            if (list == null || list.Count == 0)
            {
				if(mTextArmyState != null)
				{
					mTextArmyState.text =  API.Text.GetUIString("UIFormation9");
					// 空
				}
				if(mobjCreatPanel != null)
				{
					mobjCreatPanel.SetActive(true);
				}
				if(mobjShowPanel != null)
				{
					mobjShowPanel.SetActive(false);
				}
				if(mobjGeneralInfo != null)
				{
					mobjGeneralInfo.SetActive(false);
				}
				if(mHeroItemCreat != null)
				{
					mHeroItemCreat.gameObject.SetActive(false);
				}
				SetGridPosUp();

                if (bLocalFormationInfo())
				{
					mBtnReadFormation.gameObject.SetActive(true);
				}
				else
				{
					mBtnReadFormation.gameObject.SetActive(false);
				}


                return;
            }
            
			if (list.Count > 0)
			{
				if (mobjCreatPanel.activeSelf || !mobjShowPanel.activeSelf)
				{
					if(mobjCreatPanel != null)
					{
						mobjCreatPanel.SetActive(false);
					}
					if(mobjShowPanel != null)
					{
						mobjShowPanel.SetActive(true);
					}
					ShowCityName(ArmyPos, list[0]);
					SetGridPosDown();
				}
			}

            // A lone lead with the strip down forces the lowered state again.
            if (list.Count == 1 && !bGridPosUp)
            {
                SetGridPosDown();
            }
            // 清空我的队伍信息
            if (mySubordinates != null)
            {
				mySubordinates.Clear();
				for (int i = 0; i < list.Count; i++)
				{
					// nArmyIndex 1 gives −1 here and marks the lead; every other general becomes a
					// subordinate stamped with the selected army UID.
					int nIndex = list[i].nArmyIndex - 2; //所有将领都存储在list中了。包括
					if (nIndex == -1)
					{
						myGeneral = list[i];
					}
					else
					{
                        General g = list[i];
                        g.strArmyID = mStrArmyID;
						mySubordinates.Add(g);
					}
				}
            }
			
			if(mFormationSer != null)
			{
				// The formation comes from the server's numeric id. An unknown id leaves
				// mCurFormation null, so ShowFormationInfo then keeps the old labels.
				mCurFormation = mFormationSer.GetFormationById(nFormation);
			}
			ShowGeneralInfo(); // 显示将领信息
			ShowFormationInfo(); // 显示阵型信息
			UpdateArmyInfo(); // 显示更新
		}
		
		/// <summary>
		/// The VarStore is read in this order: city UID, army UID, mode int, then two coordinate
		/// ints only when the mode is −1, and finally the List&lt;CityArmyInfo&gt;. Mode −1 sets
		/// bFlag and hides the add-general and save buttons; any other mode shows them.
		/// </summary>
		public override void OnShow(VarStore varStore)
		{

			
            varStore.Position = 0;
            mStrCityID = varStore.GetString();
            mStrArmyID = varStore.GetString();
			mCityArmyList.Clear();
			int idx= varStore.GetInt();
            if(idx==-1)
            {
				bFlag = true;
				mRepatriatePosX = varStore.GetInt();
				mRepatriatePosY = varStore.GetInt();
				mbtnAddGeneral.gameObject.SetActive(false);
				mbtnConscription.gameObject.SetActive(true);
				this.mbtnFormationSave.gameObject.SetActive(false);
            }
            else
            {
				bFlag = false;
				mbtnAddGeneral.gameObject.SetActive(true);
				mbtnConscription.gameObject.SetActive(true);
				mbtnFormationSave.gameObject.SetActive(true);
            }

			mTextCityName.text = API.Text.GetUIString("UIRedeployName",API.Role.Name);

			
			List<CityArmyInfo> cityInfo = varStore.GetObject() as List<CityArmyInfo>;

            // The city list must be set before base.OnShow and the count query, because the
            // dropdown selection is chosen from it.
            FreshCityArmyInfo(cityInfo);

			base.OnShow(varStore);

			QueryCityArmyCount();
            
			ShowCityName();

		}
		
		/// <summary>
		/// Picks the dropdown city. If mStrCityID is set, the last city with that UID wins;
		/// otherwise the last main city with armies left wins. If neither matches and there are
		/// several cities, it searches again for the UID or the first non-main city with armies
		/// left, and a single city falls back to index 0. For example, with no UID and cities [main
		/// with 0 left, B with 2, C with 1], B (index 1) is picked. With no pick, it warns and
		/// leaves the list unfilled.
		/// </summary>
		public void FreshCityArmyInfo(List<CityArmyInfo> armyInfoList)
		{
			mCityArmyList = armyInfoList;
			if (mCityArmyList != null && mCityArmyList.Count > 0)
			{
				List<string> Strs = new List<string>();
				int idx = -1;
				CityArmyInfo cityInfo = null;
				for (int i = 0; i < mCityArmyList.Count; i++)
				{
					cityInfo = mCityArmyList[i];
					if(null != cityInfo)
					{
						if (!string.IsNullOrEmpty(mStrCityID))
						{
							if (cityInfo.CityUID.Equals(mStrCityID))
							{
								idx = i;
							}
						}
						else
						{
							if (cityInfo.IsMainCity && cityInfo.LeftArmyCount > 0)
							{
								idx = i;
							}
						}
						Strs.Add(cityInfo.DropDownInfo);
					}
				}
				if (idx == -1)
				{
					if (mCityArmyList.Count > 1)
					{
						for (int i = 0; i < mCityArmyList.Count; i++)
						{
							cityInfo = mCityArmyList[i];
							if (cityInfo != null)
							{
								if (!string.IsNullOrEmpty(mStrCityID))
								{
									if (cityInfo.CityUID.Equals(mStrCityID))
									{
										idx = i;
										break;
									}
								}
								else
								{
									if (!cityInfo.IsMainCity && cityInfo.LeftArmyCount > 0)
									{
										idx = i;
										break;
									}
								}
							}
						}
					}
					else
					{
						idx = 0;
					}
				}


				// Army row locks follow the max army count of the city whose UID equals
				// mStrCityID, not the picked index.
				for(int i = 0; i < mCityArmyList.Count; i++)
				{
					if(mCityArmyList[i].CityUID.Equals(mStrCityID))
					{
						SetArmyMax(mCityArmyList[i].CityArmyMaxCount);
					}
				}
				
				if (dropdown != null)
				{
					if (idx == -1)
					{
						LogHelper.LogWarning("All City Army Is Full");
						return;
					}
					mCitySelectIndex = idx;
					mCityArmyList[mCitySelectIndex].bSelect = true;

					CityloopVerticalScroll.ClearCells();
					if(mCityArmyList != null)
					    CityloopVerticalScroll.SetObjectsToFill(new System.Collections.ArrayList(mCityArmyList));
					CityloopVerticalScroll.RefillCells();
					CityName.text= mCityArmyList[mCitySelectIndex] .CityName;
				}
			}
		}

		/// <summary>
		/// Asks the listener for the cities' soldier counts; the event carries no data.
		/// </summary>
		private void QueryCityArmyCount()
		{
			DispatchEvent(new UIEvent(QUERY_CITY_COUNT, null));
		}

		/// <summary>
		/// 设置选中队形背景
		/// </summary>
		private void SetChooseArmy()
		{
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
		/// Active rows below nMaxAmount get SetLock(true), later active rows get SetLock(false),
		/// and hidden rows are skipped. For example, with a max of 3, rows 0–2 get true and rows 3+
		/// get false.
		/// </summary>
		public void SetArmyMax(int nMaxAmount)
		{
			for (int i = 0; i < mLeftArmyInfo.Count; i++)
			{
				if(!mLeftArmyInfo[i].Active)
					continue;
				if (i < nMaxAmount)
				{
					mLeftArmyInfo[i].SetLock(true);
				}
				else
				{
					mLeftArmyInfo[i].SetLock(false);
				}
			}
		}

		/// <summary>
		/// 显示阵型左侧城市名描述
		/// </summary>
		private void ShowCityName()
		{
			if (mTextShowName == null)
				return;
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(mStrArmyID);
                if (armyInfo != null)
                {
                    switch (armyInfo.ArmyPos)
                    {
                        case ARMY_POS.CITY_PRESIDENT:
                            CityInfoService cityService = API.DataService.Get<CityInfoService>();
                            if (null != cityService)
                            {
                                City city = cityService.GetCityByUID(mStrCityID);
                                if (city != null)
                                {
                                    mTextShowName.text = API.Text.GetUIString("UIFormation39", "DrillGround", armyInfo.strPosCityName);
                                }
                            }
                            break;
                        case ARMY_POS.GUILD_BARRACKS:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "UIRedeploy34", armyInfo.strPosCityName);
                            break;
                        case ARMY_POS.GUILD_FORT:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "GuildBuilding_121", armyInfo.strPosCityName);
                            break;
                    }
                }
            }
        }

		/// <summary>
		/// Same titles chosen from a numeric position: 1 uses the dropdown city's name, 3 the
		/// barracks key and 2 the fort key. Other values leave the title unchanged.
		/// mCitySelectIndex must be valid for case 1.
		/// </summary>
		private void ShowCityName(int ArmPos, General general)
		{
			if (mTextShowName == null)
				return;
			if (API.DataService.StateRunning<ArmyInfoService>())
			{
                ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(mStrArmyID);
                if (armyInfo != null)
                {
                    switch(ArmPos)
                    {
                        case 1:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "DrillGround", mCityArmyList[mCitySelectIndex].CityName);
                            break;
                        case 3:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "UIRedeploy34", armyInfo.strPosCityName);
                            break;
                        case 2:
                            mTextShowName.text = API.Text.GetUIString("UIFormation39", "GuildBuilding_121", armyInfo.strPosCityName);
                            break;
                    }
                }
            }
		}

        /// <summary>
        /// Sends the formation value as the only item of CHANGE_FORMATION.
        /// </summary>
        private void SendFormation(int p)
		{
			VarStore var = VarStore.CreateVarStore();
			var.AddInt(p);
			DispatchEvent(new UIEvent(CHANGE_FORMATION, var));
		}
		
		/// <summary>
		/// Splits the comma list, dropping empty entries, and looks up each id (non-numbers parse
		/// to 0). Each formation gets mCurIndex equal to its list position so the grid can select
		/// it. The search stops at the first unknown id and keeps what was found. For example,
		/// "3,7" gives two entries with indices 0 and 1, and "3,99,7" with 99 unknown gives only
		/// [3].
		/// </summary>
		private List<DFormationInfo> GetFormationByFormationId(string strFormationId)
		{
			List<DFormationInfo> formationIDs = new List<DFormationInfo>();
            string[] strList = API.StringHelper.Split(strFormationId,',',System.StringSplitOptions.RemoveEmptyEntries);
			if(strList.Length ==1&& string.IsNullOrEmpty(strList[0]))
			{
				return null;
			}
			for (int i = 0; i < strList.Length; i++)
			{
                DFormationInfo dFormation = GetFormationByFormationId(API.StringHelper.IntParse(strList[i],0));
                if (dFormation == null)
                {
                    LogHelper.LogError("Not Find FormationInfo ID " + strList[i] + "  at FormationPanel.GetFormationByFormationId");
                    break;
                }
                else
                {
                    dFormation.mCurIndex = i;
                    formationIDs.Add(dFormation);
                }
            }
			return formationIDs;
		}
		
		/// <summary>
		/// Returns null only when no serializer is available; otherwise it returns whatever the
		/// serializer's lookup gives.
		/// </summary>
		private DFormationInfo GetFormationByFormationId(int nId)
		{
			if (mFormationSer != null)
			{
				return mFormationSer.GetFormationById(nId);
			}

			return null;
		}


        // 初始化数据
        public void Init(SoldierSubTypeLvSerializer solderSer,int WearyValue,int nHeroNum,GameObject hero)
		{
			nWearyValue=WearyValue;//征兵疲劳度。
			mnFormationHeroNum=nHeroNum;
			mObjHeroItem=hero;
			mSoldierSubTypelvSer=solderSer;
			SetHeroItem();
		
		}

		/// <summary>
		/// Every slot gets the hero prefab. One copy is instantiated under the create-panel parent
		/// with its local transform reset, kept hidden, and given a HeroItem component that is
		/// initialised with null.
		/// </summary>
		private void SetHeroItem()
		{
			// 左下角的那5个武将赋值
			if (mFormationGeneralInfo != null)
			{
				for (int i = 0; i < mFormationGeneralInfo.Count; i++)
				{
					mFormationGeneralInfo[i].InitHeroItem(mObjHeroItem);
				}
			}
			
			// 创建编队界面的武将赋值
			if (mHeroItemParentCreat != null)
			{
				GameObject obj = GameObject.Instantiate(mObjHeroItem);
				obj.transform.SetParent(mHeroItemParentCreat);
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.SetActive(false);
				mHeroItemCreat = obj.GetComponent<HeroItem>();
				if (mHeroItemCreat == null)
				{
					mHeroItemCreat = obj.AddComponent<HeroItem>();
					mHeroItemCreat.Init(null);
				}
				else
				{
					mHeroItemCreat.Init(null);
				}
			}
		}
		
		/// <summary>
		/// 界面隐藏
		/// </summary>
		public override void OnHide()
		{
			base.OnHide();
		}

        /// <summary>
        /// Undoes OnStart's registrations: the screen and click events, the timer, button
        /// listeners, the row and slot widgets, and the drag handlers. It drops references and then
        /// asks the army panel to refresh if it is running.
        /// </summary>
        public override void OnDestroy()
        {
			API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
			
			if (Helper.Timer.IsHaveTimer(mUpdateArmyStateTimer))
				Helper.Timer.DestroyTimer(mUpdateArmyStateTimer);
			
			if (mRawImageFormation != null)
			{
				if (mRawImageFormation.texture != null)
					mRawImageFormation.texture = null;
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
			if (mbtnFormationSave != null)
			{
				mbtnFormationSave.onClick.RemoveListener(OnClickSaveFormation);
				mbtnFormationSave = null;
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
			if (mBtnReadFormation != null)
			{
				mBtnReadFormation.onClick.RemoveListener(OnClickReadFormation);
				mBtnReadFormation = null;
			}


			if (CityloopVerticalScroll != null)
			{
				CityloopVerticalScroll.ClearCells();
				CityloopVerticalScroll.RemoveEventListener(CityArmyInfoCell.OnSelect, OnSelectCityHandler);
				CityloopVerticalScroll = null;
			}

			if (CloseCityList != null)
			{
				CloseCityList.onClick.RemoveListener(CloseCityListHanlder);
				CloseCityList = null;
			}

			// Detaches and destroys the first five army rows and the five slots before the lists
			// are cleared.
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
				mGridFormation.RemoveEventListener((int)EventDefine.OnClickFormationId, OnSelectedFormation);
				mGridFormation = null;
			}
			if (generalDragHandler != null)
			{
				if (generalDragHandler.Logic != null)
				{
					generalDragHandler.Logic.RemoveEventListener((int)EventDefine.MY_CARD_DROP_CASE, OnGeneralDropCallBack);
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
				formationSer = null;
			
			if(mBtnFoodConsume != null)
			{
				mBtnFoodConsume.onClick.RemoveListener(OnClickShowConsume);
				mBtnFoodConsume = null;
			}
			if(mBtnFoodConsumeShade != null)
			{
				mBtnFoodConsumeShade.onClick.RemoveListener(OnClickHideConsume);
				mBtnFoodConsumeShade = null;
			}
			
			if(mHavingGeneralHeroFilterSubPanel != null)
			{
				mHavingGeneralHeroFilterSubPanel.RemoveEventListener((int)EventDefine.OnFilterTogglesChanged, OnGeneralTogglesNotify);
				mHavingGeneralHeroFilterSubPanel = null;
			}
			
			if(mBtnGeneralCreate != null)
			{
				mBtnGeneralCreate.onClick.RemoveListener(OnGeneralCreate);
				mBtnGeneralCreate = null;
			}
			if (dropdown != null)
			{
				dropdown.onClick.RemoveListener(OnShowCityListHandler);
				dropdown = null;
			}
			if (mFaceBookBtn != null)
			{
				mFaceBookBtn.onClick.RemoveListener(OnFaceBookBtnClick);
				mFaceBookBtn = null;
			}
			
			API.Event.Remove(EventDefine.OnClickGeneral, OnClickGeneral);
			
			if(API.UIService.StateRunning<ArmyPanelService>())
			{
				API.UIService.Get<ArmyPanelService>().RefreshUI();
			}
			base.OnDestroy();
		}

		/// <summary>
		/// Destroys the HeroItem found on the prefab passed to Init and the create-panel copy.
		/// mObjHeroItem must have been set by Init before this runs.
		/// </summary>
		private void ClearHeroItem()
		{
			HeroItem hero = mObjHeroItem.GetComponent<HeroItem>();
			if (hero != null)
			{
				hero.Destroy();
				hero = null;
			}
			mObjHeroItem = null;

			if (mHeroItemCreat != null)
			{
				mHeroItemCreat.Destroy();
				mHeroItemCreat = null;
			}
		}
	}
}
