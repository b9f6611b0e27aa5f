/*
 * Drives a floating label over one inner-city building slot. The label shows the building's name
 * and level, an upgrade or recruit countdown with a progress slider, a free-finish button near the
 * end of upgrades, a level-up marker and a clickable function icon whose visibility follows
 * red-point state. OnStart finds the child widgets, reads tuning values from game config and
 * subscribes to red-point and view events. OnShow then unpacks a VarStore, resolves the building
 * through MainCityDataService by the slot's bank ID, and starts a named countdown timer whose
 * ticks land in OnTimerCount. ShowTime, DestroyTimer, UpdateLevel and UpdateCanLevelUp let outside
 * code refresh the label later, and Destroy stops timers, returns any pooled level-up effect and
 * unhooks events.
 */
using Civilization.Logic.InnerCity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Builds on BaseHeadItem, which supplies mRoot, mMainCamera, UpdatePos and the
    /// OnStart/OnShow/Destroy lifecycle that this class overrides.
    /// </summary>
    public class BuildHeadItem : BaseHeadItem
    {
        /// <summary>
        /// Shared callback shape for the free-finish and speed-up buttons; the argument is the
        /// slot's bank ID (mBankID) at the moment of the click.
        /// </summary>
        public delegate void OnClickFreeCallBack(int BlankID);

        /// <summary>
        /// Result of Free(): ShowTime while no free option applies yet, NoticeFree for the band
        /// just above the free threshold, and Free once the remaining time is at or below the
        /// threshold.
        /// </summary>
        private enum FreeState
        {
            ShowTime,
            NoticeFree,
            Free
        }

        private GameObject mNameRoot;
        private CText mNameText;
        /// <summary>
        /// Holds a UI string key, not display text: every use passes it through
        /// API.Text.GetUIString before showing it.
        /// </summary>
        private string mBuildName;
        private int mBuildLevel;

        private Slider mTimerSlider;
        private GameObject mTimerRoot;
        private CText mTimerText;
        private CButton mFreeBtn;
        private CRawImage mFreeBtnImg;
        private GameObject mAniUI1Go;

        private GameObject mIconRoot;
        private CButton mIcon;
        /// <summary>
        /// Threshold read from the FreeTime config entry in OnStart; it is compared directly
        /// against remaining countdown values, so it must use the same units as the timer counts.
        /// </summary>
        private long mFreeTime;
        /// <summary>
        /// Width of the NoticeFree band above mFreeTime, read from the NoticeCanFreeTime config
        /// entry.
        /// </summary>
        private long mNoticeCanFreeTime;
        /// <summary>
        /// Slot identifier taken from OnShow index 3. It is the key for GetSBuildingInfo, the
        /// suffix of timerKey and the value handed to both click callbacks; when no building info
        /// exists for it, only IDs 22 and 55 get special handling.
        /// </summary>
        private int mBankID;
        /// <summary>
        /// Both callbacks stay null until RegisterCallBack and are cleared in Destroy; the click
        /// handlers check for null before calling.
        /// </summary>
        private OnClickFreeCallBack mClickFreeCall;
        private OnClickFreeCallBack mClickSpeedUp;
        /// <summary>
        /// Set from OnShow (index 4) or ShowTime; decides which of the SpeedUp and Recruit widgets
        /// show, whether the free button may appear, and whether the name line shows recruit
        /// counts.
        /// </summary>
        private BuildState mState;
        private ClientNet.VirtualObejct.VirtualCityObject virtualCity;
        private GameObject LevelUp;
        private CButton mSpeedUp;
        private GameObject mRecruit;
        /// <summary>
        /// Animation on the Ani_UI_1/T group; OnStart randomizes its start delay and
        /// OnInnerViewChange scales it.
        /// </summary>
        private NcUICurveAnimation UINcCurve;
        /// <summary>
        /// Level-up effect instance popped from the global effect pool; while it is non-null,
        /// PlayEffect restarts it instead of popping another.
        /// </summary>
        private EffectWatcher watcher;
        /// <summary>
        /// Pool name the watcher came from, kept so the same pool can be found again when the
        /// effect is returned.
        /// </summary>
        private string effectPath;

        /// <summary>
        /// Name of this item's countdown in the shared timer helper; it stays empty until OnShow
        /// builds it from a fixed prefix and the bank ID, which gives each slot its own timer.
        /// </summary>
        private string timerKey = string.Empty;

        private float ScaleDistance = 1.0f;

        public BuildHeadItem(RectTransform go, Canvas canvas, Transform trans, Vector3 offset)
            : base(go, canvas, trans, offset)
        {

        }

        /// <summary>
        /// Replaces both callbacks at once; passing null disables that button's action, although
        /// the click sound still plays.
        /// </summary>
        public void RegisterCallBack(OnClickFreeCallBack callFree, OnClickFreeCallBack callSpeedUp)
        {
            mClickFreeCall = callFree;
            mClickSpeedUp = callSpeedUp;
        }

        /// <summary>
        /// Runs the base setup first because mRoot comes from it; when there is no root, none of
        /// the child lookups, listeners or subscriptions below happen.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if (mRoot == null)
            {
                return;
            }

            mMainCamera = API.Camera.MainCityCamera;

            mAniUI1Go = API.UITools.GetChild("Ani_UI_1", mRoot.gameObject);
            mNameRoot = API.UITools.GetChild("Name", mRoot.gameObject);
            mNameText = API.UITools.GetChild<CText>("Name/Name", mRoot.gameObject);

            mTimerRoot = API.UITools.GetChild("Timer", mRoot.gameObject);
            mTimerText = API.UITools.GetChild<CText>("Timer/Time", mRoot.gameObject);
            mFreeBtn = API.UITools.GetChild<CButton>("Timer/Free", mRoot.gameObject);
            mFreeBtnImg = API.UITools.GetChild<CRawImage>("Timer/Free", mRoot.gameObject);
            // Loads the free button's texture from the LanguageTexPath resource folder.
            API.UITools.SetRawImage(mFreeBtnImg, GameLogic.Define.ResourceDefine.LanguageTexPath, "UI_BuildFunc_State_Free");
            mTimerSlider = API.UITools.GetChild<Slider>("Timer/TimeSlider", mRoot.gameObject);
            // The free button starts hidden; Show, OnTimerCount and ShowTime turn it on only when
            // Free() reports Free during an upgrade.
            mFreeBtn.onClick.AddListener(OnClickFree);
            mFreeBtn.gameObject.SetActive(false);
            // Config values arrive as strings and are parsed once per OnStart call.
            mFreeTime = API.StringHelper.LongParse(API.Text.GetGameConfigString("FreeTime"));
            mTimerRoot.SetActive(false);

            mNoticeCanFreeTime = API.StringHelper.LongParse(API.Text.GetGameConfigString("NoticeCanFreeTime"));
            ScaleDistance = API.StringHelper.FloatParse(API.Text.GetGameConfigString("ScaleDistance"));

            mIconRoot = API.UITools.GetChild("Ani_UI_1/T/HeadIconBg", mRoot.gameObject);
            UINcCurve = API.UITools.GetChild<NcUICurveAnimation>("Ani_UI_1/T", mRoot.gameObject);
            mIcon = API.UITools.GetChild<CButton>("Ani_UI_1/T/HeadIconBg/Icon", mRoot.gameObject);
            mIcon.onClick.AddListener(OnHeadIconClickHandler);
            // The function icon starts hidden; red-point checks and the free state decide later
            // when it appears.
            mIconRoot.gameObject.SetActive(false);

            LevelUp = API.UITools.GetChild("Name/LevelUp", mRoot.gameObject);
            // The level-up marker stays hidden until UpdateCanLevelUp turns it on.
            LevelUp.gameObject.SetActive(false);

            mSpeedUp = API.UITools.GetChild<CButton>("Timer/SpeedUp", mRoot.gameObject);
            mSpeedUp.onClick.AddListener(OnSpeedUpHandler);

            // The Recruit marker gets no listener; only OnBuildStateSet changes its visibility.
            mRecruit = API.UITools.GetChild("Timer/Recruit", mRoot.gameObject);

            UpdatePos();

            // The virtual city is cached only if the data service is already running at this
            // point.
            if (API.DataService.StateRunning<Civilization.GameLogic.Service.MainCityDataService>())
            {
                Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                if (mainCityService != null)
                {
                    virtualCity = mainCityService.GetVirtualCityObject();
                }
            }

            if (UINcCurve != null)
            {
                // Random.Range with int arguments excludes the upper bound, so the delay is 0 to
                // 0.999. Each head item therefore starts its curve animation at a different
                // offset.
                UINcCurve.m_fDelayTime = Random.Range(0, 1000) / 1000.0f;
            }

            // Both subscriptions are removed in Destroy using the same handler references; without
            // that, the event system would keep calling into a destroyed item.
            API.Event.Add(Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_4, OnInnerViewChange);

            // Applies the current inner-view setting right away instead of waiting for the first
            // event.
            OnInnerViewChange(null);

            // ExportIcon is set only here, and InitIcon and both red-point paths swap to it for
            // build type 8, so those paths depend on OnStart having run.
            ExportIcon = API.Text.GetGameConfigString("ExportIcon");
        }

        /// <summary>
        /// Ignores the event payload and rereads API.Setting.InnerViewDistance: when it is on, the
        /// animated group shrinks to 80%; otherwise it is full size.
        /// </summary>
        private void OnInnerViewChange(GameLogic.Event.ObjectEvent oEvent)
        {
            if (UINcCurve != null)
            {
                UINcCurve.transform.localScale = API.Setting.InnerViewDistance ? Vector3.one * 0.8f : Vector3.one;
            }
        }

        /// <summary>
        /// Hides the whole Ani_UI_1 group, including the icon, while the guide service reports an
        /// active guide, and shows it again otherwise. It runs when a countdown starts and whenever
        /// OnBuildStateChange rebuilds the state text.
        /// </summary>
        private void GuideSpecial()
        {
            if (mAniUI1Go != null)
            {
                if (API.DataService.StateRunning<GameLogic.Service.GuideDataService>() && API.DataService.Get<GameLogic.Service.GuideDataService>().HasGuide())
                {
                    mAniUI1Go.SetActive(false);
                }
                else
                {
                    mAniUI1Go.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Recomputes icon visibility from current red-point results, whereas OnRedPointChange
        /// reacts to one changed type. For slots with no building info, only bank IDs 22 and 55 are
        /// handled; built slots are checked only at level 1 or above, and unlisted build types
        /// leave the icon as it was.
        /// </summary>
        private void InitRedPoint()
        {
            if (API.DataService.StateRunning<Service.MainCityDataService>())
            {
                Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                if (mainCityService != null)
                {
                    GameLogic.ServerData.SBuildingInfo serverInfo = mainCityService.GetSBuildingInfo(mBankID);

                    if (serverInfo == null)
                    {
                        // Both bank-only branches copy a single red-point flag onto the icon.
                        if (mBankID == 22)
                        {
                            bool isRed = false;
                            GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.HERO_ASSIST;
                            API.RedPoint.GetRedResult(redType, ref isRed);
                            mIconRoot.gameObject.SetActive(isRed);
                        }
                        else if (mBankID == 55)
                        {
                            bool isRed = false;
                            GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_RANK_SEABORNETRADE;
                            API.RedPoint.GetRedResult(redType, ref isRed);
                            mIconRoot.gameObject.SetActive(isRed);
                        }
                    }
                    else
                    {
                        // Level 0 buildings skip every check, so the icon keeps whatever
                        // visibility it already had.
                        if (serverInfo.mBuildLevel >= 1)
                        {
                            // Types 2, 3, 4, 6, 12 and 13 each share a red-point type with the
                            // type 100 higher; those cases copy one flag to the icon. Type 55 has
                            // no such pair.
                            switch (serverInfo.mBuildType)
                            {
                                case 55:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_RANK_SEABORNETRADE;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                case 2:
                                case 102:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_INFREDIF;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                case 3:
                                case 103:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_CAVREDIF;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                case 4:
                                case 104:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.ED_TYPE_ARCREDIF;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                case 6:
                                case 106:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_PUB;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                case 12:
                                case 112:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_TAXTION;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                case 13:
                                case 113:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_TRADE;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                // Type 8 shows the icon whenever FORCERES is red. When exactly one
                                // FORCERES entry is counted, it also swaps the sprite to
                                // ExportIcon and passes 48 to AdjustRectEnclosure: a count of 1
                                // gives the export sprite, while a count of 3 keeps the current
                                // sprite visible.
                                case 8:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        if (isRed)
                                        {
                                            int i = API.RedPoint.GetRedNum(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES);

                                            if (i == 1)
                                            {
                                                CImage img = mIcon.GetComponent<CImage>();
                                                img.ChangeSprite(ExportIcon);
                                                API.UITools.AdjustRectEnclosure(img, 48);
                                            }
                                        }
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                                // Types 9–11 use FORCERES too but need at least two entries: with
                                // a count of 1 the icon stays hidden even though the flag is red,
                                // and with 2 or more it shows.
                                case 9:
                                case 10:
                                case 11:
                                    {
                                        bool isRed = false;
                                        GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES;
                                        API.RedPoint.GetRedResult(redType, ref isRed);
                                        if (isRed)
                                        {
                                            int i = API.RedPoint.GetRedNum(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES);
                                            if (i < 2)
                                            {
                                                isRed = false;
                                            }
                                        }
                                        mIconRoot.gameObject.SetActive(isRed);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sprite name read from the ExportIcon config entry in OnStart.
        /// </summary>
        private string ExportIcon;

        /// <summary>
        /// Reads the payload by position: index 0 is the red-point type as an int, index 1 is its
        /// new flag. For built slots, only the matching type updates the icon, using the event's
        /// flag instead of querying again; FORCERES additionally checks the count.
        /// </summary>
        private void OnRedPointChange(GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                // Events with an empty payload are ignored.
                if (oEvent.data.GetCount() > 0)
                {
                    GameLogic.RedPoint.RedPointType serverType = (GameLogic.RedPoint.RedPointType)oEvent.data.GetInt(0);
                    bool isRed = oEvent.data.GetBool(1);

                    if (API.DataService.StateRunning<Service.MainCityDataService>())
                    {
                        Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                        if (mainCityService != null)
                        {
                            GameLogic.ServerData.SBuildingInfo serverInfo = mainCityService.GetSBuildingInfo(mBankID);
                            if (serverInfo == null)
                            {
                                // For unbuilt bank 22 the event type is not consulted: any
                                // red-point change rereads HERO_ASSIST and refreshes the icon
                                // sprite through SetAssistIconSpecialist.
                                if (mBankID == 22)
                                {
                                    bool assistIsRed = false;
                                    GameLogic.RedPoint.RedPointType redType = GameLogic.RedPoint.RedPointType.HERO_ASSIST;
                                    API.RedPoint.GetRedResult(redType, ref assistIsRed);
                                    mIconRoot.gameObject.SetActive(assistIsRed);

                                    SetAssistIconSpecialist();
                                }
                            }
                            else
                            {
                                switch (serverType)
                                {
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_RANK_SEABORNETRADE:
                                        if (serverInfo.mBuildType == 55)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_PUB:
                                        if (serverInfo.mBuildType == 6 || serverInfo.mBuildType == 106)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_TRADE:
                                        if (serverInfo.mBuildType == 13 || serverInfo.mBuildType == 113)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_INFREDIF:
                                        if (serverInfo.mBuildType == 2 || serverInfo.mBuildType == 102)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_CAVREDIF:
                                        if (serverInfo.mBuildType == 3 || serverInfo.mBuildType == 103)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.ED_TYPE_ARCREDIF:
                                        if (serverInfo.mBuildType == 4 || serverInfo.mBuildType == 104)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_TAXTION:
                                        if (serverInfo.mBuildType == 12 || serverInfo.mBuildType == 112)
                                        {
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                    case GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES:
                                        // Applies the same FORCERES rules as InitRedPoint: type 8
                                        // swaps to ExportIcon when the count is exactly 1, and
                                        // types 9–11 stay hidden below a count of 2.
                                        if (serverInfo.mBuildType == 8)
                                        {
                                            if (isRed)
                                            {
                                                int i = API.RedPoint.GetRedNum(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES);
                                                if (i == 1)
                                                {
                                                    CImage img = mIcon.GetComponent<CImage>();
                                                    img.ChangeSprite(ExportIcon);
                                                    API.UITools.AdjustRectEnclosure(img, 48);
                                                }
                                            }
                                            mIconRoot.SetActive(isRed);
                                        }
                                        else if (serverInfo.mBuildType == 9 || serverInfo.mBuildType == 10 || serverInfo.mBuildType == 11)
                                        {
                                            if (isRed)
                                            {
                                                int i = API.RedPoint.GetRedNum(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES);
                                                if (i < 2)
                                                {
                                                    isRed = false;
                                                }
                                            }
                                            mIconRoot.SetActive(isRed);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The click sound always plays, but the callback fires only while the state is Upgrading;
        /// in any other state a click just makes the sound.
        /// </summary>
        private void OnSpeedUpHandler()
        {
            API.Sound.PlayUIAudio("ButtonClick");

            if (mState == BuildState.Upgrading)
            {
                if (mClickSpeedUp != null)
                {
                    mClickSpeedUp(mBankID);
                }
            }
        }

        /// <summary>
        /// Routes an icon click to a panel chosen by build type. Unbuilt slots open a panel only
        /// for bank IDs 22 and 55. For built slots, OnShowDialogue gets the first chance with a
        /// four-entry payload, and when it returns true no panel opens.
        /// </summary>
        private void OnHeadIconClickHandler()
        {
            API.Sound.PlayUIAudio("ButtonClick");

            if (API.DataService.StateRunning<Service.MainCityDataService>())
            {
                Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                if (mainCityService != null)
                {
                    GameLogic.ServerData.SBuildingInfo serverInfo = mainCityService.GetSBuildingInfo(mBankID);

                    if (serverInfo == null)
                    {
                        if (mBankID == 22)
                        {
                            API.UIService.Open<Service.AssistInteractPanelService>();
                        }
                        else if (mBankID == 55)
                        {
                            API.UIService.Open<Service.SeaborneTradePanelService>();
                        }
                    }
                    else
                    {
                        // Entries are positional: build type, chunk ID, city UID string, then the
                        // virtual city object.
                        Core.Var.VarStore medalArab = Core.Var.VarStore.CreateVarStore();
                        medalArab.AddInt(serverInfo.mBuildType);
                        medalArab.AddInt(serverInfo.mChunkID);
                        medalArab.AddString(GetCityUID());
                        medalArab.AddObject(GetVirtualCity());

                        if (API.UITools.OnShowDialogue(medalArab, serverInfo.mBuildType, serverInfo.mBuildLevel, serverInfo.mChunkID, Xml.Serializer.DCDialogInnerBuildKVInfo.EnumFunType.Main1))
                        {
                            return;
                        }

                        // Panels get different payloads: recruit panels get all four entries,
                        // market and taxation get type and chunk ID, the ImpressRes panel gets the
                        // type only, and pub and type 55 get nothing. Unlisted types do nothing on
                        // click.
                        switch (serverInfo.mBuildType)
                        {
                            case 2:
                            case 3:
                            case 4:
                            case 102:
                            case 103:
                            case 104:
                                {
                                    Core.Var.VarStore recordData = Core.Var.VarStore.CreateVarStore();
                                    recordData.AddInt(serverInfo.mBuildType);
                                    recordData.AddInt(serverInfo.mChunkID);
                                    recordData.AddString(GetCityUID());
                                    recordData.AddObject(GetVirtualCity());
                                    API.UIService.Open<Service.RecruitRedifPanelService>(recordData);
                                }
                                break;
                            case 13:
                            case 113:
                                {
                                    Core.Var.VarStore recordData = Core.Var.VarStore.CreateVarStore();
                                    recordData.AddInt(serverInfo.mBuildType);
                                    recordData.AddInt(serverInfo.mChunkID);
                                    API.UIService.Open<Service.MarketPanelService>(recordData);
                                    break;
                                }
                            case 6:
                            case 106:
                                {
                                    API.UIService.Open<Service.PubRecruitPanelService>();
                                    break;
                                }
                            case 12:
                            case 112:
                                {
                                    Core.Var.VarStore recordData = Core.Var.VarStore.CreateVarStore();
                                    recordData.AddInt(serverInfo.mBuildType);
                                    recordData.AddInt(serverInfo.mChunkID);
                                    API.UIService.Open<Service.FreeTaxationPanelService>(recordData);
                                    break;
                                }
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 108:
                            case 109:
                            case 110:
                            case 111:
                                {
                                    Core.Var.VarStore recordData = Core.Var.VarStore.CreateVarStore();
                                    recordData.AddInt(serverInfo.mBuildType);
                                    API.UIService.Open<Service.ImpressResPanelService>(recordData);
                                    break;
                                }
                            case 55:
                                API.UIService.Open<Service.SeaborneTradePanelService>();
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the main-city scene service isn't running, so the payload
        /// still has a string in that slot.
        /// </summary>
        private string GetCityUID()
        {
            if (API.SceneService.StateRunning<GameLogic.Service.MainCitySceneService>())
            {
                GameLogic.Service.MainCitySceneService mainCitySceneService = API.SceneService.Get<GameLogic.Service.MainCitySceneService>();
                return mainCitySceneService.CityUID;
            }

            return string.Empty;
        }

        /// <summary>
        /// Queries the service on each call and returns null when the data service isn't running.
        /// </summary>
        private ClientNet.VirtualObejct.VirtualCityObject GetVirtualCity()
        {
            if (API.DataService.StateRunning<Service.MainCityDataService>())
            {
                Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                if (mainCityService != null)
                {
                    return mainCityService.GetVirtualCityObject();
                }
            }

            return null;
        }

        private void OnCameraScroll(GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                oEvent.data.Position = 0;
                float scrollValue = oEvent.data.GetFloat();
                ActiveName(scrollValue < ScaleDistance);
            }
        }

        private void ActiveName(bool active)
        {
            mNameRoot.gameObject.SetActive(active);
        }


        /// <summary>
        /// Classifies remaining time against the config thresholds, but only for upgrades; every
        /// other state is ShowTime. With FreeTime 300 and NoticeCanFreeTime 60: 250 and 300 give
        /// Free (the bound is inclusive), 330 and 360 give NoticeFree, and 361 gives ShowTime.
        /// </summary>
        private FreeState Free(long mTimer)
        {
            if (mState == BuildState.Upgrading)
            {
                if (mTimer <= mFreeTime)
                {
                    return FreeState.Free;
                }
                else if (mTimer > mFreeTime + mNoticeCanFreeTime)
                {
                    return FreeState.ShowTime;
                }
                else
                {
                    return FreeState.NoticeFree;
                }
            }

            return FreeState.ShowTime;
        }

        /// <summary>
        /// Unlike speed-up there is no state check here: the callback fires on any click, and the
        /// button is shown only by the upgrade-only free branches.
        /// </summary>
        private void OnClickFree()
        {
            if (mClickFreeCall != null)
            {
                mClickFreeCall(mBankID);
            }

            API.Sound.PlayUIAudio("ButtonClick");
        }

        /// <summary>
        /// Restarts the display for a new countdown, where mtimer is the remaining time and
        /// mEndTimer the total. Any timer already under timerKey is destroyed first, so one item
        /// never has two ticking. Zero or negative remaining time means idle: the timer is hidden,
        /// the name is shown and red points are refreshed.
        /// </summary>
        private void Show(string strName, int mlevel, long mEndTimer, long mtimer = 0)
        {
            if (Core.Helpers.Helper.Timer.IsHaveTimer(timerKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(timerKey);
            }

            // UpdateLevel also rewrites the name text, re-applies recruit text through
            // OnBuildStateChange and resizes the name background.
            UpdateLevel(mlevel);

            if (mtimer <= 0)
            {
                mtimer = 0;
                mTimerRoot.SetActive(false);
                mFreeBtn.gameObject.SetActive(false);
                mNameRoot.SetActive(true);
                InitRedPoint();
            }
            else
            {
                mTimerRoot.SetActive(true);
                mTimerText.text = API.Tools.ConvertSecondToDate(mtimer);
                // Progress is the elapsed fraction: 30 remaining of 120 gives 1 - 0.25 = 0.75.
                mTimerSlider.value = ((1 - (mtimer * 1.0f) / mEndTimer));

                if (Free(mtimer) == FreeState.Free)
                {
                    if (mState == BuildState.Upgrading)
                    {
                        // The free button takes the icon's place: the icon is hidden while the
                        // button shows.
                        mIconRoot.gameObject.SetActive(false);
                        mFreeBtn.gameObject.SetActive(true);
                    }
                    else
                    {
                        mFreeBtn.gameObject.SetActive(false);
                    }
                }

                // The total is stored at index 0 of the timer's VarStore so each tick in
                // OnTimerCount can recompute progress.
                Core.Var.VarStore span = Core.Var.VarStore.CreateVarStore();
                span.AddInt64(mEndTimer);
                Core.Helpers.Helper.Timer.CreateCountTimer(timerKey, mtimer, OnTimerCount, span);
                GuideSpecial();
            }
        }

        /// <summary>
        /// Tick handler for the countdown, where iCount is the remaining count. Below 1 the
        /// countdown is over: widgets reset, the slider fills, the name and level text return, and
        /// InitRedPoint decides the icon again.
        /// </summary>
        private void OnTimerCount(int iCount, Core.Var.VarStore varStore)
        {
            if (iCount < 1)
            {
                mTimerRoot.SetActive(false);
                mNameRoot.SetActive(true);
                mTimerText.text = string.Empty;
                mTimerSlider.value = 1;
                mFreeBtn.gameObject.SetActive(false);

                mNameText.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildName), " ", API.Text.GetUIString("UIUnLockRegion007", mBuildLevel));
                InitRedPoint();
                return;
            }

            // Total duration that Show or ShowTime stored when the timer was created.
            long ltimer = varStore.GetInt64(0);

            // The per-tick free check mirrors Show, so the button appears as soon as the count
            // drops to mFreeTime; NoticeFree and ShowTime results leave the button unchanged.
            if (Free(iCount) == FreeState.Free)
            {
                if (mState == BuildState.Upgrading)
                {
                    mFreeBtn.gameObject.SetActive(true);
                    mIconRoot.gameObject.SetActive(false);
                }
                else
                {
                    mFreeBtn.gameObject.SetActive(false);
                }
            }

            mTimerText.text = API.Tools.ConvertSecondToDate(iCount);
            // With a total of 600 and a count of 150, the slider reads 1 - 0.25 = 0.75.
            mTimerSlider.value = (1 - (iCount * 1.0f) / ltimer);
        }

        /// <summary>
        /// Expects a VarStore in fixed order: 0 name key, 1 level, 2 remaining time, 3 bank ID, 4
        /// BuildState as an int, 5 total time, 6 can-level-up flag. A null store runs only the
        /// base.
        /// </summary>
        public override void OnShow(Core.Var.VarStore varstore = null)
        {
            base.OnShow(varstore);

            if (varstore != null)
            {
                string name = varstore.GetString(0);
                mBuildName = name;
                mBuildLevel = varstore.GetInt(1);
                long time = varstore.GetInt64(2);
                mBankID = varstore.GetInt(3);
                mState = (BuildState)varstore.GetInt(4);
                long mEndTimer = varstore.GetInt64(5);
                bool canLevelUp = varstore.GetBool(6);
                // Bank ID and state are stored above, before InitIcon and OnBuildStateSet read
                // them.
                InitIcon();
                OnBuildStateSet();
                // timerKey must be built before Show, which destroys and recreates the countdown
                // under this key.
                timerKey = API.StringHelper.StringBuilder("TIME_ITME_HEAD_", mBankID);
                Show(name, mBuildLevel, mEndTimer, time);
                UpdateCanLevelUp(canLevelUp);
                OnBuildStateChange();
                // Runs last, so red-point results can override the icon hiding that Show applies
                // in the free state.
                InitRedPoint();
            }
        }

        /// <summary>
        /// Upgrading shows SpeedUp, Recruiting shows the Recruit marker, and any other state hides
        /// both.
        /// </summary>
        private void OnBuildStateSet()
        {
            if (mState == BuildState.Upgrading)
            {
                mRecruit.gameObject.SetActive(false);
                mSpeedUp.gameObject.SetActive(true);
            }
            else if (mState == BuildState.Recruiting)
            {
                mRecruit.gameObject.SetActive(true);
                mSpeedUp.gameObject.SetActive(false);
            }
            else
            {
                mRecruit.gameObject.SetActive(false);
                mSpeedUp.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The bank 22 icon comes from the inner-city display table with key 22 and function 18 or
        /// 19, chosen by HeroAssistDataService.NotObtainGift. The services are fetched without a
        /// StateRunning check, so these null checks are what guard the lookup.
        /// </summary>
        private void SetAssistIconSpecialist()
        {
            Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
            Service.HeroAssistDataService heroAssistService = API.DataService.Get<Service.HeroAssistDataService>();
            if (heroAssistService != null && mainCityService != null)
            {
                Lanuch.Serializer.InnerCityStateDisplayInfo displayInfo = null;
                if (heroAssistService.NotObtainGift)
                {
                    displayInfo = mainCityService.GetInnerCityStateDisplayInfo(22, 18);
                }
                else
                {
                    displayInfo = mainCityService.GetInnerCityStateDisplayInfo(22, 19);
                }

                if (displayInfo != null)
                {
                    CImage img = mIcon.GetComponent<CImage>();
                    img.ChangeSprite(displayInfo.ShowIcon);
                    API.UITools.AdjustRectEnclosure(img, 48);
                }
            }
        }

        /// <summary>
        /// Chooses the icon sprite from the display table keyed by build type and a function ID
        /// mapped below; unlisted types look up function 0, and nothing changes if the table has no
        /// entry.
        /// </summary>
        private void InitIcon()
        {
            if (API.DataService.StateRunning<Service.MainCityDataService>())
            {
                Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                if (mainCityService != null)
                {
                    GameLogic.ServerData.SBuildingInfo serverInfo = mainCityService.GetSBuildingInfo(mBankID);

                    if (serverInfo == null)
                    {
                        if (mBankID == 22)
                        {
                            SetAssistIconSpecialist();
                        }
                    }
                    else
                    {
                        int funcId = 0;
                        bool iscommerceoffice = false;
                        switch (serverInfo.mBuildType)
                        {
                            case 2:
                            case 3:
                            case 4:
                            case 102:
                            case 103:
                            case 104:
                                funcId = 5;
                                break;
                            case 6:
                            case 106:
                                funcId = 6;
                                break;
                            case 13:
                            case 113:
                                funcId = 9;
                                break;
                            case 12:
                            case 112:
                                funcId = 8;
                                break;
                            // Only type 8 sets the flag that allows the ExportIcon swap; types
                            // 9–11 share function 16 but always use the table icon.
                            case 8:
                                funcId = 16;
                                iscommerceoffice = true;
                                break;
                            case 9:
                            case 10:
                            case 11:
                                funcId = 16;
                                break;
                            case 55:
                                funcId = 20;
                                break;
                        }

                        Lanuch.Serializer.InnerCityStateDisplayInfo displayInfo = mainCityService.GetInnerCityStateDisplayInfo(serverInfo.mBuildType, funcId);
                        if (displayInfo != null)
                        {
                            CImage img = mIcon.GetComponent<CImage>();
                            if (funcId == 16 && iscommerceoffice)
                            {
                                // Exactly one FORCERES entry selects ExportIcon; a count of 0 or 2
                                // or more falls back to the table icon.
                                int i = API.RedPoint.GetRedNum(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES);

                                if (i == 1)
                                {
                                    img.ChangeSprite(ExportIcon);
                                }
                                else
                                {
                                    img.ChangeSprite(displayInfo.ShowIcon);
                                }
                            }
                            else
                            {
                                img.ChangeSprite(displayInfo.ShowIcon);
                            }

                            API.UITools.AdjustRectEnclosure(img, 48);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the name line. While recruiting with recruit data available, it shows the
        /// recruit count under a key chosen by unit type; otherwise it shows name and level.
        /// Recruiting without building info or recruit data leaves the text as it was.
        /// </summary>
        private void OnBuildStateChange()
        {
            GuideSpecial();

            if (mState == BuildState.Recruiting)
            {
                if (API.DataService.StateRunning<Service.MainCityDataService>())
                {
                    Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                    if (mainCityService != null)
                    {
                        GameLogic.ServerData.SBuildingInfo serverInfo = mainCityService.GetSBuildingInfo(mBankID);
                        if (serverInfo != null)
                        {
                            GameLogic.ServerData.BuildingRecruitData recruitData = mainCityService.GetBuildingRecruitData(serverInfo.mBuildType);
                            if (recruitData != null)
                            {
                                string redifKey = string.Empty;

                                // Only types 2–4 and 102–104 map to a key; other recruiting types
                                // pass an empty key to GetUIString.
                                switch (serverInfo.mBuildType)
                                {
                                    case 2:
                                    case 102:
                                        redifKey = "UIInfantryRedif";
                                        break;
                                    case 3:
                                    case 103:
                                        redifKey = "UICavalryRedif";
                                        break;
                                    case 4:
                                    case 104:
                                        redifKey = "UIArcherRedif";
                                        break;
                                }
                                mNameText.text = API.Text.GetUIString(redifKey, recruitData.RedifNum);
                            }
                        }
                    }
                }
            }
            else
            {
                mNameText.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildName), " ", API.Text.GetUIString("UIUnLockRegion007", mBuildLevel));
            }
        }

        /// <summary>
        /// Public end-of-countdown path: stops this item's timer, plays the level-up effect when
        /// upgrade is true, and resets the widgets to the idle look.
        /// </summary>
        public void DestroyTimer(bool upgrade, long mEndTimer)
        {
            if (Core.Helpers.Helper.Timer.IsHaveTimer(timerKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(timerKey);
            }

            if (upgrade)
            {
                PlayEffect();
            }

            if (mNameText != null)
            {
                // Uses the stored mBuildLevel; a new level appears only after UpdateLevel is
                // called.
                mNameText.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildName), " ", API.Text.GetUIString("UIUnLockRegion007", mBuildLevel));
            }

            mTimerRoot.SetActive(false);
            mNameRoot.SetActive(true);
            mFreeBtn.gameObject.SetActive(false);
            InitRedPoint();
        }

        /// <summary>
        /// The first call pops an effect from the pool named by the building's LevelUpEffectID and
        /// parents it under mRoot with the configured local position, rotation and scale. While
        /// that instance is held, later calls just reset it. Either way the finish timer restarts,
        /// so the effect is returned 3 timer units after the last call.
        /// </summary>
        private void PlayEffect()
        {
            // This timer name is a fixed literal rather than a per-slot key like timerKey, so
            // every head item uses the same name.
            if (Core.Helpers.Helper.Timer.IsHaveTimer("PlayEffectBuildLevelUp"))
            {
                Core.Helpers.Helper.Timer.DestroyTimer("PlayEffectBuildLevelUp");
            }

            if (watcher == null)
            {
                if (API.DataService.StateRunning<Service.MainCityDataService>())
                {
                    Service.MainCityDataService mainCityService = API.DataService.Get<Service.MainCityDataService>();
                    if (mainCityService != null)
                    {
                        GameLogic.ServerData.SBuildingInfo serverInfo = mainCityService.GetSBuildingInfo(mBankID);
                        if (serverInfo != null)
                        {
                            Lanuch.Serializer.InnerCityBuildInfo buildInfo = mainCityService.GetBuildInfo(serverInfo.mBuildType);
                            if (buildInfo != null)
                            {
                                int i = buildInfo.LevelUpEffectID;
                                Lanuch.Serializer.EffectInfo effectInfo = mainCityService.GetEffectInfo(i);
                                if (effectInfo != null)
                                {
                                    Core.Pools.EffectObjectPool eff = API.GlobalPool.PopEffectPool(effectInfo.EffectName);
                                    if (eff != null)
                                    {
                                        watcher = eff.PopItem();
                                        if (watcher != null)
                                        {
                                            effectPath = effectInfo.EffectName;
                                            watcher.transform.SetParent(mRoot.transform);
                                            watcher.transform.localPosition = effectInfo.Position;
                                            // Euler angles from the effect info are converted to a
                                            // quaternion for localRotation.
                                            Quaternion r = new Quaternion();
                                            r.eulerAngles = effectInfo.Rotation;
                                            watcher.transform.localRotation = r;

                                            watcher.transform.localScale = effectInfo.Scale;
                                            watcher.gameObject.SetActive(true);
                                            API.Sound.PlayUIAudio("UI_Build_LvlUp");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                watcher.ResetEffect();
            }

            Core.Helpers.Helper.Timer.CreateNormalTimer("PlayEffectBuildLevelUp", 3, PlayEffectBuildLevelUpFinish);
        }

        /// <summary>
        /// Returns the watcher to the pool it came from, found again by effectPath; if that pool
        /// can't be found, the object is destroyed. Clearing watcher lets the next PlayEffect pop a
        /// fresh instance.
        /// </summary>
        private void PlayEffectBuildLevelUpFinish(Core.Var.VarStore varStore)
        {
            if (Core.Helpers.Helper.Timer.IsHaveTimer("PlayEffectBuildLevelUp"))
            {
                Core.Helpers.Helper.Timer.DestroyTimer("PlayEffectBuildLevelUp");
            }

            if (watcher != null)
            {
                Core.Pools.EffectObjectPool eff = API.GlobalPool.PopEffectPool(effectPath);
                if (eff != null)
                {
                    eff.PushItem(watcher);
                }
                else
                {
                    Object.Destroy(watcher.gameObject);
                }

                watcher = null;
            }
        }

        /// <summary>
        /// Public refresh for an item already on screen: applies the new state, redraws time,
        /// slider and free button, then retimes the existing countdown or creates one if none
        /// exists.
        /// </summary>
        public void ShowTime(long mtimer, long mEndTimer, BuildState state)
        {
            mState = state;
            OnBuildStateSet();
            OnBuildStateChange();

            mTimerRoot.SetActive(true);
            mTimerText.text = API.Tools.ConvertSecondToDate(mtimer);
            mTimerSlider.value = ((1 - (mtimer * 1.0f) / mEndTimer));

            // Free shows the button (upgrades only), NoticeFree leaves it as it was, and ShowTime
            // hides it.
            if (Free(mtimer) == FreeState.Free)
            {
                if (state == BuildState.Upgrading)
                {
                    mIconRoot.gameObject.SetActive(false);
                    mFreeBtn.gameObject.SetActive(true);
                }
                else
                {
                    mFreeBtn.gameObject.SetActive(false);
                }
            }
            else if (Free(mtimer) != FreeState.NoticeFree)
            {
                mFreeBtn.gameObject.SetActive(false);
            }

            if (Core.Helpers.Helper.Timer.IsHaveTimer(timerKey))
            {
                // When only the duration is updated, the timer keeps the span stored at creation,
                // so ticks keep using that earlier total rather than this mEndTimer.
                Core.Helpers.Helper.Timer.UpdateDurationForCount(timerKey, mtimer);
            }
            else
            {
                Core.Var.VarStore span = Core.Var.VarStore.CreateVarStore();
                span.AddInt64(mEndTimer);
                Core.Helpers.Helper.Timer.CreateCountTimer(timerKey, mtimer, OnTimerCount, span);
            }
        }

        /// <summary>
        /// Stores the level, rewrites the name text, re-applies state text, then widens the name
        /// background to the text's preferred width plus 40 (120 gives 160). OnBuildStateChange may
        /// replace the text with recruit text before the width is measured.
        /// </summary>
        public void UpdateLevel(int Level)
        {
            mBuildLevel = Level;

            if (mNameText != null)
            {
                mNameText.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildName), " ", API.Text.GetUIString("UIUnLockRegion007", Level));
            }

            OnBuildStateChange();

            if (mNameRoot != null)
            {
                RectTransform rt = mNameRoot.GetComponent<RectTransform>();
                if (rt != null)
                {
                    float hw = mNameText.preferredWidth + 40;
                    rt.sizeDelta = new Vector2(hw, rt.sizeDelta.y);
                }
            }
        }

        /// <summary>
        /// LevelUp is null until OnStart finds it, so earlier calls do nothing.
        /// </summary>
        public void UpdateCanLevelUp(bool canLevelUp)
        {
            if (LevelUp != null)
            {
                LevelUp.SetActive(canLevelUp);
            }
        }

        /// <summary>
        /// Tears down in roughly the reverse order of setup: timers, pooled effect, event
        /// subscriptions, click listeners and fields, then the base last.
        /// </summary>
        public override void Destroy()
        {
            if (Core.Helpers.Helper.Timer != null)
            {
                if (Core.Helpers.Helper.Timer.IsHaveTimer(timerKey))
                {
                    Core.Helpers.Helper.Timer.DestroyTimer(timerKey);
                }
            }

            if (Core.Helpers.Helper.Timer.IsHaveTimer("PlayEffectBuildLevelUp"))
            {
                Core.Helpers.Helper.Timer.DestroyTimer("PlayEffectBuildLevelUp");
            }

            if (watcher != null)
            {
                Core.Pools.EffectObjectPool eff = API.GlobalPool.PopEffectPool(effectPath);
                if (eff != null)
                {
                    eff.PushItem(watcher);
                }
                else
                {
                    Object.Destroy(watcher.gameObject);
                }
            }

            // Uses the same handler references as OnStart so the event system can match and remove
            // them.
            API.Event.Remove(Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_4, OnInnerViewChange);

            mBankID = 0;
            mClickFreeCall = null;
            mClickSpeedUp = null;

            mNameText = null;
            mTimerRoot = null;
            mTimerText = null;
            mTimerSlider = null;

            if (mIcon != null)
            {
                mIcon.onClick.RemoveListener(OnHeadIconClickHandler);
                mIcon = null;
            }

            if (mSpeedUp != null)
            {
                mSpeedUp.onClick.RemoveListener(OnSpeedUpHandler);
                mSpeedUp = null;
            }

            // With the state reset to None, OnSpeedUpHandler and Free no longer treat the item as
            // upgrading.
            mState = BuildState.None;

            base.Destroy();
        }
    }
}
