/*
 * Drives the top-right part of the main view: resource and currency counters, a minimap with
 * position and region labels, a slide-out list of the player's cities, the world trend label with
 * its red point and new-era effect, and the device clock, network and battery indicators. OnStart
 * looks up each widget by child path under the given node, wires click handlers and subscribes to
 * global events and the island survive role property. OnShow reloads values from the data services
 * and (re)starts the named repeat timers for clock, network and battery. Outside code pushes later
 * changes through the public Set and Update methods. OnDestroy removes the listeners and
 * subscriptions that OnStart added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Most clicks are not handled here but turned into BubbleEvents and passed to DispatchEvent
    /// from BaseMainPart, so a parent panel decides what to open; only the go-to-city and collect
    /// buttons open services directly.
    /// </summary>
    public class RightTopMainPart : BaseMainPart
    {
        private CButton mbtnShowMipMap;
        /// <summary>
        /// True while the city list is slid out; OnStart resets it to false and OnClickShowCityList
        /// flips it on each click.
        /// </summary>
        private bool bFlag;
        private Button mBtnShowCityList;
        private CButton mShopBtn;
        private TweenTransform mShowCityTween;
        private LoopVerticalScrollRect mCityListScrollRect;
        /// <summary>
        /// Rotation given to the switch-display button while the minimap is visible; Vector3.zero
        /// is used while it is hidden.
        /// </summary>
        private Vector3 mNormalRotateArrow = new Vector3(0, 0, -90);
        private MiniMapUI mMiniMapUI;
        private GameObject mMiniMap;
        private Button mBtnMiniMap;
        private CText mTextPoint;

        private Button mBtnGotoCity;
        private Button mbtnCollect;

        /// <summary>
        /// Four asset labels, where slot i shows the resource whose sType is i + 1;
        /// mTextResourceIncrement holds the matching net-income labels at the same indices.
        /// </summary>
        private List<CText> mTextResourceList;
        private List<CText> mTextResourceIncrement;//收入
        private CText mCopprerTex;
        private CText mSilverTex;
        private RectTransform mResourcesRectTrans;
        private Button mbtnOpenWorldMap;
        private CText mlbWorldTrend;
        private CText mlbAreaText;
        private Button mWorldTrendButton;
        private GameObject mEraRedPoint;
        private GameObject mNewEraEffect;

        private RectTransform mRightTopCorner;
        private CButton mbtnResInfo;
        private CButton mSearchBtn;

        //时间，信号，电量
        private CImage mNetQuality;
        private GameObject mNetTip;
        private CImage mBattery;
        private CImage mBatteryStatus;
        private CText mTime;

        //Time
        private const string MAINSHOWTIME = "MainviewBottomLeftTime";

        //Battery
        private const string MAINSHOWPOWER = "MainviewBottomLeftPower";
        /// <summary>
        /// All five values use -1 to mean "not yet read"; the properties below fill them from the
        /// game config on first use and keep them afterwards.
        /// </summary>
        int netLv1 = -1;
        int netLv2 = -1;
        int mBubbleDelayTime = -1;
        int mBubbleMaxPing = -1;
        int mBubbleShowTime = -1;
        /// <summary>
        /// These names are keys in the shared Helper.Timer registry, which is why each timer is
        /// looked up by name before it is created or destroyed.
        /// </summary>
        const string BubbleDelayTimer = "BubbleDelayTimer";
        const string BubbleShowTimer = "BubbleShowTimer";
        const string MAINSHOWNET = "MainviewBottomLeftNet";
        /// <summary>
        /// FreshNetQuality chooses the icon from this network type and from mCurrentPing, comparing
        /// the ping against the NetLv1, NetLv2 and BubbleMaxPing thresholds.
        /// </summary>
        private NetStateType mCurrentNetType;
        private float mCurrentPing;

        public RightTopMainPart()
        {
        }

        public override void OnStart(Transform fFatherNodeTrans, Canvas canvas)
        {
            // The base part is started first; every child lookup below uses paths relative to
            // fFatherNodeTrans.
            base.OnStart(fFatherNodeTrans, canvas);
            bFlag = false;
            mbtnOpenWorldMap = API.UITools.GetChild<Button>("worldnode/MinMap/Buttons/btnOpenWorldMap", fFatherNodeTrans.gameObject);
            mBtnGotoCity = API.UITools.GetChild<Button>("worldnode/GotoCityButton", fFatherNodeTrans.gameObject);
            mBtnGotoCity.onClick.AddListener(OnClickGotoCity);

            mbtnCollect = API.UITools.GetChild<Button>("worldnode/CollectButton", fFatherNodeTrans.gameObject);
            mbtnCollect.onClick.AddListener(OnClickCollect);
            mMiniMap = API.UITools.GetChild("worldnode/MinMap/Map", fFatherNodeTrans.gameObject);
            mTextPoint = API.UITools.GetChild<CText>("worldnode/MinMap/Text", fFatherNodeTrans.gameObject);
            mBtnMiniMap = API.UITools.GetChild<Button>("worldnode/MinMap/Map", fFatherNodeTrans.gameObject);
            mbtnOpenWorldMap.onClick.AddListener(OnClickMiniMapHandler);
            mBtnShowCityList = API.UITools.GetChild<Button>("worldnode/MinMap/Buttons/Image", fFatherNodeTrans.gameObject);
            mBtnShowCityList.onClick.AddListener(OnClickShowCityList);
            mlbAreaText = API.UITools.GetChild<CText>("worldnode/Bg/province", fFatherNodeTrans.gameObject);
            mbtnShowMipMap = API.UITools.GetChild<CButton>("worldnode/MinMap/Buttons/btnSwitchDisplay", fFatherNodeTrans.gameObject);
            mbtnShowMipMap.onClick.AddListener(OnClickMipMap);
            mSearchBtn = API.UITools.GetChild<CButton>("worldnode/MinMap/Buttons/btnSearch", fFatherNodeTrans.gameObject);
            mSearchBtn.onClick.AddListener(OnSearchBtnClick);

            mResourcesRectTrans = API.UITools.GetChild<RectTransform>("Resources", fFatherNodeTrans.gameObject);

            mCityListScrollRect = API.UITools.GetChild<LoopVerticalScrollRect>("worldnode/MinMap/Fav/CityList", fFatherNodeTrans.gameObject);
            // The cell class has to be set before ShowCityList fills the loop scroll rect, because
            // that class is what builds each row.
            mCityListScrollRect.SetCellClass<CityScrollCell>();
            // Rows raise SELECTEDCITY as a bubble event; OnSelectedCityHandler turns it into a
            // request to open the local city fly panel.
            mCityListScrollRect.AddEventListener(BubbleEventType.SELECTEDCITY, new OnBubbleEventHandler(OnSelectedCityHandler));

            mShowCityTween = API.UITools.GetChild<TweenTransform>("worldnode/MinMap/Fav", fFatherNodeTrans.gameObject);

            mShopBtn = API.UITools.GetChild<CButton>("Resources/Damon/Add", fFatherNodeTrans.gameObject);
            // Only the shop button is null-checked here; the other buttons are used as soon as
            // they are looked up.
            if (mShopBtn != null)
            {
                mShopBtn.onClick.AddListener(OnShopClickHanlder);
            }

            mCopprerTex = API.UITools.GetChild<CText>("Resources/Gold/Text", fFatherNodeTrans.gameObject);//铜币
            mSilverTex = API.UITools.GetChild<CText>("Resources/Damon/Text", fFatherNodeTrans.gameObject);

            mTextResourceList = new List<CText>();
            mTextResourceIncrement = new List<CText>();
            // Reads the children "Resources/0" to "Resources/3", giving four slots, each with an
            // "asset" and an "output" label.
            for (int i = 0; i < 4; ++i)
            {
                mTextResourceList.Add(API.UITools.GetChild<CText>("Resources/" + i + "/asset", fFatherNodeTrans.gameObject));
                mTextResourceIncrement.Add(API.UITools.GetChild<CText>("Resources/" + i + "/output", fFatherNodeTrans.gameObject));
            }
            mRightTopCorner = API.UITools.GetChild<RectTransform>("RightTopCorner", fFatherNodeTrans.gameObject);
            mlbWorldTrend = API.UITools.GetChild<CText>("RightTopCorner/WorldTrend/Text", fFatherNodeTrans.gameObject);
            mWorldTrendButton = API.UITools.GetChild<Button>("RightTopCorner/WorldTrend/BtnWorldTrend", fFatherNodeTrans.gameObject);
            mWorldTrendButton.onClick.AddListener(OnClickTrend);

            mEraRedPoint = API.UITools.GetChild("RightTopCorner/WorldTrend/RedPoint", fFatherNodeTrans.gameObject);
            mEraRedPoint.SetActive(false);
            mNewEraEffect = API.UITools.GetChild("RightTopCorner/WorldTrend/Effect", fFatherNodeTrans.gameObject);
            mNewEraEffect.SetActive(false);

            mbtnResInfo = API.UITools.GetChild<CButton>("ResourcesBtn", fFatherNodeTrans.gameObject);
            mbtnResInfo.onClick.AddListener(ClickShowResInfoPanel);

            mNetQuality = API.UITools.GetChild<CImage>("RightTopCorner/imgWiFi", fFatherNodeTrans.gameObject);
            mNetTip = API.UITools.GetChild("RightTopCorner/NetTips", fFatherNodeTrans.gameObject);
            mBattery = API.UITools.GetChild<CImage>("RightTopCorner/Battery/Fill/Fill", fFatherNodeTrans.gameObject);
            mBatteryStatus = API.UITools.GetChild<CImage>("RightTopCorner/Battery/Fill/Charing", fFatherNodeTrans.gameObject);
            mTime = API.UITools.GetChild<CText>("RightTopCorner/txtTime", fFatherNodeTrans.gameObject);

            var battery = API.UITools.GetChild("RightTopCorner/Battery", fFatherNodeTrans.gameObject);
            // On Windows builds (LaunchInfo.bWin) the battery widget is hidden, and the WiFi icon
            // below is hidden too; on other builds both are shown.
            if(battery != null)
            {
                if (LaunchInfo.bWin)
                {
                    battery.SetActive(false);
                }
                else
                {
                    battery.SetActive(true);
                }
            }

            var wifi = API.UITools.GetChild("RightTopCorner/imgWiFi", fFatherNodeTrans.gameObject);
            if (wifi != null)
            {
                if (LaunchInfo.bWin)
                {
                    wifi.SetActive(false);
                }
                else
                {
                    wifi.SetActive(true);
                }
            }

            // InitMiniMap only does its work in the main scene and may move the camera through
            // OnIslandSurviveChange. The red point subscription comes before InitRedPoint, which
            // then sets both indicators from the current state.
            InitMiniMap();
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
            InitRedPoint();
            API.Event.Add(EventDefine.OnWorldTrendChange, OnWorldTrendChange);
            API.Role.BindProp("IslandSurviveState", OnIslandSurviveChange);
            // Wider screens push the corner further left: 2340x1080 gives about 2.17, above 2, so
            // x becomes -170; 1920x1080 gives about 1.78, so x stays at -115.
            if ((float)Screen.width / (float)Screen.height > 2 && mRightTopCorner != null)
            {
                mRightTopCorner.anchoredPosition = new Vector2(-170, -26.83f);
            }
            else
            {
                mRightTopCorner.anchoredPosition = new Vector2(-115, -26.83f);
            }

            // Removed again in OnDestroy together with the other two API.Event subscriptions.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
        }

        /// <summary>
        /// Fired when the world trend changes, so the label is refreshed without waiting for the
        /// next OnShow.
        /// </summary>
        private void OnWorldTrendChange(ObjectEvent oEvent)
        {
            ShowCurTrendName();
        }

        /// <summary>
        /// Sends no payload; the parent only needs to know the payment panel was requested.
        /// </summary>
        private void OnShopClickHanlder()
        {
            BubbleEvent newEvent = new BubbleEvent(BubbleEventType.CLICK_PAYMENTPANEL, null);
            DispatchEvent(newEvent);
        }

        /// <summary>
        /// Asks the red point system for the current era red point and new-era flags, because
        /// change events only report later changes.
        /// </summary>
        private void InitRedPoint()
        {
            bool bRed = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_ERA, ref bRed);
            mEraRedPoint.SetActive(bRed);
            bool bNewEra = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_NEW_ERA, ref bNewEra);
            mNewEraEffect.SetActive(bNewEra);
        }

        /// <summary>
        /// The event data holds the red point type as an int at index 0 and its on/off flag at
        /// index 1; types other than the two era ones are ignored.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            //处理红点事件
            if (oEvent != null)
            {
                if (oEvent.data.GetCount() > 0)
                {
                    RedPointType redType = (RedPointType)oEvent.data.GetInt(0);
                    bool bRed = oEvent.data.GetBool(1);
                    switch (redType)
                    {
                        case RedPointType.RED_TYPE_ERA:
                            {
                                mEraRedPoint.SetActive(bRed);
                                break;
                            }
                        case RedPointType.RED_TYPE_NEW_ERA:
                            {
                                mNewEraEffect.SetActive(bRed);
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Each time the part is shown, resources, currencies and the trend name are read again
        /// from the services, then the clock, network and battery timers are restarted.
        /// </summary>
        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);
            InitResource();
            InitCapital();
            ShowCurTrendName();

            StartShowTopRight();
            OnScreenChanged(null);
        }

        /// <summary>
        /// The minimap is hidden before the base part hides.
        /// </summary>
        public override void OnHide()
        {
            if(mMiniMapUI != null)
            {
                mMiniMapUI.OnHide();
            }
            base.OnHide();
        }

        /// <summary>
        /// Unregisters global events and the role property binding, then removes each button's
        /// handler and clears the field so nothing here is called after destruction.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Remove(EventDefine.OnWorldTrendChange, OnWorldTrendChange);
            if (mShopBtn != null)
            {
                mShopBtn.onClick.RemoveListener(OnShopClickHanlder);
                mShopBtn = null;
            }
            if (mWorldTrendButton != null)
            {
                mWorldTrendButton.onClick.RemoveListener(OnClickTrend);
                mWorldTrendButton = null;
            }
            if (mbtnResInfo != null)
            {
                mbtnResInfo.onClick.RemoveListener(ClickShowResInfoPanel);
                mbtnResInfo = null;
            }
            if (mMiniMapUI != null)
            {
                mMiniMapUI.OnDestroy();
            }
            if (mBtnGotoCity != null)
            {
                mBtnGotoCity.onClick.RemoveListener(OnClickGotoCity);
                mBtnGotoCity = null;
            }

            if (mbtnCollect != null)
            {
                mbtnCollect.onClick.RemoveListener(OnClickCollect);
                mbtnCollect = null;
            }

            if (mbtnOpenWorldMap != null)
            {
                mbtnOpenWorldMap.onClick.RemoveListener(OnClickMiniMapHandler);
                mbtnOpenWorldMap = null;
            }
            if (mBtnShowCityList != null)
            {
                mBtnShowCityList.onClick.RemoveListener(OnClickShowCityList);
                mBtnShowCityList = null;
            }

            if (mbtnShowMipMap != null)
            {
                mbtnShowMipMap.onClick.RemoveListener(OnClickMipMap);
                mbtnShowMipMap = null;
            }

            if (mCityListScrollRect != null)
            {
                mCityListScrollRect.RemoveEventListener(BubbleEventType.SELECTEDCITY, OnSelectedCityHandler);
                mCityListScrollRect = null;
            }
            if (mSearchBtn != null)
            {
                mSearchBtn.onClick.RemoveListener(OnSearchBtnClick);
                mSearchBtn = null;
            }
            API.Role.UnBindProp("IslandSurviveState", OnIslandSurviveChange);

            base.OnDestroy();
        }

        private void ClickShowResInfoPanel()
        {
            BubbleEvent newEvent = new BubbleEvent(BubbleEventType.RES_INFO, null);
            DispatchEvent(newEvent);

        }

        private void OnClickTrend()
        {
            BubbleEvent newEvent = new BubbleEvent(BubbleEventType.CLICK_WORLDATTITUDE, null);
            DispatchEvent(newEvent);
        }

        /// <summary>
        /// Opens the local position panel only if it is not already running, so repeated taps do
        /// not open it twice.
        /// </summary>
        private void OnClickGotoCity()
        {
            //对自己的城池飞行
            if (!API.UIService.StateRunning<LocalPostionPanelService>())
            {
                API.UIService.Open<LocalPostionPanelService>(null);
            }
        }

        /// <summary>
        /// Opens the collect position panel each time it is clicked, with no check for a running
        /// instance.
        /// </summary>
        private void OnClickCollect()
        {
            API.UIService.Open<CollectPosPanelService>(null);
        }

        private void OnClickMiniMapHandler()
        {
            BubbleEvent worldMapEvent = new BubbleEvent(BubbleEventType.OPEN_WORLDMAPPANEL, null);
            DispatchEvent(worldMapEvent);
        }

        /// <summary>
        /// Fills every resource slot from ResourceInfoService when it is running. Slot index is
        /// sType - 1, so sType 1 goes to slot 0 and sType 5 gives index 4, which is skipped. The
        /// shown income is nIncrement - mHourConsume per entry.
        /// </summary>
        private void InitResource()
        {
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resourceService = API.DataService.Get<ResourceInfoService>();
                if (resourceService != null)
                {
                    List<ResourceInfo> list = resourceService.ResourceList;
                    if (list != null)
                    {
                        if (mTextResourceList != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                ResourceInfo info = list[i];
                                if (info != null)
                                {
                                    int index = (int)info.sType - 1;
                                    if (index >= mTextResourceList.Count)
                                        continue;
                                    ShowOneResInfo(info.lNum, info.lMaxNum, info.nIncrement - info.mHourConsume, index);
                                }
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Updates a single slot with the same mapping and net-income formula as InitResource; null
        /// input or an index past the last slot is ignored.
        /// </summary>
        public void SetResourceInfo(ResourceInfo info)
        {
            if (info == null)
                return;
            int index = (int)info.sType - 1;
            if (mTextResourceList == null)
                return;
            if (index >= mTextResourceList.Count)
                return;
            ShowOneResInfo(info.lNum, info.lMaxNum, info.nIncrement - info.mHourConsume, index);
        }

        /// <summary>
        /// Both label lists must reach arrayIndex, or nothing is written. A stock over its cap is
        /// drawn in red, e.g. 12000 against a cap of 10000. A negative net value goes to ResCost as
        /// a positive amount, so -50 becomes ResCost(50); zero or more goes to ResInc.
        /// </summary>
        private void ShowOneResInfo(long hasVal, long maxVal, int addVal, int arrayIndex)
        {
            if (arrayIndex < mTextResourceList.Count
                && arrayIndex < mTextResourceIncrement.Count)
            {
                if (hasVal > maxVal)
                {
                    mTextResourceList[arrayIndex].text = API.StringHelper.StringBuilder("<color=#ff0000ff>", API.Tools.CurrencyToString(hasVal, false), "</color>/", API.Tools.CurrencyToString(maxVal, false));
                }
                else
                {
                    mTextResourceList[arrayIndex].text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(hasVal, false), "/", API.Tools.CurrencyToString(maxVal, false));
                }
                if (addVal < 0)
                    mTextResourceIncrement[arrayIndex].text = API.UITools.ResCost(-addVal);
                else
                    mTextResourceIncrement[arrayIndex].text = API.UITools.ResInc(addVal);
            }
        }

        /// <summary>
        /// Copper is formatted through CurrencyToString, while silver is written as its plain
        /// number; nothing is changed when either label is missing or CapitalService is not
        /// running.
        /// </summary>
        private void InitCapital()
        {
            if (mCopprerTex == null || mSilverTex == null)
                return;
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService capital = API.DataService.Get<CapitalService>();
                if (capital != null)
                {
                    mCopprerTex.text = API.Tools.CurrencyToString(capital.Copprer, false);
                    mSilverTex.text = capital.Silver.ToString();
                }
            }
        }

        /// <summary>
        /// Only copper and silver have labels; any other capital type in data is ignored.
        /// </summary>
        public void SetCapital(CapitalData data)
        {
            if (data != null)
            {
                switch (data.CapitalType)
                {
                    case CapitalType.CAPITAL_COPPRE:
                        if (mCopprerTex != null)
                        {
                            mCopprerTex.text = API.Tools.CurrencyToString(data.CapitalValue, false);
                        }
                        break;
                    case CapitalType.CAPITAL_SILVER:
                        if (mSilverTex != null)
                        {
                            mSilverTex.text = data.CapitalValue.ToString();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs only in the main scene. During OnStart mMiniMapUI is still null, so this first
        /// UpdateMiniMap call only sets the region text. The minimap is then opened with the
        /// current data coordinate, x before y, in the VarStore.
        /// </summary>
        private void InitMiniMap()
        {
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                UpdateMiniMap(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                if (mMiniMap != null)
                {
                    mMiniMapUI = new MiniMapUI(mMiniMap);
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(WorldMapManager.Instance.CurDataCoord.x);
                    vs.AddInt(WorldMapManager.Instance.CurDataCoord.y);
                    mMiniMapUI.Open(vs);
                }
                OnIslandSurviveChange();
            }
        }
        /// <summary>
        /// Converts world data coordinates to minimap coordinates for the position label and moves
        /// the minimap view; the region name is updated even when there is no minimap.
        /// </summary>
        public void UpdateMiniMap(int dataX, int dataY)
        {
            if (mMiniMapUI != null)
            {
                IntVector2 miniPoint = WorldMapManager.Instance.DataCoordToMiniMap(dataX, dataY);
                mTextPoint.text = API.Text.GetUIString("MainPanel_Postion", miniPoint.x, miniPoint.y);
                mMiniMapUI.UpdatePosition(dataX, dataY);
            }
            if (mlbAreaText != null)
            {
                mlbAreaText.text = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(dataX, dataY));
            }
        }
        /// <summary>
        /// Hides the minimap while the island survive state is ISP_ENTER or ISP_DROP. On ISP_ENTER
        /// it also moves to the main city: inside the main scene through WorldMapManager, otherwise
        /// by switching to the world scene at that position.
        /// </summary>
        public void OnIslandSurviveChange()
        {
            if (mMiniMap != null)
                mMiniMap.gameObject.SetActive(API.Role.IslandSurviveState != Define.ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER && API.Role.IslandSurviveState != Define.ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_DROP);
            if (API.Role.IslandSurviveState == Define.ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y, true);
                }
                else
                {
                    API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                }
            }
        }

        /// <summary>
        /// Redraws the minimap in place; the overload below also takes new coordinates and rewrites
        /// the position label.
        /// </summary>
        public void ForcedUpdateMap()
        {
            if (mMiniMapUI != null)
            {
                mMiniMapUI.ForcedUpdateMiniMap();
            }
        }

        public void ForcedUpdateMap(int dataX, int dataY)
        {
            if (mMiniMapUI != null)
            {
                IntVector2 miniPoint = WorldMapManager.Instance.DataCoordToMiniMap(dataX, dataY);
                mTextPoint.text = API.Text.GetUIString("MainPanel_Postion", miniPoint.x, miniPoint.y);
                mMiniMapUI.ForcedUpdateMiniMap(dataX, dataY);
            }
        }

        /// <summary>
        /// Passes a single region state change on to the minimap; SetMapRegionStates asks it to
        /// reload all of them.
        /// </summary>
        public void SetMapRegionState(RegionState info)
        {
            if (mMiniMapUI != null)
            {
                mMiniMapUI.OnRegionStateChange(info);
            }
        }

        public void SetMapRegionStates()
        {
            if (mMiniMapUI != null)
            {
                mMiniMapUI.OnRegionStatesChange();
            }
        }

        #region ShowCityList

        /// <summary>
        /// Opening fills the list again from CityInfoService and enables the tween before playing
        /// it forward; closing only plays it in reverse and leaves the rows as they are.
        /// </summary>
        private void OnClickShowCityList()
        {
            if (mShowCityTween == null)
                return;
            bFlag = !bFlag;
            if (bFlag)
            {
                ShowCityList();
                mShowCityTween.enabled = true;
                mShowCityTween.PlayForward();
            }
            else
            {
                mShowCityTween.PlayReverse();
            }
        }

        #endregion ShowCityList

        #region OpenMipMap

        /// <summary>
        /// Toggles minimap visibility from its current active state and sets the arrow to match,
        /// -90 degrees around z when shown and zero when hidden.
        /// </summary>
        private void OnClickMipMap()
        {
            if (mBtnMiniMap.gameObject.activeSelf)
            {
                mBtnMiniMap.gameObject.SetActive(false);
                mbtnShowMipMap.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                mBtnMiniMap.gameObject.SetActive(true);
                mbtnShowMipMap.transform.localEulerAngles = mNormalRotateArrow;
            }
        }

        #endregion OpenMipMap

        /// <summary>
        /// 搜索
        /// </summary>
        private void OnSearchBtnClick()
        {
            BubbleEvent bEvent = new BubbleEvent(BubbleEventType.CLICK_MAP_SEARCHPANEL, null);
            DispatchEvent(bEvent);
        }

        #region CityList

        /// <summary>
        /// 显示 城市列表
        /// </summary>
        private void ShowCityList()
        {
            // Falls back to an empty list when CityInfoService is not running, so the scroll rect
            // is always given something to fill.
            List<City> tempCityList = new List<City>();
            if (API.DataService.StateRunning<CityInfoService>())
            {
                tempCityList = API.DataService.Get<CityInfoService>().CityList;
            }
            // The city list is wrapped in a new ArrayList because SetObjectsToFill takes that
            // type; RefreshCells then redraws the visible rows.
            mCityListScrollRect.SetObjectsToFill(new System.Collections.ArrayList(tempCityList));
            mCityListScrollRect.RefreshCells();
        }

        /// <summary>
        /// 查看本地城市
        /// </summary>
        private void OnSelectedCityHandler(BubbleEventBase bEvent)
        {
            // Any event that is not a BubbleEvent, or that has no data, is dropped; otherwise the
            // selected row's data is wrapped in a VarStore and sent up as OPEN_LOCALCITYFLYPANEL.
            BubbleEvent PersonalInfoPanelEvent = bEvent as BubbleEvent;
            if (PersonalInfoPanelEvent != null && PersonalInfoPanelEvent.data != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(PersonalInfoPanelEvent.data);
                BubbleEvent newEvent = new BubbleEvent(BubbleEventType.OPEN_LOCALCITYFLYPANEL, vs);
                DispatchEvent(newEvent);
            }
        }

        /// <summary>
        /// Leaves the label empty when the trend service is not running or returns null.
        /// </summary>
        private void ShowCurTrendName()
        {
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrend = API.DataService.Get<WorldTrendDataService>();
                if (worldTrend != null)
                {
                    mlbWorldTrend.text = worldTrend.GetTrendName();
                    return;
                }
            }
            mlbWorldTrend.text = string.Empty;


        }
        #endregion CityList

        /// <summary>
        /// Ping threshold for the best signal level, parsed once from the NetQualityLv1 config
        /// string; NetLv2 below is the upper bound of the middle level.
        /// </summary>
        private int NetLv1
        {
            get
            {
                if (netLv1 == -1)
                {
                    netLv1 = API.StringHelper.IntParse(API.Text.GetGameConfigString("NetQualityLv1"));
                }

                return netLv1;
            }
        }

        private int NetLv2
        {
            get
            {
                if (netLv2 == -1)
                {
                    netLv2 = API.StringHelper.IntParse(API.Text.GetGameConfigString("NetQualityLv2"));
                }

                return netLv2;
            }
        }

        /// <summary>
        /// Delay before the high-ping tip shows, from BubbleDelayTime; used as the length of
        /// BubbleDelayTimer.
        /// </summary>
        private int BubbleDelayTime
        {
            get
            {
                if (mBubbleDelayTime == -1)
                {
                    mBubbleDelayTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("BubbleDelayTime"));
                }

                return mBubbleDelayTime;
            }
        }

        /// <summary>
        /// Ping at or above this value starts the delay that leads to the high-ping tip.
        /// </summary>
        private int BubbleMaxPing
        {
            get
            {
                if (mBubbleMaxPing == -1)
                {
                    mBubbleMaxPing = API.StringHelper.IntParse(API.Text.GetGameConfigString("BubbleMaxPing"));
                }

                return mBubbleMaxPing;
            }
        }

        /// <summary>
        /// How long the high-ping tip stays visible, used as the length of BubbleShowTimer.
        /// </summary>
        private int BubbleShowTime
        {
            get
            {
                if (mBubbleShowTime == -1)
                {
                    mBubbleShowTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("BubbleShowTime"));
                }

                return mBubbleShowTime;
            }
        }

        /// <summary>
        /// Runs when ping has stayed high for the whole delay; the check on BubbleShowTimer keeps a
        /// second tip from starting while one is already shown.
        /// </summary>
        private void BubbleDelayTimerFinish(VarStore var)
        {
            if (!Helper.Timer.IsHaveTimer(BubbleShowTimer))
            {
                Helper.Timer.CreateNormalTimer(BubbleShowTimer, BubbleShowTime, BubbleShowTimerFinish);
                mNetTip.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the tip when its show timer ends.
        /// </summary>
        private void BubbleShowTimerFinish(VarStore var)
        {
            mNetTip.SetActive(false);
        }

        /// <summary>
        /// On Android and iPhone the network type is read right away and then polled by a repeat
        /// timer with interval 5; an old timer of the same name is destroyed first so repeated
        /// OnShow calls leave one timer. Other platforms use NONE, which takes the WiFi icons.
        /// </summary>
        private void ShowNetQuality()
        {
            if (LaunchInfo.bAndroid || LaunchInfo.bIPhone)
            {
                UpdateShowNet(null);
                if (Helper.Timer.IsHaveTimer(MAINSHOWNET))
                {
                    Helper.Timer.DestroyTimer(MAINSHOWNET);
                }
                Helper.Timer.CreateRepeatTimer(MAINSHOWNET, 5, UpdateShowNet, null);
            }
            else
            {
                mCurrentNetType = NetStateType.NONE;
                FreshNetQuality();
            }
        }

        /// <summary>
        /// Reads the network type from the SDK helper and casts it to NetStateType before redrawing
        /// the icon.
        /// </summary>
        private void UpdateShowNet(VarStore var)
        {
            int netType = Helper.Sdk.Aided.GetNetworkType();
            mCurrentNetType = (NetStateType)netType;
            FreshNetQuality();
        }

        /// <summary>
        /// WiFi and NONE use the WIFI sprites, every other type uses GPRS. With NetLv1 = 100 and
        /// NetLv2 = 300, a ping of 350 gives level 1, 250 gives level 2 and 80 gives level 3; a
        /// negative ping leaves the sprite unchanged.
        /// </summary>
        private void FreshNetQuality()
        {
            if (mCurrentNetType == NetStateType.NONE || mCurrentNetType == NetStateType.WIFI)
            {
                if (mCurrentPing > NetLv2)
                {
                    mNetQuality.ChangeSprite("WIFI1");
                }
                else if (mCurrentPing > NetLv1 && mCurrentPing <= NetLv2)
                {
                    mNetQuality.ChangeSprite("WIFI2");
                }
                else if (mCurrentPing >= 0 && mCurrentPing <= NetLv1)
                {
                    mNetQuality.ChangeSprite("WIFI3");
                }
                // Starts the delay timer once when ping reaches BubbleMaxPing; a lower ping
                // destroys it, so the tip only appears if ping stays high until the delay ends.
                if (mCurrentPing >= BubbleMaxPing)
                {
                    if (!Helper.Timer.IsHaveTimer(BubbleDelayTimer))
                    {
                        Helper.Timer.CreateNormalTimer(BubbleDelayTimer, BubbleDelayTime, BubbleDelayTimerFinish);
                    }
                }
                else
                {
                    Helper.Timer.DestroyTimer(BubbleDelayTimer);
                }
            }
            else
            {
                // Same three ping bands as the WiFi branch, using the GPRS sprites.
                if (mCurrentPing > NetLv2)
                {
                    mNetQuality.ChangeSprite("GPRS1");
                }
                else if (mCurrentPing > NetLv1 && mCurrentPing <= NetLv2)
                {
                    mNetQuality.ChangeSprite("GPRS2");
                }
                else if (mCurrentPing >= 0 && mCurrentPing <= NetLv1)
                {
                    mNetQuality.ChangeSprite("GPRS3");
                }
                // Same tip logic as the WiFi branch.
                if (mCurrentPing >= BubbleMaxPing)
                {
                    if (!Helper.Timer.IsHaveTimer(BubbleDelayTimer))
                    {
                        Helper.Timer.CreateNormalTimer(BubbleDelayTimer, BubbleDelayTime, BubbleDelayTimerFinish);
                    }
                }
                else
                {
                    Helper.Timer.DestroyTimer(BubbleDelayTimer);
                }
            }
        }

        /// <summary>
        /// Sets the clock right away, then replaces any existing clock timer with a repeat timer of
        /// interval 1.
        /// </summary>
        private void ShowTime()
        {
            UpdateShowTime(null);
            if (Helper.Timer.IsHaveTimer(MAINSHOWTIME))
            {
                Helper.Timer.DestroyTimer(MAINSHOWTIME);
            }
            Helper.Timer.CreateRepeatTimer(MAINSHOWTIME, 1, UpdateShowTime, null);
        }

        private void UpdateShowTime(VarStore var)
        {
            DateTime datetime = API.GameTime.GetLocalDataTime;
            // Local time in 24-hour form, e.g. 14:05:09.
            mTime.text = datetime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Same pattern as ShowTime, with a repeat interval of 11.
        /// </summary>
        private void ShowPower()
        {
            UpdateShowPower(null);
            if (Helper.Timer.IsHaveTimer(MAINSHOWPOWER))
            {
                Helper.Timer.DestroyTimer(MAINSHOWPOWER);
            }
            Helper.Timer.CreateRepeatTimer(MAINSHOWPOWER, 11, UpdateShowPower, null);
        }

        private void UpdateShowPower(VarStore var)
        {
            // Unity's bool check on mBattery skips the update when the image is missing or
            // destroyed.
            if (mBattery)
            {
                float battery = Helper.Sdk.Aided.GetBatteryLevel();
                // A negative level is shown as a full battery.
                if (battery < 0)
                {
                    battery = 1;
                }
                Color batteryColor = Color.white;
                var batteryStatus = Helper.Sdk.Aided.GetBatteryStatus();
                // While charging the charging icon is shown and the fill stays white; when not
                // charging, a level under 0.2, e.g. 0.15, turns the fill red.
                if (batteryStatus == BatteryStatus.Charging)
                {
                    if (mBatteryStatus)
                    {
                        mBatteryStatus.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (mBatteryStatus)
                    {
                        mBatteryStatus.gameObject.SetActive(false);
                    }
                    if (battery < 0.2f)
                    {
                        batteryColor = Color.red;
                    }
                }
                // fillAmount takes the level directly, so 0.15 fills 15 percent of the bar.
                mBattery.color = batteryColor;
                mBattery.fillAmount = battery;
            }
        }

        private void StartShowTopRight()
        {
            // Each starter draws its value once right away before its repeat timer takes over.
            ShowTime();
            ShowNetQuality();
            ShowPower();
        }
    }
}
