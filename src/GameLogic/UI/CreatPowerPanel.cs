/*
 * Runs role creation as two pages on one panel. On the name page the player picks a hero portrait,
 * types or rolls a name, and sends the create-role request. On the map page the player picks a
 * starting province. OnStart wires every UI node and must run before OnShow, which picks the page
 * from the scene type in the shown store. The map page dispatches a bubble event asking for
 * province states. GetProvinceState stores the reply, draws the map through InitMapInfo and
 * pre-selects a region toggle. Map clicks turn screen points into map pixels and region ids, and
 * SureSendProvince bubbles the final choice upward.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Language;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Timer;
using Civilization.GameLogic.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Utils;
using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// Holds the handles for both pages plus the map state. OnStart and MapStart fill them, and
	/// several members (ShowMapOrName, OnDestroy, ShowOneProvinceInfo) read them without null
	/// checks, so those members assume OnStart has already run.
	/// </summary>
	public class CreatPowerPanel : IPanel 
	{
		/// <summary>
		/// Bubble event dispatched by OnSelectArenaToggle when a different region toggle turns on.
		/// Its store carries the toggle index as int 0.
		/// </summary>
		public const int SelectArenaEvent = 10001;
		/// <summary>
		/// Bubble event the hero scroll raises on a cell pick. OnSelHeroItem expects a
		/// RoleHeroCellData in object slot 0 of its store.
		/// </summary>
		public const int SelectHeroEvent = 10002;
		/// <summary>
		/// Helper.Timer key for the relocation cooldown count timer. Callers destroy any timer
		/// under this name before creating one, so at most one runs.
		/// </summary>
		private const string VargantTimerHandler = "VargantTimerHandler";
		/// <summary>
		/// Helper.Timer key for the 30 second create-role timeout started in OnClickSure. Login
		/// success, login failure, a hero list refresh and OnDestroy all remove it.
		/// </summary>
		private const string FixingCreatingRoleTimerHandler = "FixingCreatingRoleTimerHandler";

        private CImage mScollImage;

        private UnityEngine.GameObject mNameNode;
        private RawImage mapTex;
        private GameObject mPanelName;
        private Button mbtnSure;
        private CInputField mlblCreatName;
        private CButton mUwpInput;

        private Button mbtnRandom;

        private LoopVerticalScrollRect mHeroScroll;
        
        private CRawImage mHeroImage;
        private CRawImage mHeroImage2;
        private CRawImage msevenBG;
        private CRawImage msevenBG2;
        private CRawImage msevenBG3;
        private GameObject mHeroEffectGo;
        /// <summary>
        /// Index of the last region toggle handled; the region id is this value plus 1. Starting at
        /// -1 means the first toggle turned on always takes the "different toggle" branch of
        /// OnSelectArenaToggle.
        /// </summary>
        int mToggleIndex = -1;
        /// <summary>
        /// Area name type of the selected hero. OnRandomClick passes it as a string to the random
        /// name generator.
        /// </summary>
        int mAreaNameType;
        /// <summary>
        /// Hero id sent as the last int of the create-role request. It stays 1 until a hero cell is
        /// selected.
        /// </summary>
        int mChooseGeneralIndex = 1;
        /// <summary>
        /// Last name produced by OnRandomClick. OnInputChanged skips length trimming when the field
        /// value equals it.
        /// </summary>
        string mStrRandomName = String.Empty;
        RandomNameSerializer randomData;

        private RawImage mBg;
        private RawImage mMask;
        CToggleGroup mSelectArenaToggle;

        //失去过城池
        private GameObject mObjLoseCity;
        CText mTextLoseCityInfo;
        Button mBtnLoseCityClose;
        Button mBtnLoseCityCloseBtn;
        //新服
        private GameObject mNewWorld;
        private Button mNewWorldBtnClose;
        private Button mNewWorldBtnCloseBtn;
        private CRawImage mbg;

        /// <summary>
        /// Bubble event ids dispatched upward from the map page. STATE carries an empty store from
        /// MapShow. CHOOSE carries the province id and the scene type as ints. VARGANT carries the
        /// store built in OnClickVargant.
        /// </summary>
        public const int SEND_PROVINCE_STATE_REQUEST = 1;
        public const int SEND_PROVINCE_CHOOSE_REQUEST = 2;
        public const int SEND_VARGANT_REQUEST = 3;

        private GameObject mProvinceInfo;
        private GameObject mColorStateNode;
        private GameObject mSelectArea;

        //加入阵营
        private JoinCountrySubPanel mJoinCountrySubPanel;
        GameObject mJoinCountry;
        /// <summary>
        /// Guards the fallback branch of ShowMapOrName, so that branch opens the map and sends the
        /// province state request only once per panel lifetime.
        /// </summary>
        bool isAlreadyShow = false;
        private GameObject mMapNode;
        private CImage mDragMapImage;         /// <summary> 移动图 </summary>
        DragableMap mDragMapHandle;
        private CButton mBtnMapImage;
        private GameObject mMapFragmentParent;
        private GameObject mTempFragmentParent;
        private GameObject mProvinceFragmentParent;
        private GameObject mChooseFragmentParent;
        private RectTransform mPointRect;
        private GameObject mCursur;
        private Transform mInfoResourceFather;
        private GameObject mInfoResourceObj;
        private GameObject mTextTagsParent;
        private GameObject mTextModel;
        private Button mChooseProvince;
        private Vector2 screenSize = new Vector2(1280f, 640f);
        /// <summary>
        /// Map scale used for the first ShowMapTo call and for placing region labels. originScale
        /// keeps the previous scale so ShowMapTo can rescale offsets by new/old; starting at 1
        /// makes the first ratio 0.55.
        /// </summary>
        private float mScaleUI = 0.55f;
        private float originScale = 1f;
        /// <summary>
        /// Minimap coordinates of the initial map point, set by SetPosition. UpdataFlagPosByRectPos
        /// adds the flag's scaled offset to this value to get pixels.
        /// </summary>
        Vector2 mMapPos = Vector2.zero;

        private CButton mVargantButton;

        private CText mVargantCDText;

        private CText mProvinceText;
        private GameObject mProvinceInfoNode;

        private Texture mTempFogTexture;

        /// <summary>
        /// Minimap coordinates under the flag. GetRegionId_CreateRole and RefreshChooseTexture look
        /// up regions with these values.
        /// </summary>
        IntVector2 pixels;
        private int mMapScaleLevel;
        /// <summary>
        /// mMapCenter is the center fixed by the last ShowMapTo and the origin for all offset
        /// maths. curMapCenter follows drags and GoToPos and drives which fragments are loaded.
        /// </summary>
        IntVector2 mMapCenter;
        IntVector2 curMapCenter;

        private CreateRole_ContinentSerializer mContinentSerializer;
        private CreateRole_ProvinceStateSerializer mProvinceStateSerializer;
        private DictionaryEx<int, CreateRole_ContinentInfo> mContinentDic;
		/// <summary>
		/// Province id to info, filled by GetProvinceState and kept across replies. mShowState 1 or
		/// 2 counts as open for IsOpenProvinceID. The region of a province is its id divided by
		/// 1000, so 3005 belongs to region 3.
		/// </summary>
		DictionaryEx<int, CreateRole_ProvinceInfo> mProvincePosDic = new DictionaryEx<int, CreateRole_ProvinceInfo>();
        /// <summary>
        /// Region id to the number of provinces whose state was 2 in the latest state reply.
        /// mOpenRegionData counts provinces with state 1 or 2. Both are rebuilt on every
        /// GetProvinceState call.
        /// </summary>
        Dictionary<int, int> mRegionData = new Dictionary<int, int>();
		Dictionary<int,int> mOpenRegionData = new Dictionary<int, int>(); //开放省份
        int mInitX;
        int mInitY;

		int mCurProvinceId = 0;
		string mCurCityName = string.Empty;
		/// <summary>
		/// Set to clicknow after a valid map click sends its request. OnClickMapHandler ignores
		/// further clicks until RefreshStateInfo sets it back to normal.
		/// </summary>
		CreatPowerPanel.ClickState mClickState = CreatPowerPanel.ClickState.normal;
        private SceneManager.CreateSceneType mCreateSceneType = SceneManager.CreateSceneType.None;

        string mTempCreateName = string.Empty;

		enum ClickState
		{
			normal,
			clicknow,
			getServerDate
		}

		private enum CountryType
		{
			AncientNeutral,
			AncientChina,
			AncientRome,
			AncientEgypt,
			AncientPersia
		}

        /// <summary>
        /// Registers the panel with its base under the name "CreatPowerPanel".
        /// </summary>
        public CreatPowerPanel()
            : base("CreatPowerPanel", true)
        {

        }

		/// <summary>
		/// Spreads map fragment loading over frames and queues drag or zoom work, through its key
		/// and queue calls.
		/// </summary>
		private MapFrameLoadHelper mapFrameLoadHelper = new MapFrameLoadHelper();            //多帧控制条件辅助类 

        public override void OnStart()
        {
            // Base start runs first because GetChild and the other lookups below depend on it.
            base.OnStart();

            mNameNode = GetChild("NameNode");

            mapTex = GetChild<RawImage>("NameNode/Back");
          
            mbtnRandom = GetChild<Button>("NameNode/Creat/RandomButtom");
            mbtnRandom.gameObject.SetActive(true);
            // The random button is forced visible before its listener is added, whatever the
            // prefab's saved state.
            mbtnRandom.onClick.AddListener(OnRandomClick);

            mPanelName = GetChild("NameNode/Creat");

            mbtnSure = GetChild<Button>("NameNode/Creat/SureAccount");
            mbtnSure.onClick.AddListener(OnClickSure);

            mlblCreatName = GetChild<CInputField>("NameNode/Creat/name");
            // Every edit goes through OnInputChanged, which copies the text into mTempCreateName;
            // OnClickSure validates that copy, not the field.
            mlblCreatName.onValueChanged.AddListener(OnInputChanged);

            mUwpInput = GetChild<CButton>("NameNode/Creat/UwpInput");
            if (mUwpInput != null)
            {
                mUwpInput.onClick.AddListener(OnUwpChatClick);
            }

            // The input helper button shows only when LaunchInfo.bUWP is set and the language is
            // CanNotFind, ChinaZh_Hant or Japan; in every other case it is hidden. A missing node
            // skips all of this.
            if (mUwpInput != null)
            {
                if (LaunchInfo.bUWP)
                {
                    if (Launch.Language.Language.LanguageVersion == Launch.Language.Language.LanguageType.CanNotFind || Launch.Language.Language.LanguageVersion == Launch.Language.Language.LanguageType.ChinaZh_Hant || Launch.Language.Language.LanguageVersion == Launch.Language.Language.LanguageType.Japan)
                    {
                        mUwpInput.gameObject.SetActive(true);
                    }
                    else
                    {
                        mUwpInput.gameObject.SetActive(false);
                    }


                }
                else
                {
                    mUwpInput.gameObject.SetActive(false);
                }
            }

            mObjLoseCity = GetChild("LoseCity");
            mTextLoseCityInfo = GetChild<CText>("LoseCity/hideNode/Bg/Text1");
            mBtnLoseCityClose = GetChild<Button>("LoseCity/hideNode/Bg/Close");
            // Both close controls of the lost-city notice share one handler.
            mBtnLoseCityClose.onClick.AddListener(OnClickCloseLoseCity);
            mBtnLoseCityCloseBtn = GetChild<Button>("LoseCity/hideNode/Bg/CloseBtn");
            mBtnLoseCityCloseBtn.onClick.AddListener(OnClickCloseLoseCity);
            mNewWorld = GetChild("NewWorld");
            mNewWorldBtnClose = GetChild<Button>("NewWorld/hideNode/Bg/Close");
            mNewWorldBtnClose.onClick.AddListener(OnClickCloseNewWorld);
            mNewWorldBtnCloseBtn = GetChild<Button>("NewWorld/hideNode/Bg/CloseBtn");
            mNewWorldBtnCloseBtn.onClick.AddListener(OnClickCloseNewWorld);
            mbg = GetChild<CRawImage>("NewWorld/hideNode/Bg/Bg");
            if (mbg != null)
            {
                API.UITools.SetRawImage(mbg, ResourceDefine.BackgroundPath, "NewWorld", "default", false);
            }
            // Cached here; OnRandomClick fetches it again if it is still null at click time.
            randomData = API.Serial.GetSerializer<RandomNameSerializer>();

            if (mapTex != null)
            {
                 API.UITools.SetRawImage(mapTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
            }

            
          

            mHeroScroll = GetChild<LoopVerticalScrollRect>("NameNode/Creat/HeroScroll");
            // Cells must be RoleHeroScrollCell, whose picks bubble SelectHeroEvent up to this
            // panel.
            mHeroScroll.SetCellClass<RoleHeroScrollCell>();

            mHeroScroll.AddEventListener(CreatPowerPanel.SelectHeroEvent, new OnBubbleEventHandler(OnSelHeroItem));
            
            mHeroImage = GetChild<CRawImage>("NameNode/UIFrame1/CHeroPhotoImage");
            mHeroImage2 = GetChild<CRawImage>("NameNode/UIFrame1/CHeroPhotoImage2");
            mScollImage = GetChild<CImage>("NameNode/HeadNode/clickMask");

            mSelectArenaToggle = GetChild<CToggleGroup>("MapNode/SelectArea/CToggleGroup");
            if (mSelectArenaToggle != null)
            {
                mSelectArenaToggle.OnNotifyToggleOnEvent.AddListener(OnSelectArenaToggle);
            }

            mJoinCountry = GetChild("JoinCountry");
            if (mJoinCountry != null)
            {
                mJoinCountrySubPanel = new JoinCountrySubPanel(mJoinCountry);
            }

            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
            }

            // This looks up the same "NameNode/Back" node as mapTex, so this later call leaves
            // that image on the SevenBg texture.
            mBg = GetChild<RawImage>("NameNode/Back");
            if (mBg != null)
            {
                
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, "SevenBg", "default", false);
            }

            msevenBG = GetChild<CRawImage>("NameNode/UIFrame1/CBgRawImage");
            if (msevenBG != null)
            {
                API.UITools.SetRawImage(msevenBG, ResourceDefine.BackgroundPath, "SevenBg", "default", false);
            }

            msevenBG2 = GetChild<CRawImage>("NameNode/UIFrame1/CBgRawImage2");
            if (msevenBG2 != null)
            {
                API.UITools.SetRawImage(msevenBG2, ResourceDefine.BackgroundPath, "SevenBg", "default", false);
            }

            msevenBG3 = GetChild<CRawImage>("NameNode/UIFrame1/CBgRawImage3");
            if (msevenBG3 != null)
            {
                API.UITools.SetRawImage(msevenBG3, ResourceDefine.BackgroundPath, "SevenBg", "default", false);
            }
            
            
            mHeroEffectGo = GetChild("NameNode/UIFrame1/CHeroPhotoImage/Effect");


            mProvinceInfo = GetChild("MapNode/Image/ProvinceInfo");
            mColorStateNode = GetChild("MapNode/Image/ColorStateNode");
            mSelectArea = GetChild("MapNode/SelectArea");
            // HeadGridInit has an empty body. MapStart fetches the map nodes and reads API.Role to
            // set up the relocation button and its cooldown.
            HeadGridInit();
            MapStart();

			// Login success and failure only clear the create-role timeout; failure also
			// re-enables the sure button.
			API.Event.Add (EventDefine.Reserved_Message_Define_21, OnLoginSucessHandler);
			API.Event.Add (EventDefine.Reserved_Message_Define_22, OnLoginFailureHandler);
			API.Event.Add (EventDefine.UWPChatText, OnUwpChatText);

        }

        void OnRandomJoinBtnClick()
        {
			string templateString = API.Text.GetUIString ("CreatPowerPanelJoinCountry005");
			API.CommonUI.ShowMsgBox(templateString, MessageBoxType.OK_CANCEL, delegate(VarStore temp)
			{
				VarStore request = VarStore.CreateVarStore();
				request.AddInt(3);
				request.AddInt(0);
				Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, request);
			}, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
        }

        void OnClickCloseLoseCity()
        {
            // Sends a CITY_MIGRATION custom message with sub-code 11. The notice is not hidden
            // here.
            VarStore tempStore = VarStore.CreateVarStore();
            tempStore.AddInt(11);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, tempStore);
        }

        void OnClickCloseNewWorld()
        {
            if (mNewWorld != null)
            {
                // Only hides the new-world notice; no message is sent.
                mNewWorld.SetActive(false);
            }
        }

        /// <summary>
        /// 选择区域事件
        /// </summary>
        /// <param name="arg0"></param>
        public void OnSelectArenaToggle(CToggle arg0)
        {
            // Only turning a toggle on does anything. A different index bubbles SelectArenaEvent
            // and pans the map to that region's label. Turning on the same index again resets the
            // flag and asks, through a message box, whether to auto-pick a province or switch
            // region.
            if (arg0.isOn)
            {
                //不同toggle响应消息
                if (mToggleIndex != arg0.ToggleIndex)
                {
                    // Recorded before dispatch so handlers and later callbacks see the new region
                    // (index + 1).
                    mToggleIndex = arg0.ToggleIndex;
                    VarStore tempVar = VarStore.CreateVarStore();
                    tempVar.AddInt(arg0.ToggleIndex);
                    BubbleEvent evt = new BubbleEvent(SelectArenaEvent, tempVar);
                    DispatchEvent(evt);

                    WorldTextsBornSerializer tempDataSerializer = API.Serial.GetSerializer<WorldTextsBornSerializer>();
                    if (tempDataSerializer != null)
                    {
                        if (tempDataSerializer.Datas != null)
                        {
                            WorldTextsBornInfo textInfo = null;
                            // The loop does not break, so when several entries share the toggle
                            // index the last one wins.
                            for (int i = 0; i < tempDataSerializer.Datas.Length; i++)
                            {
                                WorldTextsBornInfo info = tempDataSerializer.Datas[i];
                                if (info == null)
                                {
                                    continue;
                                }
                                if (info.ID == arg0.ToggleIndex)
                                {
                                    textInfo = info;
                                }

                            }

                            if (textInfo != null)
                            {
                                // Pans with the entry's LocationX/LocationY and mMapCenter as
                                // reference; see GoToPos.
                                GoToPos(new Vector2(textInfo.LocationX, textInfo.LocationY));
                            }
                        }
                    }

                }//相同toggle响应消息
                else
                {
                    if (mChooseProvince != null)
                    {
                        // The sure button stays off until a new map click enables it.
                        mChooseProvince.interactable = false;
                    }

                    // Putting the flag at the drag map's rect origin makes pixels equal mMapPos,
                    // and the region lookup below uses that point.
                    UpdataFlagPosByRectPos(new Vector2(0, 0));

                    string cityName = string.Empty;

                    int id = WorldMapManager.Instance.GetRegionId_CreateRole(pixels.x, pixels.y, ref cityName);
                    mCurProvinceId = id;
					mCurCityName = cityName;
                    // State 2 shows the "no open province" text while the prompt below is
                    // answered.
                    ShowOneProvinceInfo(2);

                    if (mOpenRegionData != null)
                    {
                        // Text key built from the region id; toggle index 2 gives
                        // "Born_SuperRigon3".
                        string nameStr = "Born_SuperRigon" + (mToggleIndex + 1);
                        string tipStr = API.Text.GetUIString(nameStr);
                        if (mOpenRegionData.ContainsKey(mToggleIndex + 1))
                        {
                            int value = mOpenRegionData[mToggleIndex + 1];
                            // A region with any open province offers the auto-pick in
                            // ToggleMsgOkCallBack1. A region with none offers
                            // ToggleMsgOkCallBack2, which switches to the busiest region. A region
                            // missing from mOpenRegionData shows no prompt.
                            if (value > 0)
                            {
                                string tip = API.Text.GetUIString("CreatPowerPanel002", args: new object[] { tipStr, tipStr });
                                API.CommonUI.ShowMsgBox(tip, MessageBoxType.OK_CANCEL, ToggleMsgOkCallBack1);
                            }
                            else
                            {
                                string tip = API.Text.GetUIString("CreatPowerPanel003", args: tipStr);
                                API.CommonUI.ShowMsgBox(tip, MessageBoxType.OK_CANCEL, ToggleMsgOkCallBack2);
                            }
                        }
                    }
                }
            }
        }

        private void ToggleMsgOkCallBack1(VarStore var)
        {
            // Looks in the current region (ids whose /1000 equals mToggleIndex + 1) for the first
            // province with state 2, in the dictionary's index order. If none has state 2, it
            // takes the first with state 1.
            int searchID = 0;
            for (int i = 0; i < mProvincePosDic.Count; i++)
            {
                CreateRole_ProvinceInfo info = mProvincePosDic.GetValue(i);
                if (info != null)
                {
                    int group = info.ProvinceID / 1000;
                    if (group == mToggleIndex + 1 && info.mShowState == 2)
                    {
                        searchID = info.ProvinceID;
                        break;
                    }
                }
            }

            if (searchID == 0)
            {
                //没开放玩家可选择 取唯一可选择区域
                for (int i = 0; i < mProvincePosDic.Count; i++)
                {
                    CreateRole_ProvinceInfo info = mProvincePosDic.GetValue(i);
                    if (info != null)
                    {
                        int group = info.ProvinceID / 1000;
                        if (group == mToggleIndex + 1 && info.mShowState == 1)
                        {
                            searchID = info.ProvinceID;
                            break;
                        }
                    }
                }
            }

            // A found id is bubbled as a choose request with the current scene type; 0 means the
            // region has no open province, and an error text is shown instead.
            if (searchID > 0)
            {
                VarStore provinceVar = VarStore.CreateVarStore();
                provinceVar.AddInt(searchID);
                provinceVar.AddInt((int)mCreateSceneType);
                BubbleEvent evt1 = new BubbleEvent(SEND_PROVINCE_CHOOSE_REQUEST, provinceVar);
                DispatchEvent(evt1);
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_ProvinceIDError"), SystemType.Text);
			}

        }

        private void ToggleMsgOkCallBack2(VarStore var)
        {
            //toggle切换获取玩家最多的区切换过去
            int idx = 0;
            int max = 0;
            for (int i = 0; i < mRegionData.Count; i++)
            {
                if (mRegionData.ContainsKey(i + 1))
                {
                    int num = mRegionData[i + 1];
                    if (num > max)
                    {
                        idx = i + 1;
                        max = num;
                    }
                }
            }

            // Reaching here means no region had a count above 0, so max is still 0 and the
            // open-province counts decide.
            if (idx == 0)
            {
                //获取玩家最多的区为空 取在线中最多的
                for (int i = 0; i < mOpenRegionData.Count; i++)
                {
                    if (mOpenRegionData.ContainsKey(i + 1))
                    {
                        int num = mOpenRegionData[i + 1];
                        if (num > max)
                        {
                            idx = i + 1;
                            max = num;
                        }
                    }
                }
            }

            if (idx != 0)
            {
                if (mSelectArenaToggle != null)
                {
                    // Toggle names are zero-based, so region 2 maps to Toggle_1. Setting isOn
                    // fires OnSelectArenaToggle through the group.
                    string Toggle = "MapNode/SelectArea/CToggleGroup/Toggle_" + (idx - 1);
                    CToggle toggle = GetChild<CToggle>(Toggle);
                    if (toggle != null)
                    {
                        toggle.isOn = true;

                    }
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Int slot 1 of the store holds the scene type; a null store keeps the previous type
            // and only runs the lost-city check below.
            base.OnShow(varStore);
            if (varStore != null)
            {
                mCreateSceneType = (SceneManager.CreateSceneType)varStore.GetInt(1);
                ShowMapOrName(mCreateSceneType);
                switch (mCreateSceneType)
                {
                    // Only a fresh role needs the hero list, which also selects the first hero and
                    // re-enables the sure button.
                    case SceneManager.CreateSceneType.NoCreateRole:
                        RefreshHeadIconData();
                        break;
                    case SceneManager.CreateSceneType.AlreadyCreateRole:
                        break;
                    case SceneManager.CreateSceneType.CityMove:
                        break;
                    case SceneManager.CreateSceneType.Reborn:
                        break;
                    default:
                        break;
                }
            }

            // Runs on every show, after the page switch, so its notices can cover the page just
            // chosen.
            ShowReSelectRegion();
        }

        private void ShowReSelectRegion()
        {
            if (API.Role != null)
            {
                bool isHaveCity = API.Role.IsMainCityExist;
                bool isAlreadyHaveArea = API.Role.IsAlreadyChooseProvince();
                int subCityNum = API.Role.SubCityCount;
                int extraCityNum = API.Role.ExtraCityCount;
                // Applies only when the role chose a province before but now has no main, sub or
                // extra city.
                if (isAlreadyHaveArea && (!isHaveCity && subCityNum == 0 && extraCityNum == 0))
                {
                    if (API.Role.NewWrold)
                    {
                        //新服不显示主城损失
                        mNewWorld.SetActive(true);
                    }
                    else
                    {
                        if (API.Role.AncientWorld)
                        {
                            // Ancient-world roles skip both pages and go straight to joining a
                            // country.
                            mNameNode.SetActive(false);
                            mMapNode.SetActive(false);
                            mJoinCountrySubPanel.Open();
                        }
                        else
                        {
                            string temp = GetLoseCityStr();
                            if (mTextLoseCityInfo != null)
                            {
                                mTextLoseCityInfo.text = temp;
                            }

                            if (mObjLoseCity != null)
                            {
                                mObjLoseCity.SetActive(true);
                            }
                        }
                    }
                }

            }
        }

        string GetLoseCityStr()
        {
            // Builds the loss text. A ruin loss uses a fixed text. Otherwise LostResInfo must hold
            // exactly four comma-separated numbers, and each positive one adds "label + amount;".
            // If none is positive, or the count is not four, the plain loss text is used.
            string stringReturn = string.Empty;

			bool isHaveRes = false;

            if (API.Role.LostCityReason == RolePropertyManager.LostCityReasonType.LOST_REASON_RUIN)
            {
                stringReturn = API.Text.GetUIString("UILoseCityByRuinsBattle");
            }
            else
            {
                string tempStr = API.Role.LostResInfo;
                if (!string.IsNullOrEmpty(tempStr))
                {
                    string[] tempArr = API.StringHelper.Split(tempStr, ',', StringSplitOptions.RemoveEmptyEntries);
                    // Example: "1200,0,30.5,0" yields the CarryResType_1 part with 1200 and the
                    // CarryResType_3 part with 30, because the long cast drops the fraction.
                    if (tempArr.Length == 4)
                    {
                        float mecal = API.StringHelper.FloatParse(tempArr[0]);
                        float mineral = API.StringHelper.FloatParse(tempArr[1]);
                        float silicon = API.StringHelper.FloatParse(tempArr[2]);
                        float rare = API.StringHelper.FloatParse(tempArr[3]);
                        if (mecal > 0)
                        {
                            stringReturn = API.Text.GetUIString("CarryResType_1") + API.Tools.CurrencyToString((long)mecal) + ";";
							isHaveRes = true;
                        }
                        if (mineral > 0)
                        {
							isHaveRes = true;
                            stringReturn += (API.Text.GetUIString("CarryResType_2") + API.Tools.CurrencyToString((long)mineral) + ";");
                        }
                        if (silicon > 0)
                        {
                            stringReturn += (API.Text.GetUIString("CarryResType_3") + API.Tools.CurrencyToString((long)silicon) + ";");
							isHaveRes = true;
                        }
                        if (rare > 0)
                        {
                            stringReturn += (API.Text.GetUIString("CarryResType_4") + API.Tools.CurrencyToString((long)rare) + ";");
							isHaveRes = true;
                        }
                    }
                }

				if (!isHaveRes)
				{
					stringReturn = API.Text.GetUIString("UILoseCity");
				}else
				{
					
                    // The resource list and OccupyMainCity fill the UIMyCity006 template.
                    stringReturn = API.StringHelper.StringBuilder(API.Text.GetUIString("UIMyCity006", args: new object[]{API.Role.OccupyMainCity,stringReturn}));
				}
            }

            return stringReturn;
        }
        /// <summary>
        /// 显示地图或名字
        /// </summary>
		/// <param name="showName"></param>
        public void ShowMapOrName(SceneManager.CreateSceneType showName)
        {
            // NoCreateRole shows the name page. JoinCountry hides both pages for the join
            // sub-panel. CityMove outside a new world shows the map without the relocation button,
            // province info, colour legend and region toggles. Every other case shows the full
            // map, once.
            if (showName == SceneManager.CreateSceneType.NoCreateRole)
            {
                mNameNode.SetActive(true);
                mMapNode.SetActive(false);
                mJoinCountrySubPanel.Close();

            }
            else if (showName == SceneManager.CreateSceneType.JoinCountry)
            {


                mNameNode.SetActive(false);
                mMapNode.SetActive(false);
                mJoinCountrySubPanel.Open();


            }
            else if (showName == SceneManager.CreateSceneType.CityMove && !API.Role.NewWrold)
            {

                
                    mNameNode.SetActive(false);
                    mMapNode.SetActive(true);
                    // MapShow sends a new province state request on each CityMove show, unlike the
                    // guarded branch below.
                    MapShow();
                    mJoinCountrySubPanel.Close();

                    if (mVargantButton != null)
                    {
                        mVargantButton.gameObject.SetActive(false);
                    }

                    if (mProvinceInfo != null)
                    {
                        mProvinceInfo.gameObject.SetActive(false);
                    }

                    if (mColorStateNode != null)
                    {
                        mColorStateNode.gameObject.SetActive(false);
                    }

                    if (mSelectArea != null)
                    {
                        mSelectArea.gameObject.SetActive(false);
                    }
            } else
            {
                // AlreadyCreateRole, Reborn, None and CityMove in a new world all land here.
                if(!isAlreadyShow)
                {
                    mJoinCountrySubPanel.Close();
                    mNameNode.SetActive(false);
                    mMapNode.SetActive(true);
                    MapShow();
                    isAlreadyShow = true;
                }
            }

        }

        void OnClickBtn1()
        {
            if (mPanelName != null)
            {
                mPanelName.SetActive(true);
            }
        }

        public void OnMapBackgroud(string strFileName,UnityEngine.Object oAsset)
        {
            // Applies a loaded material to the name page background; when there is no target image
            // the material is destroyed.
            Material tempMat = oAsset as Material;
            if (tempMat == null)
            {
                Helper.Asset.Destroy(tempMat);
                return;
            }
            if (mapTex != null)
            {
                mapTex.material = tempMat;

            }
            else
            {
                Helper.Asset.Destroy(tempMat);
            }
        }

        public override void OnDestroy()
        {
            // Teardown order: the create-role timer and global event handlers go first, then the
            // map handlers and pools, then the UI listeners. mlblCreatName, mbtnSure and
            // mbtnRandom are used without null checks, so OnStart must have run.
            if (Helper.Timer.IsHaveTimer(FixingCreatingRoleTimerHandler))
            {
                Helper.Timer.DestroyTimer(FixingCreatingRoleTimerHandler);
            }

			API.Event.Remove (EventDefine.Reserved_Message_Define_21, OnLoginSucessHandler);
			API.Event.Remove (EventDefine.Reserved_Message_Define_22, OnLoginFailureHandler);
			API.Event.Remove (EventDefine.UWPChatText, OnUwpChatText);

            // Also nulls mVargantButton and clears the map pool and MapTools state.
            OnHideMap();
			this.mlblCreatName.onValueChanged.RemoveListener (OnInputChanged);
            if (mUwpInput != null)
            {
                mUwpInput.onClick.RemoveListener(OnUwpChatClick);
            }

            mbtnSure.onClick.RemoveListener(OnClickSure);
			mbtnRandom.onClick.RemoveListener(this.OnRandomClick);


            // Clears the hero cells and their listeners and nulls mHeroScroll.
            DestroyRoll();

            mBtnLoseCityCloseBtn.onClick.RemoveListener(OnClickCloseLoseCity);
            mBtnLoseCityClose.onClick.RemoveListener(OnClickCloseLoseCity);
            mNewWorldBtnClose.onClick.RemoveListener(OnClickCloseNewWorld);
            mNewWorldBtnCloseBtn.onClick.RemoveListener(OnClickCloseNewWorld);

			if (mSelectArenaToggle != null)
			{
				mSelectArenaToggle.OnNotifyToggleOnEvent.RemoveListener(OnSelectArenaToggle);
				mSelectArenaToggle = null;

			}

			// Removes the relocation cooldown timer so its callback cannot touch the released
			// text.
			if (Helper.Timer.IsHaveTimer(VargantTimerHandler))
			{
				Helper.Timer.DestroyTimer(VargantTimerHandler);
			}

            mNewWorld = null;
            mNewWorldBtnClose = null;
            mNewWorldBtnCloseBtn = null;
            mbg = null;
            if (mJoinCountrySubPanel != null)
            {
                mJoinCountrySubPanel.OnDestroy();
                mJoinCountrySubPanel = null;
            }
            mJoinCountry = null;

            base.OnDestroy();
        }

        void OnUwpChatClick()
        {
            if (mlblCreatName != null)
            {
                // Passes the current name to Helper.ShowChatText.
                Helper.ShowChatText(mlblCreatName.text);
            }
        }

        void OnInputChanged(string vaule)
        {
            // An empty field leaves mTempCreateName at its last value. Otherwise the text is
            // copied, and when it is not the last random name and is over the maximum length,
            // SubStringByMax trims it by ref and the trimmed text is written back.
            if (mlblCreatName != null && !string.IsNullOrEmpty(mlblCreatName.text))
            {
                mTempCreateName = mlblCreatName.text;
                if(mStrRandomName != vaule)
                if(API.mFilterManager.IsOverMaxLength(mTempCreateName))
                {
                    API.mFilterManager.SubStringByMax(ref mTempCreateName);
                    mlblCreatName.text = mTempCreateName;
                }
            }
        }

		private void OnLoginSucessHandler(ObjectEvent oEvent)
		{
			if (Helper.Timer.IsHaveTimer(FixingCreatingRoleTimerHandler))
			{
				Helper.Timer.DestroyTimer(FixingCreatingRoleTimerHandler);
			}
		}

        private void OnUwpChatText(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                if (oEvent.data != null)
                {
                    string str = oEvent.data.GetString(0);
                }
            }
        }

		private void OnLoginFailureHandler(ObjectEvent oEvent)
		{
			if (Helper.Timer.IsHaveTimer(FixingCreatingRoleTimerHandler))
			{
				Helper.Timer.DestroyTimer(FixingCreatingRoleTimerHandler);
			}

			if (mbtnSure != null) {
				mbtnSure.interactable = true;
			}
		}

        void OnClickSure()
        {
			// The filter result decides both the button and timer state and the request sent in
			// the switch below.
			FilterManager.NameFilterType filter = API.mFilterManager.GetFilterType(mTempCreateName);
			if (filter == FilterManager.NameFilterType.OK) {
				if (mbtnSure != null) {
					// The button stays off while the request is pending; login failure or a hero
					// list refresh turns it back on.
					mbtnSure.interactable = false;
				}

				// 启动超时检测timer
				if (Helper.Timer.IsHaveTimer(FixingCreatingRoleTimerHandler))
				{
					Helper.Timer.DestroyTimer(FixingCreatingRoleTimerHandler);
				}

				// If the name page is still active 30 seconds later, the panel service closes, the
				// game returns to login and ErrorCode1001 is shown. Login success or failure
				// destroys this timer first.
				Helper.Timer.CreateNormalTimer(FixingCreatingRoleTimerHandler, 30f, delegate(VarStore store)
				{
					if (mNameNode != null)
					{
						if (mNameNode.activeSelf)
						{
							API.UIService.Close<CreatPowerPanelService>();
							API.Setting.BackToLogin();
							API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode1001"), MessageBoxType.OK, null, null, null);
						}
					}
				});
			} else {
				// A rejected name keeps the button usable and drops any pending timeout.
				if (mbtnSure != null) {
					mbtnSure.interactable = true;
				}

				// 关闭超时检测timer
				if (Helper.Timer.IsHaveTimer(FixingCreatingRoleTimerHandler))
				{
					Helper.Timer.DestroyTimer(FixingCreatingRoleTimerHandler);
				}
			}

			switch (filter) {
			case FilterManager.NameFilterType.OK:
				// Request layout: int 0, the name as a wide string, then the hero id. The store is
				// destroyed right after CreateRole returns.
				VarStore store = VarStore.CreateVarStore();
				store.AddInt(0);
				store.AddWideStr(mTempCreateName);

				store.AddInt(mChooseGeneralIndex);
				Helper.Net.CreateRole(ref store);

				store.Destroy();
				break;
			// Each rejection shows its own text and then clears both the field and
			// mTempCreateName.
			case FilterManager.NameFilterType.Illegality:
				API.CommonUI.ShowSystemText(API.Text.GetSysString("ErrorCode21109"), SystemType.Text);
				SetNameEmpty ();
				break;
			case FilterManager.NameFilterType.LengthZero:
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_NameZero"), SystemType.Text);
				SetNameEmpty ();
				break;
			case FilterManager.NameFilterType.LengthMax:
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_NameMax"), SystemType.Text);
				SetNameEmpty ();
				break;
			default:
				break;
			}

        }

		void SetNameEmpty()
		{
			mTempCreateName = string.Empty;
            mlblCreatName.text = mTempCreateName;
		}

        void OnRandomClick()
        {
            // Generates a name from the language version, the hero's area name type and the
            // current name. The result is stored as the last random name, the pending name and the
            // field text.
            if (randomData == null)
            {
                randomData = API.Serial.GetSerializer<RandomNameSerializer>();
            }
            string strRandom = randomData.GetRandomName(Language.LanguageVersion.ToString(), mAreaNameType.ToString(), mTempCreateName);

            mStrRandomName = strRandom;
            mTempCreateName = strRandom;
            mlblCreatName.text = mTempCreateName;
        }

        #region OnHeroFilterClick 英雄查询
        // 英雄筛选
        private void OnSelHeroItem(BubbleEventBase bEvent)
        {
            // Ignores events that are not BubbleEvent or that carry no RoleHeroCellData. After
            // applying the hero, it marks the cell's index as selected and redraws the cells.
            BubbleEvent lvEvent = bEvent as BubbleEvent;
            if(lvEvent == null){
                return;
            }

			RoleHeroCellData cellData = lvEvent.data.GetObject(0) as RoleHeroCellData;
			if (cellData == null) {
				return;
			}
			
            OnSelHeroItem(cellData.generalID, cellData.heroID, cellData.areaNameType, cellData.index);

			mHeroScroll.SelectedIndex = cellData.index;
			mHeroScroll.RefreshCells();
        }

        private void OnSelHeroItem(string generalID, int heroID, int areaType, int index)
        {
            // Both portrait images show the same 2048 hero photo.
            if (mHeroImage != null)
            {
                API.UITools.SetRawImage(mHeroImage, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(generalID));
		    }
            if (mHeroImage2 != null)
            {
                API.UITools.SetRawImage(mHeroImage2, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(generalID));
            }

            // heroID goes into the create-role request and areaType feeds the random name
            // generator.
            mChooseGeneralIndex = heroID;
            mAreaNameType = areaType;

            OnRefreshHeroPanel();
        }

        /// <summary>
        /// Empty hook.
        /// </summary>
        public void OnRefreshHeroPanel() 
        {
        }

        #endregion


        void HeadGridInit()
        {
        }
			
        private void RefreshHeadIconData()
        {
            // Builds one cell per DRoleHeadRoleSer entry and returns early when the serializer or
            // its data is missing or empty. With language CanNotFind, ChinaAreaNameType is used
            // instead of AreaNameType.
            DRoleHeadRoleSer ParameterSer = API.Serial.GetXmlSerializer<DRoleHeadRoleSer>(string.Empty);

            if (ParameterSer == null)
            {
                return;
            }

            DRoleHeadRoleInfo[] RoleInfo = ParameterSer.Data;

            if (RoleInfo == null || RoleInfo.Length < 1)
            {
                return;
            }
				
            var cellList = new List<RoleHeroCellData>();
            for (var i = 0; i < RoleInfo.Length; i++) {
				if (Language.LanguageVersion == Language.LanguageType.CanNotFind) {
					// The loop index is stored as the cell index, which later becomes
					// SelectedIndex.
					cellList.Add (new RoleHeroCellData (RoleInfo[i].RoleConfig, RoleInfo [i].ID, RoleInfo[i].ChinaAreaNameType, i));
				} else {
					cellList.Add (new RoleHeroCellData (RoleInfo[i].RoleConfig, RoleInfo [i].ID, RoleInfo[i].AreaNameType, i));
				}
            }

            // Clears before filling so a repeat show does not stack cells, then refills from the
            // top.
            mHeroScroll.ClearCells(false);

            mHeroScroll.SetObjectsToFill(new ArrayList(cellList));

            mHeroScroll.RefreshCells();
            mHeroScroll.RefillCells(0);

            mHeroScroll.SelectedIndex = 0;
			// Selecting cell 0 sets the portrait, hero id and area type before the player picks
			// anything.
			OnSelHeroItem (cellList [0].generalID, cellList [0].heroID, cellList [0].areaNameType, 0);

            // A refreshed list re-enables the sure button and drops any pending timeout.
            if (mbtnSure != null)
            {
                mbtnSure.interactable = true;
            }

            if (Helper.Timer.IsHaveTimer(FixingCreatingRoleTimerHandler))
            {
                Helper.Timer.DestroyTimer(FixingCreatingRoleTimerHandler);
            }
        }
		
		public void DestroyRoll() 
		{
			// Nulls mHeroScroll after cleanup so a second call does nothing.
			if (mHeroScroll != null) {
				mHeroScroll.ClearCells(false);
				mHeroScroll.RemoveEventListeners();

				mHeroScroll = null;
			}
		}


        /// <summary>
        /// 地图初始化
        /// </summary>
        void MapStart()
        {
            // Fetches the map nodes and wires the drag callback and buttons. The relocation button
            // shows only after a province was chosen while there is no main city. The cooldown
            // comes from the server time, and the fog texture loads asynchronously.
            mMapNode = GetChild("MapNode");

            mDragMapImage = GetChild<CImage>("MapNode/Image/DragMap");
 			mDragMapHandle = mDragMapImage.gameObject.GetComponent<DragableMap>();
			// Drag movement reports through UpdateWindowCenter, which moves curMapCenter and
			// refreshes fragments.
			mDragMapHandle.SetOnMapCenterHandler = UpdateWindowCenter;
            mMapFragmentParent = GetChild("MapNode/Image/DragMap/MapFragments");
            mTempFragmentParent = GetChild("MapNode/Image/DragMap/TempFragments");
            mProvinceFragmentParent = GetChild("MapNode/Image/DragMap/ProvinceFragments");
            mChooseFragmentParent = GetChild("MapNode/Image/DragMap/ChooseFragments");

            mBtnMapImage = GetChild<CButton>("MapNode/Image/DragMap");

            mBtnMapImage.onClick.AddListener(OnClickMapHandler);

            mPointRect = GetChild<RectTransform>("MapNode/Image/DragMap/Attach/point");
            mCursur = GetChild("MapNode/Image/DragMap/Attach/point/cursor");

            mChooseProvince = GetChild<Button>("MapNode/Image/ProvinceInfo/ButtonSure");
            if (mChooseProvince != null)
            {
                mChooseProvince.onClick.AddListener(SureSendProvince);
                // The sure button starts off and turns on with the first map click.
                mChooseProvince.interactable = false;
            }


            mVargantButton = GetChild<CButton>("MapNode/Image/ProvinceInfo/ButtonVargant");
            if (mVargantButton != null)
            {
                mVargantButton.onClick.AddListener(OnClickVargant);
                if (API.Role.IsAlreadyChooseProvince() && !API.Role.IsMainCityExist)
                {
                    mVargantButton.gameObject.SetActive(true);
                } else
                {
                    mVargantButton.gameObject.SetActive(false);
                }
            }
            mVargantCDText = GetChild<CText>("MapNode/Image/ProvinceInfo/VargantCDBG/VargantCD");
            if (mVargantCDText != null)
            {
                // Remaining cooldown is VagrantTime minus the server timestamp. A value of 90
                // starts a 90 count timer and disables the button; 0 or less hides the cooldown
                // node and enables the button.
                long cdTime = API.Role.VagrantTime - API.GameTime.GetServerTimestamp;
                if (cdTime > 0)
                {
                    if (Helper.Timer.IsHaveTimer(VargantTimerHandler))
                    {
                        Helper.Timer.DestroyTimer(VargantTimerHandler);
                    }
                    Helper.Timer.CreateCountTimer(VargantTimerHandler, cdTime, OnVargantTimerHandler);
                    if (mVargantButton != null)
                    {
                        mVargantButton.interactable = false;
                    }
                }else 
                {
                    mVargantCDText.transform.parent.gameObject.SetActive(false);
                    if (mVargantButton != null)
                    {
                        mVargantButton.interactable = true;
                    }
                }
            }
            mProvinceText = GetChild<CText>("MapNode/Image/ProvinceInfo/Content");
            mProvinceInfoNode = GetChild("MapNode/Image/ProvinceInfo");
            // Starts with the "please choose" text.
            ShowOneProvinceInfo(0);

            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.ReLoad_Map_Effect_Path, "Fog"), OnLoadFogTextureComplete, null);

            mInfoResourceFather = GetChild("MapNode/Image/DragMap/Attach/StateNodeFather").transform;
            mInfoResourceObj = GetChild("MapNode/Image/DragMap/Attach/StateNodeFather/StateNode");
            mTextTagsParent = GetChild("MapNode/Image/DragMap/Attach/TextTags");
            mTextModel = GetChild("MapNode/Image/DragMap/Attach/TextTags/TextTag");

            // Points the choose-province map level at mChooseFragmentParent.
            SetParentTransform();
            
        }

        void OnVargantTimerHandler(int iCount, VarStore varStore)
        {
            // iCount is the remaining seconds. 3725 becomes 1h 2m 5s with TimeType1, 125 becomes
            // 2m 5s with TimeType2, and 45 uses TimeType3. At 0 the button is enabled and the
            // cooldown node hidden.
            if (mVargantCDText != null)
            {
                if (iCount > 0)
                {
                    // TimeSpan(0,0,s) normalizes the seconds into hours, minutes and seconds.
                    System.TimeSpan toNow = new System.TimeSpan(0, 0, Convert.ToInt32(iCount));
                    string time = string.Empty;
                    if (toNow.Hours > 0)
                    {
                        time = API.Text.GetUIString("TimeType1", toNow.Hours, toNow.Minutes, toNow.Seconds);
                    }

                    if (toNow.Hours == 0 && toNow.Minutes  > 0)
                    {
                        time = API.Text.GetUIString("TimeType2", toNow.Minutes, toNow.Seconds);
                    }

                    if (toNow.Hours == 0 && toNow.Minutes == 0)
                    {
                        time = API.Text.GetUIString("TimeType3", toNow.Seconds);
                    }
                    mVargantCDText.text = API.Text.GetUIString("UIRedeployCD", time);
                    if (mVargantButton != null)
                    {
                        mVargantButton.interactable = false;
                    }
                    mVargantCDText.transform.parent.gameObject.SetActive(true);
                }
                else
                {
					if (mVargantButton != null)
                    {
                        mVargantButton.interactable = true;
                    }
                    mVargantCDText.transform.parent.gameObject.SetActive(false);
				}
            }
        }

        //设置地图Parent
        void SetParentTransform()
        {
            API.MapTools.SetParentTrans(MapTools.MapLevel.CreateRole_ChooseProvince, mChooseFragmentParent.transform);
        }

        void OnLoadFogTextureComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            Texture tex = oAsset as Texture;
            // A failed load leaves mTempFogTexture unchanged.
            if (tex != null)
            {
                mTempFogTexture = tex;
            }
        }

		private void MapShow()
		{
			// Continent 1's center is the initial map point; without it mInitX and mInitY stay at
			// their previous values. The map is drawn only when GetProvinceState calls InitMapInfo
			// after the requested state reply is applied.
			mContinentSerializer = API.Serial.GetSerializer<CreateRole_ContinentSerializer>();
			mProvinceStateSerializer = API.Serial.GetSerializer<CreateRole_ProvinceStateSerializer>();

			mContinentDic = mContinentSerializer.GetDic();

			if (mContinentDic.ContainsKey(1))
			{
				mInitX = mContinentDic[1].CenterPosX;
				mInitY = mContinentDic[1].CenterPosY;
			}

			VarStore varStore = VarStore.CreateVarStore();
			BubbleEvent evt0 = new BubbleEvent(SEND_PROVINCE_STATE_REQUEST, varStore);
			DispatchEvent(evt0);
		}

        void OnMapRegionNameHandler(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            // Creates one label per WorldTextsBorn entry and destroys the serializer afterwards.
            if (serializer != null)
            {
                WorldTextsBornSerializer dataSerizlizer = serializer as WorldTextsBornSerializer;
                WorldTextsBornInfo[] datas = dataSerizlizer.Datas;
                if (datas != null)
                {
                    for (int i = 0; i < datas.Length; i++)
                    {
                        CreateRegionName(datas[i]);
                    }
                }

                serializer.Destroy();
            }
        }



        void OnHideMap()
        {
            // Removes map listeners, nulls the relocation button, and clears the map pool and
            // MapTools state.
            if (mBtnMapImage != null)
                mBtnMapImage.onClick.RemoveListener(OnClickMapHandler);

            if (mChooseProvince != null)
            {
                mChooseProvince.onClick.RemoveListener(SureSendProvince);
            }

            if (mVargantButton != null)
            {
                mVargantButton.onClick.RemoveListener(OnClickVargant);
                mVargantButton = null;
            }

			MapPoolManager.INSTANCE.ClearPool ();
            API.MapTools.Clear();
        }


        void InitMapInfo()
        {

            // Order matters: province colours need the unknown-area pass, and SetPosition must set
            // pixels before ShowMapTo reads them in PointPosDelta. Labels load asynchronously
            // after the map is placed.
            API.MapTools.InitCreatRoleInfo();

            API.MapTools.SetUnknowArea(ref mProvincePosDic);

			RegionClass tempInfo = WorldMapManager.Instance.GetRegionClass_CreateRole();

			API.MapTools.SetOneProvinceStateColor(mProvincePosDic, mProvinceStateSerializer, tempInfo);

            SetPosition(mInitX, mInitY);

            ShowMapTo(mScaleUI , mInitX, mInitY);


            API.Serial.GetSerializerAsync<WorldTextsBornSerializer>(OnMapRegionNameHandler);
        }

        void SetPosition(int dataX, int dataY)
        {
            // The flag pixel and mMapPos both start at the minimap point of the initial data
            // coordinates.
            IntVector2 mapPos = WorldMapManager.Instance.DataCoordToMiniMap(dataX,dataY);
            mMapPos.x = mapPos.x;
            mMapPos.y = mapPos.y;
            this.pixels.x = mapPos.x;
            this.pixels.y = mapPos.y;
        }

        //创建地图区域
        void CreateRegionName(WorldTextsBornInfo info)
        {
            // Clones the label model, names it by ID, rotates it by Rotation + 45 degrees and
            // hides its city icon. It then offsets it from mMapCenter scaled by mScaleUI: center
            // (500,400) and entry (520,380) at 0.55 give (11, 11).
            if (mTextTagsParent != null && mTextModel != null)
            {
                GameObject tempGameObject = Helper.Asset.Instantiate(mTextModel, mTextTagsParent.transform) as GameObject;
                tempGameObject.name = info.ID.ToString();
                tempGameObject.SetActive(true);
                Vector3 tempAngle = tempGameObject.transform.localEulerAngles;
                tempAngle.z = info.Rotation + 45;
                tempGameObject.transform.localEulerAngles = tempAngle;
                tempGameObject.transform.localPosition = Vector3.zero;
                CText _TextTag = API.UITools.GetChild<CText>("Content", tempGameObject);
				if (_TextTag != null) {
					_TextTag.text = API.Text.GetRegionString(info.RegionStting);
					_TextTag.fontSize = info.TextSize;
				}
                CImage _CityImage = API.UITools.GetChild<CImage>("City", tempGameObject);
                if (_CityImage != null)
                {
                    _CityImage.gameObject.SetActive(false);
                }
                RectTransform _rectTransform = tempGameObject.GetComponent<RectTransform>();
                if (_rectTransform != null)
                {
                    Vector2 tempPos;
                    tempPos.x = -(this.mMapCenter.x - info.X) * mScaleUI;
                    tempPos.y = (this.mMapCenter.y - info.Y) * mScaleUI;


                    _rectTransform.anchoredPosition = tempPos;
                }
            }

        }

        void OnClickMapHandler()
        {
            // Clicks that end a drag, or arrive while a click reply is pending, are ignored.
            if (mDragMapHandle.bDragging)
            {
                return;
            }

			if (mClickState == ClickState.clicknow)
			{
				return;
			}

			if (mChooseProvince != null) {
				mChooseProvince.interactable = true;
			}
            // Moves the flag to the mouse and recomputes pixels before the region lookup.
            UpdateFlagPos(Input.mousePosition);
            string cityName = string.Empty;
            int id = WorldMapManager.Instance.GetRegionId_CreateRole(pixels.x, pixels.y, ref cityName);

            mCurProvinceId = id;
			mCurCityName = cityName;
            // -1 means no region under the point.
            if (id != -1)
            {
                if (IsOpenProvinceID(id) && API.MapTools.IsRealRegionType(id))
                {
                    // An open, real region sends a CREATE_ROLE custom message with int 0 and
                    // blocks clicks until RefreshStateInfo handles the reply. Other points only
                    // show the "not open" text.
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(0);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, varStore);
					mClickState = ClickState.clicknow;
                }else
				{
					ShowOneProvinceInfo(2);
				}
            }else
			{
				ShowOneProvinceInfo(2);
			}
        }

        bool IsOpenProvinceID(int fProvinceID)
        {
            CreateRole_ProvinceInfo provinceInfo = null;
            if (mProvincePosDic.TryGetValue(fProvinceID, out provinceInfo))
            {
                // Both state 1 and state 2 count as open; unknown ids do not.
                return provinceInfo.mShowState == 1 || provinceInfo.mShowState == 2;
            }
            return false;
        }

        void OnPressMapHandler()
        {
            if (mDragMapHandle.bDragging)
            {
                return;
            }

            UpdateFlagPos(Input.mousePosition);
        }

        void OnUpMapHandler()
        {
            
        }

        private void ShowOneProvinceInfo(int fStateValue)
        {
            // 0 prompts to choose, 1 shows "name:description" from mCurCityName and its "_DES"
            // key, and 2 shows the "not open" text; other values leave the text unchanged.
            switch (fStateValue)
            {
                case 0:
                    mProvinceText.text = API.Text.GetUIString("CreateRole_PleaseChoose");
                    break;
                case 1:
                    mProvinceText.text = API.Text.GetRegionString(mCurCityName) + ":" + API.Text.GetRegionString(mCurCityName + "_DES");
                    break;
                case 2:
                    mProvinceText.text = API.Text.GetUIString("CreateRole_NoOpenProvince");
                    break;
                default:
                    break;
            }
            
        }


        void SureSendProvince()
        {
            // Re-checks the stored province because the flag may sit on a region that is closed,
            // not real, or missing (-1).
            if (mCurProvinceId > 0 && IsOpenProvinceID(mCurProvinceId) && API.MapTools.IsRealRegionType(mCurProvinceId))//成功
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mCurProvinceId);
                varStore.AddInt((int)mCreateSceneType);
                BubbleEvent evt = new BubbleEvent(SEND_PROVINCE_CHOOSE_REQUEST, varStore);
                DispatchEvent(evt);
            }
			else
			{
                // A failed choice resets the flag and then prompts exactly like re-selecting the
                // same region toggle.
                if (mChooseProvince != null)
                {
                    mChooseProvince.interactable = false;
                }

					UpdataFlagPosByRectPos(new Vector2(0, 0));

					string cityName = string.Empty;

					int id = WorldMapManager.Instance.GetRegionId_CreateRole(pixels.x, pixels.y, ref cityName);
					mCurProvinceId = id;
					mCurCityName = cityName;
					ShowOneProvinceInfo(2);

				if (mOpenRegionData != null) {
					string nameStr = "Born_SuperRigon" + (mToggleIndex + 1);
					string tipStr = API.Text.GetUIString(nameStr);
					if (mOpenRegionData.ContainsKey(mToggleIndex+1)) {
						int value = mOpenRegionData[mToggleIndex+1];
                            if (value > 0)
                            {
                            string tip = API.Text.GetUIString("CreatPowerPanel002", args: new object[] { tipStr, tipStr });
                            API.CommonUI.ShowMsgBox(tip, MessageBoxType.OK_CANCEL, ToggleMsgOkCallBack1);
							} else {
                            string tip = API.Text.GetUIString("CreatPowerPanel003", args: tipStr);
                            API.CommonUI.ShowMsgBox(tip, MessageBoxType.OK_CANCEL, ToggleMsgOkCallBack2);
							}
						
					}
				}
			}
        }

		void OnClickVargant()
		{
			// The store with int 8 rides along as message box data and is forwarded unchanged in
			// SEND_VARGANT_REQUEST when the player confirms.
			VarStore temp = VarStore.CreateVarStore();
			temp.AddInt (8);
			API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_VargantTips01"), MessageBoxType.OK_CANCEL, OnMsgBoxSureReborn, temp,null,null,string.Empty, string.Empty, string.Empty, false, false);
		}

		private void OnMsgBoxSureReborn(VarStore store) 
		{
			BubbleEvent evt = new BubbleEvent(SEND_VARGANT_REQUEST, store);
			DispatchEvent(evt);
		}

        private void UpdateFlagPos(Vector2 screenPos)
        {
            Vector3 localPosition;
            // Projects the screen point onto the canvas plane, converts it into the drag map's
            // local space and then updates the flag. If the projection fails the flag does not
            // move.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(this.mDragMapImage.canvas.transform as RectTransform, screenPos, this.mDragMapImage.canvas.worldCamera, out localPosition))
            {
                localPosition = this.mDragMapImage.transform.InverseTransformPoint(localPosition);
                UpdataFlagPosByRectPos(localPosition);
            }
        }

        private void UpdataFlagPosByRectPos(Vector2 rectPos)
        {
            // pixels = mMapPos + offset / Scale, with y inverted. mMapPos (600,300), Scale 0.55
            // and offset (55,-110) give (700, 500); each term truncates toward zero.
            mPointRect.anchoredPosition = rectPos;
            Vector2 position = this.mPointRect.anchoredPosition;
            int x = (int)this.mMapPos.x + (int)((float)position.x / API.MapTools.Scale);
            int y = (int)this.mMapPos.y - (int)((float)position.y / API.MapTools.Scale);
            pixels.x = x;
            pixels.y = y;
        }

        //数据图世界坐标转小地图坐标
        void ShowMapTo(float scale = 2, int mapX = 0, int mapY = 0)
        {
            // Drift is turned off for the jump. The flag offset at the old scale times new/old
            // gives the offset at the new scale. LimitDeltaVect turns that into a clamped origin
            // for the drag image, and the fragments around the new center are then created.
            mDragMapHandle.CanDrift = false;
            float delScale = scale / originScale;
            originScale = scale;
            IntVector2 centerData = WorldMapManager.Instance.DataCoordToMiniMap(mapX, mapY);
            mMapCenter = centerData;
            curMapCenter = mMapCenter;
            // Read before MapTools.Scale is updated below, so this is still the offset at the old
            // scale.
            Vector2 deltaVec = -PointPosDelta();
            deltaVec.x *= delScale;
            deltaVec.y *= delScale;
            Vector2 originPos = Vector2.zero;
            API.MapTools.LimitDeltaVect(ref deltaVec, ref originPos, API.MapTools.CreateRoleLimitVec, mMapCenter, scale, mDragMapHandle);
            mDragMapImage.rectTransform.anchoredPosition = originPos;
            mDragMapHandle.scale = scale;
            API.MapTools.Scale = scale;
            mPointRect.anchoredPosition = mPointRect.anchoredPosition * delScale;

            // Both fragment sets record the visible list so later refreshes can tell new fragments
            // from ones that left.
            List<int> allFragsNum = API.MapTools.MapBigFragmentNumbers(curMapCenter, API.MapTools.Scale);
            API.MapTools.AddOldFragments(allFragsNum);
            API.MapTools.AddOldFragments_temp(allFragsNum);

            for (int i = 0 ; i < allFragsNum.Count; i++)
            {
                int fragmentIndex = allFragsNum[i];
                API.MapTools.CreateAreaFragmentTexture(mMapCenter, fragmentIndex, MapTools.MapLevel.CreateRole_ChooseProvince, ResourceDefine.AREA_BIG_SIDE_FRAGINDEX);
            }
        }

        void UpdateWindowCenter(Vector2 deltaVec)
        {
            // Mixes the drag delta's axes with factors of about 0.7071 and divides by scale to get
            // a data offset. Delta (10,0) at scale 0.5 with center (500,400) gives rotAngle (7.07,
            // -7.07) and a new center of (485, 414).
            Vector2 rotAngle;
            rotAngle.x = (deltaVec.x - deltaVec.y) * 0.35355f * 2;
            rotAngle.y = -(deltaVec.x + deltaVec.y) * 0.35355f * 2;

            curMapCenter.x = (int)(mMapCenter.x - rotAngle.x / API.MapTools.Scale);
            curMapCenter.y = (int)(mMapCenter.y - rotAngle.y / API.MapTools.Scale);

            FreshMapUI();

        }

        void FreshMapUI()
        {
            // Fragment refresh is skipped above scale 1. Otherwise it creates fragments that came
            // into view, removes ones that left, and records the visible set only when something
            // changed.
            if (API.MapTools.Scale > 1f)
            {
                return;
            }
            List<int> allFragsNum = new List<int>();
            allFragsNum = API.MapTools.MapBigFragmentNumbers(curMapCenter, API.MapTools.Scale);
            //检测需要加载和卸载的
            List<int> tempList = API.MapTools.GetNewMapFragments(allFragsNum);
            bool isChanged = false;
            if (tempList.Count > 0)
            {
                isChanged = true;
                for (int i = 0; i < tempList.Count; i++)
                {
                    int index = tempList[i];
                    API.MapTools.CreateAreaFragmentTexture(mMapCenter, index, MapTools.MapLevel.CreateRole_ChooseProvince, ResourceDefine.AREA_BIG_SIDE_FRAGINDEX);
                }
            }
            List<int> outList = API.MapTools.GetOutMapFragments(allFragsNum);
            if (outList.Count > 0)
            {
                isChanged = true;
                for (int i = 0; i < outList.Count; i++)
                {
                    int index = outList[i];
                    API.MapTools.RemoveOutAreaFragment(index);
                }

            }

            if (isChanged)
            {

                API.MapTools.AddOldFragments(allFragsNum);
            }
        }

        //修复地块加载bug
        void RefreshWindow(VarStore varStore)
        {
            mapFrameLoadHelper.mIsHasFramCallNow = true;
            mapFrameLoadHelper.mIsOverItem = false;
            int tempVer = Time.frameCount; 

            //地图中心偏移量
            Vector2 centerDelta = Vector2.zero;
            centerDelta.x = varStore.GetFloat(0);
            centerDelta.y = varStore.GetFloat(1);
            int keyNum = varStore.GetInt(2);   //括号保存到queue里的key

            //地块变化通知偏移量
            Vector2 rotAngle;
            rotAngle.x = (centerDelta.x - centerDelta.y) * 0.35355f * 2;
            rotAngle.y = -(centerDelta.x + centerDelta.y) * 0.35355f * 2;

            curMapCenter.x = (int)(mMapCenter.x - rotAngle.x / API.MapTools.Scale);
            curMapCenter.y = (int)(mMapCenter.y - rotAngle.y / API.MapTools.Scale);
            List<int> allFragsNum = API.MapTools.MapFragmentNumbers(curMapCenter);
            
            List<int> tempList = API.MapTools.GetNewMapFragments(allFragsNum);
            bool _isAdd = false;
            if (tempList.Count > 0)
            {
                for (int i = 0; i < tempList.Count; i++)
                {
                    int index = tempList[i];
                    mapFrameLoadHelper.AddResLoadNum(index, ref _isAdd, NextFrameCall, tempVer);
                }
                if (_isAdd)
                {
                    mapFrameLoadHelper.AddLastFrameAction(allFragsNum, NextShowCall, tempVer, curMapCenter);
                }
                else
                {
                    mapFrameLoadHelper.mIsOverItem = true;
                }
            }
            else
            {
                mapFrameLoadHelper.mIsOverItem = true;
            }

            mapFrameLoadHelper.RemoveKeyNum(keyNum);

            //没有加载到地图碎片可以判断为结束缩放，拖拽消息队列下一个消息（绑定在加载地图碎片的委托里了）
            if (mapFrameLoadHelper.mIsOverItem && !_isAdd)
            {
                mapFrameLoadHelper.mIsHasFramCallNow = false;
                mapFrameLoadHelper.RemoveCallQueue();
            }
        }

        //加载地块委托
        void NextFrameCall(VarStore var)
        {
            int fragmentIndex = var.GetInt(0);
            int tempVer = var.GetInt(1);
            API.MapTools.CreateAreaFragmentTexture(mMapCenter, fragmentIndex, MapTools.MapLevel.CreateRole_ChooseProvince, ResourceDefine.AREA_BIG_SIDE_FRAGINDEX);
        }

        //地块加载结束后的委托
        void NextShowCall(VarStore var)
        {
            int tempVer = var.GetInt(0);
            List<int> allFragsNum = var.GetObject(1) as List<int>;
            int keyNum = var.GetInt(2);

            List<int> outList = API.MapTools.GetOutMapFragments(allFragsNum);
            if(outList!=null&&outList.Count>0)
            {
                for (int i = 0; i < outList.Count; i++)
                {
                    int index = outList[i];
                    API.MapTools.RemoveOutAreaFragment(index);
                    //卸载地块时移除预加载回调
                    mapFrameLoadHelper.RemoveKeyNum(index);
                }
            }

            API.MapTools.AddOldFragments(allFragsNum);

            mapFrameLoadHelper.RemoveKeyNum(tempVer);

            mapFrameLoadHelper.mIsOverItem = true;
            mapFrameLoadHelper.mIsHasFramCallNow = false;
            mapFrameLoadHelper.RemoveCallQueue();
        }

        Vector2 PointPosDelta()
        {
            Vector2 toPosition = Vector2.zero;
            // Offset of the flag pixel from mMapCenter in UI units; y is inverted because screen y
            // grows upward.
            toPosition.x = (pixels.x - mMapCenter.x) * API.MapTools.Scale;
            toPosition.y = -(pixels.y - mMapCenter.y) * API.MapTools.Scale;
            return toPosition;
        }


		public Vector3 GetProvinceUIPos(int coordX, int coordY)
		{
			// Same transform as PointPosDelta applied to data coordinates, giving a position
			// relative to mMapCenter at the current scale.
			Vector3 pos = Vector3.zero;
			IntVector2 mapCoord = WorldMapManager.Instance.DataCoordToMiniMap(coordX, coordY);
			pos.x = (mapCoord.x - mMapCenter.x) * API.MapTools.Scale;
            pos.y = -(mapCoord.y - mMapCenter.y) * API.MapTools.Scale;
			return pos;
		}
			

		/// <summary>
		/// Applies the province-state reply from the server. Args 0..2 are skipped; index 3 holds
		/// the count N, followed by N (provinceID, showState) pairs. Example: N=2 gives ids at 4
		/// and 6 and states at 5 and 7. Each id is counted once per reply into the region totals,
		/// so a repeated id updates its state without being counted twice.
		/// </summary>
		public void GetProvinceState(VarStore args)
        {
			// Args 0 to 2 are skipped and the tallies are rebuilt, but mProvincePosDic keeps
			// provinces from earlier replies. After the tallies, InitMapInfo draws the map. If
			// regions 3 and 4 both have no state-2 province, the busiest region is toggled on.
			// With no open province anywhere the player is sent back to login; otherwise
			// ToggleMsgOkCallBack2 picks a region.
			int index = 3;
			int tempProvinceID = 0;
			int tempShowState = 2;

			int num = args.GetInt (index++); //开放省份数目

			mRegionData.Clear ();
			mOpenRegionData.Clear ();
			HashSet<int> seenIds = new HashSet<int>();

			for (int i = 0; i < num; ++i) {
				tempProvinceID = args.GetInt (index++);
				tempShowState = args.GetInt (index++);

				if(seenIds.Add(tempProvinceID))
				{
					CreateRole_ProvinceInfo tempInfo;
					if (!mProvincePosDic.TryGetValue(tempProvinceID, out tempInfo))
					{
						tempInfo = new CreateRole_ProvinceInfo();
						tempInfo.ProvinceID = tempProvinceID;
						mProvincePosDic.Add(tempProvinceID, tempInfo);
					}
					// The state is overwritten even for provinces known from an earlier reply.
					tempInfo.mShowState = tempShowState;
                    int rigionId = (tempProvinceID / 1000);
                    if (!mRegionData.ContainsKey(rigionId))
                    {
						int temp = 0;
						// A new region starts at 1 if this province is state 2, otherwise 0, so
						// every region seen appears as a key.
						if (tempShowState == 2) {
							temp += 1;
						}
                        mRegionData.Add(rigionId, temp);
                    }else
					{
						int temp = mRegionData[rigionId];
						if (tempShowState == 2)
						{
							temp += 1;
							mRegionData[rigionId] = temp;
						}
					}

					if (!mOpenRegionData.ContainsKey(rigionId)) {
						int temp = 0;
						if (tempShowState == 2 || tempShowState == 1) {
							temp += 1;
						}
						mOpenRegionData.Add (rigionId,temp);
					} else {
						int temp = mOpenRegionData [rigionId];
						if (tempShowState == 2 || tempShowState == 1) {
							temp += 1;
							mOpenRegionData [rigionId] = temp;
						}
					}
				}else
				{
					//重复数据 修改状态
					mProvincePosDic [tempProvinceID].mShowState = tempShowState;

					LogHelper.LogWarning ("GetProvinceState server send same id! provinceID:" + tempProvinceID);
				}
            }

            // Drawn after the tallies so colours use the updated states.
            InitMapInfo();

			bool isHaveRegion_3 = true;
			bool isHaveRegion_4 = true;

			int maxNum = 0;
            int MaxRegionIDPlayer = 0;
            int MaxRegionIDSelect = 0;

            foreach (int id in mRegionData.Keys)
            {
                // Strict comparison keeps the first region in key order on ties; a result of 0
                // means no region has a state-2 province.
                int temp = mRegionData[id];
                if (temp > maxNum)
                {
                    MaxRegionIDPlayer = id;
                    maxNum = temp;
                }
            }

			foreach (int id in mOpenRegionData.Keys) {
				if (mOpenRegionData.ContainsKey (id)) {
					int temp = mOpenRegionData [id];
					// Despite its name this holds the largest open-province count of any region,
					// not a region id.
					if (temp > MaxRegionIDSelect) {
						MaxRegionIDSelect = temp;
					}
				}
			}
            
			// A region missing from the reply counts as present, so this test only fails for a
			// region that appeared with zero state-2 provinces.
			if (mRegionData.ContainsKey(3) && mRegionData[3] <= 0) {
				isHaveRegion_3 = false;
			}

			if (mRegionData.ContainsKey(4) && mRegionData[4] <= 0) {
				isHaveRegion_4 = false;
			}

			if (!isHaveRegion_3 && !isHaveRegion_4 && MaxRegionIDPlayer != 0 && mSelectArenaToggle != null) {
				string TogglePath = "MapNode/SelectArea/CToggleGroup/Toggle_" + (MaxRegionIDPlayer - 1);
				CToggle firstRegion = GetChild<CToggle> (TogglePath);

				if (firstRegion != null) {
					firstRegion.isOn = true;
				}
			}
				
			// No open province anywhere: the OK button returns to login through MsgOkCallBack.
			if (MaxRegionIDSelect <= 0) {


                string tip = API.Text.GetUIString("CreatPowerPanel001");
                API.CommonUI.ShowMsgBox(tip, MessageBoxType.OK, MsgOkCallBack);
			} else {
				ToggleMsgOkCallBack2 (null);
			}
        }

        public void MsgOkCallBack(VarStore var)
        {
            API.Setting.BackToLogin();
        }

        public void RefreshStateInfo(VarStore args)
        {
            // The state serializer is loaded again if it is missing or empty, because recolouring
            // needs it.
            if (mProvinceStateSerializer == null || mProvinceStateSerializer.GetDic().Count == 0)
            {
                mProvinceStateSerializer = API.Serial.GetSerializer<CreateRole_ProvinceStateSerializer>();
            }
            // Same layout as GetProvinceState. Only known, normal provinces whose state changed
            // are updated and recoloured; unknown ids are logged and skipped.
            int index = 3;
            int tempProvinceID = 0;
            int tempShowState = 2;

            int num = args.GetInt(index++); //开放省份数目

            Dictionary<int, CreateRole_ProvinceInfo> tempDic = new Dictionary<int, CreateRole_ProvinceInfo>();

            for (int i = 0; i < num; ++i)
            {
                tempProvinceID = args.GetInt(index++);
                tempShowState = args.GetInt(index++);

                if (mProvincePosDic.ContainsKey(tempProvinceID))
                {
                    if (API.MapTools.IsNormalProvince(tempProvinceID))
                    {
                        if (tempShowState != mProvincePosDic[tempProvinceID].mShowState)
                        {
                            mProvincePosDic[tempProvinceID].mShowState = tempShowState;
                            tempDic.Add(tempProvinceID, mProvincePosDic[tempProvinceID]);
                        }
                    }
                }else 
                {
                    LogHelper.LogWarning("RefreshStateInfo server send new id maybe serverData has error!!provinceID:" + tempProvinceID);
                }
            }

            if (tempDic.Count > 0)
            {
                RegionClass tempInfo = WorldMapManager.Instance.GetRegionClass_CreateRole();
                //更新数据
                API.MapTools.SetOneProvinceStateColor(tempDic, mProvinceStateSerializer, tempInfo);
            }


            // Unblocks map clicks held by OnClickMapHandler.
            mClickState = ClickState.normal;

            // Redraws the chosen-province highlight at the flag pixel, then shows the name and
            // description of mCurCityName.
            API.MapTools.RefreshChooseTexture(pixels.x,pixels.y,mProvincePosDic, mProvinceStateSerializer);

            ShowOneProvinceInfo(1);
        }


		/// <summary>
		/// 相对屏幕坐标偏移
		/// </summary>
		/// <param name="wInfo">Position.</param>
        void GoToPos(Vector2 wInfo)
		{
            // Moves the drag image so the target is centered: the data offset from mMapCenter is
            // scaled, then its axes are mixed and divided by 1.4142. Center (500,400), target
            // (480,400) at scale 0.5 give rotAngle (10,0) and position (7.07, -7.07). This
            // position is set directly, without LimitDeltaVect.
            Vector2 rotAngle;
            rotAngle.x = (mMapCenter.x - wInfo.x) * API.MapTools.Scale;
            rotAngle.y = (mMapCenter.y - wInfo.y) * API.MapTools.Scale;
            Vector2 delatPos = Vector2.zero;
            delatPos.x = (rotAngle.x - rotAngle.y) / 1.4142f;
            delatPos.y = -(rotAngle.x + rotAngle.y) / 1.4142f;

            // curMapCenter jumps straight to the target so FreshMapUI loads fragments around it.
            curMapCenter.x = (int)wInfo.x;
            curMapCenter.y = (int)wInfo.y;
          
            mDragMapImage.rectTransform.anchoredPosition = delatPos;
            FreshMapUI();
        }
    }
}
