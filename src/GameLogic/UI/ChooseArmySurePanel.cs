/*
 * Shows the confirmation step before an army marches. OnShow reads the march parameters from a
 * VarStore in a fixed order, fills the left and right info columns, dispatches UI events asking
 * for army and building details, lays out five pooled hero slots, and sets button captions and
 * warning text by march type. Data then arrives through public methods such as ShowArmyInfo,
 * UpdateGeneral, SetBuildInfo and OnShowWarn, which can disable the march buttons or change the
 * warning state. A march button runs OnChuzheng, which confirms according to mWarnState, checks
 * that the army is idle, asks again for marches over an hour, and hands a VarStore payload to the
 * ChooseArmyLogicBase received at show time. OnDestroy returns the slots to the pool and detaches
 * every listener that OnStart added.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.UI;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Pools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Core.Timer;
using System.Xml.Serialization;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel state lives in fields set by OnShow and by the public update methods. OnShow only
    /// overwrites the fields its march type reads, so values such as mTradeInfo, mnTroops,
    /// mnBuildType or bFlagWarn can carry over from an earlier show of the same panel instance.
    /// </summary>
    public class ChooseArmySurePanel : IPanel
    {
        /// <summary>
        /// Event ids this panel passes to DispatchEvent. AFTER_SHOW is sent last in OnShow, after
        /// every field and text has been set, so a listener that reacts to it sees the panel fully
        /// filled.
        /// </summary>
        public const int AFTER_SHOW = 2001;
        public const int CLICK_CHOOSECITY = 1001;
        public const int CLICK_RES = 1002;
        public const int CLICK_BUILDINFO = 1003;
        public const int CLICK_ARMYINFO = 1004;
        public const int CLICK_QUERY_ARMY_COUNT = 1005;
        public const int ONSURECHOOSEARMY = 1006;
        public const int CLICK_RECRUIT = 1007;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum EventArgs
        {
            /// <summary>
            /// Close has its own id rather than one of the constants above. The panel's close
            /// handler dispatches DispatchEventDefine.UIEVENT_CLOSE, not this value.
            /// </summary>
            Close = 99001,
            ShowPanel = AFTER_SHOW,
            ClickRes = CLICK_RES,
            ClickBuildInfo = CLICK_BUILDINFO,
            QueryArmyCount = CLICK_QUERY_ARMY_COUNT,
            SureChooseArmy = ONSURECHOOSEARMY,
            ClickRecruit = CLICK_RECRUIT,
        }

        /// <summary>
        /// The ArmyItem passed in OnShow. Its army field holds the ArmyInfo whose UID, soldiers,
        /// speed and return position fill the panel, and UpdateArmyInfo swaps that field in place.
        /// It is also the object sent in the march payload.
        /// </summary>
        private ArmyItem mArmyInfo;
        /// <summary>
        /// Target tile in data coordinates, read in OnShow. Map lookups cast them to ushort.
        /// SetInfo prints them after mAtkTarget unless the ruins service marks the position
        /// invisible.
        /// </summary>
        private int mnDataX;
        private int mnDataY;
        private string strCityUID;
        /// <summary>
        /// Read in OnShow for every march type but used only for ALLIANCETRANSPORT, where it
        /// decides whether mBtnRes is visible.
        /// </summary>
        private bool bArmyInCity = false;
        private string mAtkTarget = null;
        /// <summary>
        /// When true, ArmyNum shows the army's own nSoldiers, the stamina cost line is computed,
        /// and the busy check also rejects a non-null static status outside the main city. When
        /// false, ArmyNum shows the summed general maximum and PowerCost is left blank.
        /// </summary>
        private bool mbRealArmy = false;
        /// <summary>
        /// Read only for the combat and auto march types. ShowTroopsWarn gives -1 and -2 their own
        /// warnings, leaves other negative values without text, and uses any non-negative value as
        /// the reference for its percentage bands.
        /// </summary>
        private int mnTroops;
        /// <summary>
        /// Baseline for GetNoticeKey: a hero's level minus this value is matched against the
        /// HeroExpCfg ranges.
        /// </summary>
        private int mArmyLevel;
        private MarchType mMarchType;
        /// <summary>
        /// Set to 0 by the blue button and 1 by the yellow one. It goes into the march payload, and
        /// only 0 also dispatches ONSURECHOOSEARMY after sending.
        /// </summary>
        private int mAutoRecruit;

        #region View
        private Button mBtnClose;
        private Button mBtnCloseBG;
        private Button mBtnCloseSureChuZheng;
        /// <summary>
        /// Mirrors API.Setting.NotCloseChoArmyPanel. OnStart initialises it from the setting, and
        /// every change writes the new value back.
        /// </summary>
        private CToggle mNotCloseChooseArmyPanelToggle;
        private CButton mRecruitBtn;

        /// <summary>
        /// The two march buttons. SwitchChuzhengBtnStyle decides which are visible and where.
        /// SetChuzhengBtnState enables or disables both together, so one cannot be blocked while
        /// the other stays usable.
        /// </summary>
        private Button mRightBlueBtn;
        private Button mRightYellowBtn;
        private Button mBtnOpenFormationPanel;
        private CText mBlueTxt;
        private CText mRightYellowTxt;

        private CText mTextTitle;

        private Button mBtnRes;

        private CText mTextFormationName;

        // 左列表

        private CText ArmyNum;
        private CText ArmySpeed;
        private CText PowerCost;
        private CText ArmyWeight;
        private CText mAttackCity;
        private CText mAttackTarget;
        private CText mStartPos;
        private CText mTargetPos;

        /// <summary>
        /// Title and value of the right-hand row whose meaning changes by march type. It shows the
        /// trade capacity for TRADE_SRC_TO_DST, the AllianceOrder card count for SEA_DEFEND, and
        /// otherwise the attackCity value passed to ShowArmyInfo.
        /// </summary>
        private CText mAttackCityTitle;
        private CText mAttackCityTxt;

        /// <summary>
        /// Filled by SetInfo from the ArmyItem's StrTimer and Timer. Both are blanked while the
        /// army is inside the city.
        /// </summary>
        private CText mArmyCostTime;
        private CText mArmyReachTime;
        private CText mArmyCostTimeTitle;
        private CText mArmyReachTimeTitle;

        private CText mTipTxt;

        /// <summary>
        /// Shared warning line written by ShowWarningTxt, SetAllianceInfo, ShowTroopsWarn,
        /// ShowHeroExpNotice and OnShowWarn. Whichever runs last decides the text.
        /// </summary>
        private CText mTextWarn;

        // 联盟建筑信息
        private int mnBuildType;

        /// <summary>
        /// Set by SetBuildInfo. For BUILD_FORT, SetAllianceInfo compares its ArmySoliders
        /// requirement against the army's current soldier total.
        /// </summary>
        private DAllianceBuildInfo mAllianceBuildInfo;

        #endregion View

        #region Model

        /// <summary>
        /// The hero slots, indexed by General.nArmyIndex - 1. They are rebuilt on every OnShow and
        /// returned to the pool on the next show or in OnDestroy.
        /// </summary>
        private List<ChooseArmySureItem> mArmyGeneralInfo;

        /// <summary>
        /// Received in OnShow. SendChooseArmy and OnClickTrainHandler hand it the payload and then
        /// call its Destroy. The trade description reads its TargetX and TargetY.
        /// </summary>
        private ChooseArmyLogicBase mChooseLogic;

        /// <summary>
        /// Running sums of nCurSoldiers and nMaxSoldiers over the generals given to ShowArmyInfo.
        /// Both are reset to zero at its start, so they describe only the latest call.
        /// </summary>
        private int mnCurrentArmySolider;

        private int mnMaxArmySolider;

        /// <summary>
        /// Read from the VarStore only for TRADE_SRC_TO_DST. OnClickTrade sends its source, target
        /// and task ids.
        /// </summary>
        private SearborneTradeDataService.TradeInfoArrData.TradeInfo mTradeInfo;

        /// <summary>
        /// HeroExpCfg entries keyed by their Key, parsed in OnStart from the HeroExpReduceCfg game
        /// config. GetNoticeKey and ShowHeroExpNotice read from it.
        /// </summary>
        private Dictionary<int, HeroExpCfg> ExpCfg = new Dictionary<int, HeroExpCfg>();

        #endregion Model

        /// <summary>
        /// Decides in OnChuzheng whether a confirmation box comes first: State0 and State2 ask
        /// before marching, while State1 and State3 go straight to MsgOkCallBack.
        /// </summary>
        private enum WarnState
        {
            State0,
            State1,
            State2,
            State3,
        }

        /// <summary>
        /// State1 is the starting value and is restored in OnDestroy. Only OnShowWarn moves it
        /// elsewhere.
        /// </summary>
        private WarnState mWarnState = WarnState.State1;

        public ChooseArmySurePanel()
            : base("ChooseArmySurePanel", true)
        {
        }

        /// <summary>
        /// Looks up each widget by its path under the prefab and wires the click handlers once per
        /// panel start. Both the background mask and the close button route to the same close
        /// handler.
        /// </summary>
        public override void OnStart()
        {
            mBtnCloseBG = GetChild<Button>("UI/BGMask");

            mBtnCloseBG.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnCloseSureChuZheng = GetChild<Button>("UI/SurePanel/CloseBtn");

            mBtnCloseSureChuZheng.onClick.AddListener(OnClickBtnCloseHandler);

            mRightBlueBtn = GetChild<Button>("UI/SurePanel/BtnSureChuZheng");

            mRightBlueBtn.onClick.AddListener(OnClickSureChuZheng);

            mRecruitBtn = GetChild<CButton>("UI/SurePanel/BtnRecruit");

            mRecruitBtn.onClick.AddListener(OnRecruitHanlder);

            mBlueTxt = GetChild<CText>("UI/SurePanel/BtnSureChuZheng/Text");

            mRightYellowBtn = GetChild<Button>("UI/SurePanel/BtnSureChuZheng2");

            mRightYellowBtn.onClick.AddListener(OnClickSureChuZheng2);

            mRightYellowTxt = GetChild<CText>("UI/SurePanel/BtnSureChuZheng2/Text");

            mTextTitle = GetChild<CText>("UI/SurePanel/Frame/txtTitle");

            mBtnOpenFormationPanel = GetChild<CButton>("UI/SurePanel/BtnOpenFormationPanel");

            // The formation button is wired only when the prefab has it, and OnDestroy null-checks
            // it the same way.
            if (mBtnOpenFormationPanel != null)
            {
                mBtnOpenFormationPanel.onClick.AddListener(OnOpenFormationPanel);
            }

            // "不再显示队列选择窗口"的toggle init
            mNotCloseChooseArmyPanelToggle = GetChild<CToggle>("UI/SurePanel/NotCloseChooseArmyPanelToggle/Toggle");

            if (mNotCloseChooseArmyPanelToggle != null)
            {
                mNotCloseChooseArmyPanelToggle.isOn = API.Setting.NotCloseChoArmyPanel; 
                mNotCloseChooseArmyPanelToggle.onValueChanged.AddListener(OnNotCloseCAPToggleHandler);
            }

            mTextFormationName = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/FormationName/FormationName");

            ArmyNum = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/ArmyNum/ArmyNum");
            ArmySpeed = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/ArmySpeed/ArmySpeed");
            PowerCost = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/PowerCost/PowerCost");
            ArmyWeight = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/ArmyWeight/ArmyWeight");
            mAttackCity = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/AttackCastle/AttackCastle");
            mStartPos = GetChild<CText>("UI/SurePanel/CityInfoRight/StartPoint/StartPoint");
            mTargetPos = GetChild<CText>("UI/SurePanel/CityInfoRight/EndPoint/EndPoint");

            mAttackCityTitle = GetChild<CText>("UI/SurePanel/CityInfoRight/AtkCity");
            mAttackCityTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/AtkCity/Value");

            mArmyCostTime = GetChild<CText>("UI/SurePanel/CityInfoRight/CostTime/CostTime");
            mArmyReachTime = GetChild<CText>("UI/SurePanel/CityInfoRight/ReachTime/ReachTime");
            mArmyCostTimeTitle = GetChild<CText>("UI/SurePanel/CityInfoRight/CostTime");
            mArmyReachTimeTitle = GetChild<CText>("UI/SurePanel/CityInfoRight/ReachTime");

            mAttackTarget = GetChild<CText>("UI/SurePanel/CityInfoRight/Target/Target");

            mTipTxt = GetChild<CText>("UI/SurePanel/Tip");

            mBtnRes = GetChild<Button>("UI/SurePanel/BtnRes");

            // Hidden by default. ShowWarningTxt shows it only for ALLIANCETRANSPORT, and only when
            // the army is in the city.
            mBtnRes.gameObject.SetActive(false);

            mBtnRes.onClick.AddListener(OnClickRes);

            mTextWarn = GetChild<CText>("UI/SurePanel/Warn");

            // The experience table is parsed once per panel start, so a config change takes effect
            // only after the panel is started again.
            LoadHeroExpCfg();
        }

        /// <summary>
        /// Rebuilds the hero slots from the shared "ChooseArmySureItem" pool. Each show therefore
        /// starts from new ChooseArmySureItem objects with no general attached, and ShowArmyInfo or
        /// UpdateGeneral fills them afterwards.
        /// </summary>
        private void ShowGeneral()
        {
            PrefabPools pools = API.GlobalPool.PopPool("ChooseArmySureItem");

            GameObject genrelRoot = GetChild("UI/SurePanel/GeneralList");

            if (mArmyGeneralInfo != null)
            {
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    ChooseArmySureItem oldItem = mArmyGeneralInfo[i];
                    if (oldItem != null)
                    {
                        // Each old slot loses its click listener and runs OnDestroy before its
                        // root goes back to the pool, so a reused prefab carries no handler from
                        // the previous show.
                        oldItem.RemoveEventListener(HeroItemBase.HeroItemOnClick, OnClickHeroHandler);
                        oldItem.OnDestroy();
                        if (pools != null)
                        {
                            pools.PushItem(oldItem.mRoot);
                        }
                    }
                }
            }
            // A new list is made even when the pool or root is missing. In that case the panel
            // runs with zero slots, and every index check against Count in ShowArmyInfo and
            // UpdateGeneral fails quietly.
            mArmyGeneralInfo = new List<ChooseArmySureItem>();

            if (genrelRoot != null && pools != null)
            {
                float nCount = 0;

                // There are always five hero slots, popped from the shared pool. The next show
                // and OnDestroy push them back.
                int max = 5;

                for (int i = 0; i < max; i++)
                {
                    GameObject root = pools.PopItem();
                    // Passing false keeps the pooled root's local layout instead of preserving its
                    // world position under the new parent. Scale is then forced to one in case the
                    // pool left it changed.
                    root.transform.SetParent(genrelRoot.transform, false);

                    root.transform.localScale = Vector3.one;
                    root.SetActive(true);
                    // Slot roots are named by their index, 0 to 4.
                    root.name = i.ToString();

                    ChooseArmySureItem item = new ChooseArmySureItem(root);
                    item.OnStart();
                    item.AddEventListener(HeroItemBase.HeroItemOnClick, OnClickHeroHandler);
                    mArmyGeneralInfo.Add(item);

                    if (item.mGeneral != null)
                    {
                        nCount += item.mGeneral.nCurSoldiers;
                    }
                }
            }
        }

        /// <summary>
        /// Lays out the march buttons by march type. Two-button types move blue to x -165 beside
        /// yellow. One-button types centre yellow at x 0 and hide blue. Unlisted types show the
        /// recruit button, hide yellow, and leave blue as it was.
        /// </summary>
        private void SwitchChuzhengBtnStyle(MarchType marchType)
        {
            switch (marchType)
            {
                case MarchType.PURPOSE_TYPE_SWEEP:
                case MarchType.PURPOSE_TYPE_STORM:
                case MarchType.PURPOSE_TYPE_PVP:
                case MarchType.PURPOSE_TYPE_SEA_DEFEND:
                case MarchType.PURPOSE_TYPE_FIGHT:
                case MarchType.PURPOSE_TYPE_Defend:
                    {
                        #region 两个按钮样式

                        RectTransform rect = mRightBlueBtn.GetComponent<RectTransform>();

                        if (rect != null)
                        {
                            rect.anchoredPosition = new Vector2(-165, rect.anchoredPosition.y);
                        }

                        mRecruitBtn.gameObject.SetActive(false);

                        mRightYellowBtn.gameObject.SetActive(true);

                        mRightBlueBtn.gameObject.SetActive(true);

                        #endregion
                        break;
                    }
                case MarchType.PURPOSE_TYPE_AUTO_DEFEND:
                case MarchType.PURPOSE_TYPE_AUTO_SAODANG:
                case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                case MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE:
                case MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE:
                case MarchType.PURPOSE_TYPE_AUTO_EXPEDITION:
                    {
                        #region 一个按钮样式

                        RectTransform rect = mRightYellowBtn.GetComponent<RectTransform>();

                        if (rect != null)
                        {
                            rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
                        }

                        mRecruitBtn.gameObject.SetActive(false);

                        mRightYellowBtn.gameObject.SetActive(true);

                        mRightBlueBtn.gameObject.SetActive(false);

                        #endregion
                        break;
                    }
                case MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST:
                    {
                        #region

                        RectTransform rect = mRightYellowBtn.GetComponent<RectTransform>();

                        if (rect != null)
                        {
                            rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
                        }

                        mRecruitBtn.gameObject.SetActive(false);

                        mRightYellowBtn.gameObject.SetActive(true);

                        mRightBlueBtn.gameObject.SetActive(false);

                        // Yellow's listeners are replaced, so for TRADE_SRC_TO_DST the button
                        // sends the trade through OnClickTrade instead of OnClickSureChuZheng2.
                        // OnDestroy clears yellow with RemoveAllListeners, which covers either
                        // handler.
                        mRightYellowBtn.onClick.RemoveAllListeners();

                        mRightYellowBtn.onClick.AddListener(OnClickTrade);

                        #endregion
                        break;
                    }
                default:
                    {
                        mRecruitBtn.gameObject.SetActive(true);

                        mRightYellowBtn.gameObject.SetActive(false);

                        break;
                    }
            }
        }

        /// <summary>
        /// Lays out the buttons first, then sets captions, tip and warning for the march type. Each
        /// case touches only the texts it names, so any other text keeps its prefab value or
        /// whatever an earlier show or update left there.
        /// </summary>
        private void ShowWarningTxt()
        {
            SwitchChuzhengBtnStyle(mMarchType);

            switch (mMarchType)
            {
                case MarchType.PURPOSE_TYPE_FIGHT:
                    {
                        mTipTxt.text = API.Text.GetUIString("UI_ChooseArmyTip");

                        //是否推荐联盟一起打
                        WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnDataX, (ushort)mnDataY);

                        // For FIGHT, the tip depends on the target building's CityType. The C_0
                        // through B range, bridges, ports and islands get one tip; S, WONDER and
                        // WONDER_1 through WONDER_30 get another. Any other type, or no building,
                        // keeps UI_ChooseArmyTip.
                        if (buildInfo != null)
                        {
                            if ((buildInfo.CityType >= CityType.CONF_CITY_TYPE_C_0
                                && buildInfo.CityType <= CityType.CONF_CITY_TYPE_B)
                                || (buildInfo.CityType == CityType.CONF_CITY_TYPE_BRIDGE
                                || buildInfo.CityType == CityType.CONF_CITY_TYPE_PORT
                                || buildInfo.CityType == CityType.CONF_CITY_TYPE_ISLAND))
                            {
                                mTipTxt.text = API.Text.GetUIString("UI_AttackCityTip");
                                mTipTxt.gameObject.SetActive(true);
                            }

                            if (buildInfo.CityType == CityType.CONF_CITY_TYPE_S
                                || buildInfo.CityType == CityType.CONF_CITY_TYPE_WONDER
                                || (buildInfo.CityType >= CityType.CONF_CITY_TYPE_WONDER_1
                                && buildInfo.CityType <= CityType.CONF_CITY_TYPE_WONDER_30))
                            {
                                mTipTxt.text = API.Text.GetUIString("UI_RecommendAllianceTogether");
                                mTipTxt.gameObject.SetActive(true);
                            }
                        }

                        break;
                    }
                case MarchType.PURPOSE_TYPE_TRANSFER:
                    {
                        mBlueTxt.text = API.Text.GetUIString("ArmyDynamicStatus3");
                        mTipTxt.text = API.Text.GetUIString("UIChooseArmy26");
                        mTextWarn.text = API.Text.GetUIString("UI_TransferDesc");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT:
                    {
                        // The resource button appears only for this march type and only when the
                        // army is in the city. Other types leave it hidden as OnStart set it.
                        mBtnRes.gameObject.SetActive(bArmyInCity);
                        mBlueTxt.text = API.Text.GetUIString("Redeploy_YunLiang");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_BUILD_FORT:
                    {
                        mTipTxt.text = string.Empty;
                        mBlueTxt.text = API.Text.GetUIString("Redeploy_JianShe");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_Defend:
                    {
                        mRightYellowTxt.text = API.Text.GetUIString("Redeploy_SuppleFarm");
                        mBlueTxt.text = API.Text.GetUIString("Redeploy_ZhuJun");
                        mTipTxt.text = API.Text.GetUIString("UIChooseArmy25");
                        mTextWarn.text = API.Text.GetUIString("UI_DefendDesc");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_AUTO_DEFEND:
                    {
                        mRightYellowTxt.text = API.Text.GetUIString("UIRedeploy59");
                        mTipTxt.text = API.Text.GetUIString("UIChooseArmy25");
                        mTextWarn.text = API.Text.GetUIString("UI_AutoDefendDesc");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_SWEEP:
                    {
                        // 占领野地的时候，叫战斗，野蛮城建筑用"扫荡"。
                        mTipTxt.text = API.Text.GetUIString("UI_ChooseArmyTip");
                        mRightYellowTxt.text = API.Text.GetUIString("Redeploy_SuppleSweep");
                        mBlueTxt.text = API.Text.GetUIString("UIRedeploy31");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_AUTO_SAODANG:
                    {
                        mTipTxt.text = API.Text.GetUIString("UI_ChooseArmyTip");
                        mRightYellowTxt.text = API.Text.GetUIString("UI_AutoSaoDang");
                        mTextWarn.text = API.Text.GetUIString("UI_AutoSweeDesc");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_AUTO_EXPEDITION:
                    {
                        mTipTxt.text = API.Text.GetUIString("UI_ChooseArmyTip");
                        mRightYellowTxt.text = API.Text.GetUIString("UI_AutoExpedition");
                        mTextWarn.text = API.Text.GetUIString("UI_AutoExpeditionDesc");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_STORM:
                    {
                        // 占领野地的时候，叫强行抢占；占领野蛮城建筑用"强行攻占"。
                        mTipTxt.text = API.Text.GetUIString("UI_ChooseArmyTip");
                        mTextWarn.text = API.Text.GetUIString("UI_ForceAttackDesc");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_PVP:
                    {
                        mTipTxt.text = API.Text.GetUIString("UI_ChooseArmyTip");
                        mTextWarn.text = API.Text.GetUIString("UI_PVPDesc");
                        mBlueTxt.text = API.Text.GetUIString("UI_PVP");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_COLLECT:
                    {
                        mTextWarn.text = API.Text.GetUIString("UI_CollectDesc");
                        mBlueTxt.text = API.Text.GetUIString("UI_Collect");

                        CollectDataService collect = API.DataService.Get<CollectDataService>();

                        // The remaining count comes from CollectDataService.GetLeftCount for the
                        // matching CollectType. Without the service, the tip keeps its previous
                        // text and visibility.
                        if (collect != null)
                        {
                            //显示采集次数
                            mTipTxt.gameObject.SetActive(true);
                            mTipTxt.text = API.Text.GetUIString("UI_CollectCount", collect.GetLeftCount(CollectType.CT_COLLECT));
                        }

                        break;
                    }
                case MarchType.PURPOSE_TYPE_SEARCH:
                    {
                        mTextWarn.text = API.Text.GetUIString("UI_SearchDesc");
                        mBlueTxt.text = API.Text.GetUIString("UI_Search");

                        CollectDataService collect = API.DataService.Get<CollectDataService>();

                        if (collect != null)
                        {
                            mTipTxt.gameObject.SetActive(true);
                            mTipTxt.text = API.Text.GetUIString("UI_SearchCount", collect.GetLeftCount(CollectType.CT_SEARCH));
                        }

                        break;
                    }
                case MarchType.PURPOSE_TYPE_TRAIN:
                    {
                        mBlueTxt.text = API.Text.GetUIString("UI_Train");

                        // The warning is cleared now and filled after API.NextFrame's delay of 15.
                        // GetHeroObtainEXP and GetTrainCount therefore read the slots' generals as
                        // they are when the callback runs, not at show time.
                        mTextWarn.text = string.Empty;

                        API.NextFrame.Add(15, (var) =>
                        {
                            mTextWarn.text = API.Text.GetUIString("UI_TrainDesc", GetHeroObtainEXP(), GetTrainCount());
                        });
                        break;
                    }
                case MarchType.PURPOSE_TYPE_SALVAGE:
                    {
                        mTextWarn.text = API.Text.GetUIString("UI_SalvageDesc");
                        mBlueTxt.text = API.Text.GetUIString("UI_Salvage");

                        CollectDataService collect = API.DataService.Get<CollectDataService>();

                        if (collect != null)
                        {
                            //显示采集次数
                            mTipTxt.gameObject.SetActive(true);
                            mTipTxt.text = API.Text.GetUIString("UI_SalvageCount", collect.GetLeftCount(CollectType.CT_SALVAGE));
                        }

                        break;
                    }
                case MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST:
                    {
                        #region

                        // The trade march renames the title and the right-hand row titles, turning
                        // the time rows into arrival and round-trip labels.
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Trade25");
                        }

                        if (mArmyReachTimeTitle != null)
                        {
                            mArmyReachTimeTitle.text = API.Text.GetUIString("UIPredictArrive");
                        }

                        if (mArmyCostTimeTitle != null)
                        {
                            mArmyCostTimeTitle.text = API.Text.GetUIString("UIToBackTime");
                        }

                        if (mAttackCityTitle != null)
                        {
                            mAttackCityTitle.text = API.Text.GetUIString("UI_Trade09");
                        }

                        mRightYellowTxt.text = API.Text.GetUIString("Redeploy_SrcToDst");

                        mTextTitle.text = API.Text.GetUIString("UI_Trade25");

                        // The description needs both the army's return point and the choose
                        // logic's target, each turned into a region name. If either object is
                        // missing, the warning keeps its previous text.
                        if (mChooseLogic != null
                            && mArmyInfo != null
                            && mArmyInfo.army != null)
                        {
                            string playerLoc = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mArmyInfo.army.nReturnX, mArmyInfo.army.nReturnY));
                            string targetLoc = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mChooseLogic.TargetX, mChooseLogic.TargetY));

                            mTextWarn.text = API.Text.GetUIString("UI_SrcToDstDesc", targetLoc, playerLoc);
                        }

                        #endregion
                        break;
                    }
                case MarchType.PURPOSE_TYPE_SEA_DEFEND:
                    {
                        #region

                        if (mAttackCityTitle != null)
                        {
                            mAttackCityTitle.text = API.Text.GetNameString("AllianceOrder");
                        }

                        mRightYellowTxt.text = API.Text.GetUIString("Redeploy_SuppleFarm");

                        mBlueTxt.text = API.Text.GetUIString("Redeploy_ZhuJun");

                        mTipTxt.text = API.Text.GetUIString("UI_SeaDefendTip");

                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_SeaDefend");
                        }

                        #endregion
                        break;
                    }
                case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                case MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE:
                case MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE:
                    {
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Trade20");
                        }

                        mTipTxt.text = API.Text.GetUIString("Redeploy_HomeToSrc");

                        mBlueTxt.text = API.Text.GetUIString("UIChooseArmy6");

                        break;
                    }
                case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                    {
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_SearchTreasure");
                        }

                        mBlueTxt.text = API.Text.GetUIString("UI_SearchTreasure");

                        // Each search type passes its own skill id to GetAdventureSkillRange. The
                        // tip shows 0 when the army has no qualifying assist job skill level.
                        mTipTxt.text = API.Text.GetUIString("UI_SearchTreasureTip", GetAdventureSkillRange(107));
                        break;
                    }
                case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                    {
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_SearchSecret");
                        }

                        mBlueTxt.text = API.Text.GetUIString("UI_SearchSecret");

                        mTipTxt.text = API.Text.GetUIString("UI_SearchSecretTip", GetAdventureSkillRange(108));
                        break;
                    }
                case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                    {
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_SearchAddress");
                        }

                        mBlueTxt.text = API.Text.GetUIString("UI_SearchAddress");

                        mTipTxt.text = API.Text.GetUIString("UI_SearchAddressTip", GetAdventureSkillRange(109));

                        break;
                    }
                case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                    {
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_SearchInFog");
                        }

                        mBlueTxt.text = API.Text.GetUIString("UI_SearchInFog");

                        mTipTxt.text = API.Text.GetUIString("UI_SearchInFogTip", GetAdventureSkillRange(110));
                        break;
                    }
                default:
                    {
                        // Types without their own case, such as ALLIANCETRANSPORT's neighbours in
                        // the enum, fall back to the generic march caption and tip.
                        mBlueTxt.text = API.Text.GetUIString("UIChooseArmy6");
                        mTipTxt.text = API.Text.GetUIString("UIChooseArmy23");
                        break;
                    }
            }
        }


        /// <summary>
        /// Asks HeroManager for the assist job skill level of this army under the current march
        /// type, then looks up the range for the given skill id at that level in the Dskill_march
        /// table. Returns 0 when there is no army, the level is 0, or the table is unavailable.
        /// </summary>
        private int GetAdventureSkillRange(int ajSkillId)
        {
            if (mArmyInfo == null || mArmyInfo.army == null)
            {
                return 0;
            }
            var serializer = API.Serial.GetXmlSerializer<Dskill_marchSer>(string.Empty);

            Dictionary<string, HeroManager.AssistJobSkillCond> Conds = null;

            int jobSkillLvl = 0;

            bool bImgGpIsInMarch = false;

            bool bHSGpIsInMarch = false;

            bool jobSkillOK = HeroManager.Instance.CalculateAssistJobSkillCond(mArmyInfo.army.strUID, mMarchType, ref Conds, ref jobSkillLvl, ref bImgGpIsInMarch, ref bHSGpIsInMarch);

            if (jobSkillLvl > 0 && serializer != null)
            {
                int delta = serializer.GetRangeBySkillidAndSkillLv(ajSkillId, jobSkillLvl);

                return delta;
            }

            return 0;
        }

        /// <summary>
        /// Estimates training experience from the current age, the target tile level and the
        /// soldiers in the filled slots. It returns 0 when no slot holds soldiers, when the trend
        /// service, config or tile is missing, or when the age index is outside ExpBase.
        /// </summary>
        private int GetHeroObtainEXP()
        {
            float curArmySolidersCount = 0;
            float exp = 0;

            if (mArmyGeneralInfo != null)
            {
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    if (mArmyGeneralInfo[i] != null
                        && mArmyGeneralInfo[i].mGeneral != null)
                    {
                        // Soldiers are summed as float so the multiplier below keeps its fraction
                        // until the final cast.
                        curArmySolidersCount += mArmyGeneralInfo[i].mGeneral.nCurSoldiers;
                    }
                }
            }

            DCollectConfigSer collectConfigSere = API.Serial.GetXmlSerializer<DCollectConfigSer>(string.Empty);

            WorldTrendDataService trend = API.DataService.Get<WorldTrendDataService>();

            TileInfo tile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDataX, (ushort)mnDataY);

            if (curArmySolidersCount > 0
                && trend != null
                && collectConfigSere != null
                && tile != null)
            {
                DCollectConfigInfo collgeconfig = collectConfigSere.GetByType(DCollectConfigSer.Type.Train);

                if (collgeconfig != null
                    && collgeconfig.ExpBase != null
                    && (int)trend.CurAgeId < collgeconfig.ExpBase.Count)
                {
                    // Example: ExpBase[age] = 100 and ExpAdd = 20 on a level 5 tile gives 100 + 20
                    // * 3 = 160. A level 1 tile gives 80, because the level offset can be
                    // negative.
                    exp = collgeconfig.ExpBase[(int)trend.CurAgeId];

                    exp += collgeconfig.ExpAdd * (tile.Level - 2);

                    // Continuing the example: 2000 soldiers with ResSoldierFactor 1000 gives a
                    // multiplier of 3, so 480. A factor of 0 or less skips the multiplier instead
                    // of dividing by it.
                    if (collgeconfig.ResSoldierFactor > 0)
                    {
                        float multi = 1 + curArmySolidersCount / collgeconfig.ResSoldierFactor;
                        exp *= multi;
                    }
                }
            }

            // The cast truncates toward zero, so 480.9 becomes 480.
            return (int)exp;
        }

        /// <summary>
        /// Clears the table first, so a second call replaces it rather than adding to it. The
        /// config is split on commas with empty pieces dropped, each piece is parsed by the
        /// HeroExpCfg constructor, and a repeated Key keeps its first entry. A missing or empty
        /// config leaves the table empty, which turns off the experience notice.
        /// </summary>
        private void LoadHeroExpCfg()
        {
            ExpCfg.Clear();

            string ExpCfgStr = API.Text.GetGameConfigString("HeroExpReduceCfg");

            if (!string.IsNullOrEmpty(ExpCfgStr))
            {
                string[] cfgItem = API.StringHelper.Split(ExpCfgStr, ',', StringSplitOptions.RemoveEmptyEntries);

                if (cfgItem != null
                    && cfgItem.Length > 0)
                {
                    for (int i = 0; i < cfgItem.Length; i++)
                    {
                        HeroExpCfg expCfg = new HeroExpCfg(cfgItem[i]);

                        if (expCfg != null
                            && !ExpCfg.ContainsKey(expCfg.Key))
                        {
                            ExpCfg.Add(expCfg.Key, expCfg);
                        }
                    }
                }
            }
        }

        #region event

        private void OnRecruitHanlder()
        {
            // Recruitment is handled by whoever listens for CLICK_RECRUIT; the panel only forwards
            // the click.
            DispatchEvent(new UIEvent(CLICK_RECRUIT, null));
        }

        private void OnClickHeroHandler(BubbleEventBase bEvent)
        { }

        /// <summary>
        /// Opens FormationService with the army's city UID first and its own UID second, the order
        /// that service reads them. Without an army, the click does nothing.
        /// </summary>
        private void OnOpenFormationPanel()
        {
            if (mArmyInfo != null
                && mArmyInfo.army != null)
            {
                VarStore var = VarStore.CreateVarStore();

                var.AddString(mArmyInfo.army.strCityUID);//城市ID

                var.AddString(mArmyInfo.army.strUID);//部队ID

                API.UIService.Open<FormationService>(var);
            }
        }

        #endregion event

        /// <summary>
        /// Reads the march parameters in a fixed order: march type, target x and y, ArmyItem,
        /// in-city flag, choose logic, real-army flag and target name, followed by fields that
        /// depend on the march type. The sender must write them in exactly this order, because each
        /// Get call advances the store's position.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);

            // If OnStart did not find these widgets, the panel logs a warning and stops before
            // touching the VarStore. Every field then keeps its value from the last show.
            if (mBlueTxt == null
                || mBtnRes == null)
            {
                LogHelper.LogWarning("Interface initialization failed");
                return;
            }

            // Rewinds the store so reading starts at the first value even if it was read before.
            varStore.Position = 0;

            mMarchType = (MarchType)varStore.GetInt();

            mnDataX = varStore.GetInt();
            mnDataY = varStore.GetInt();

            mArmyInfo = varStore.GetObject() as ArmyItem;

            bArmyInCity = varStore.GetBool();

            mChooseLogic = varStore.GetObject() as ChooseArmyLogicBase;

            mbRealArmy = varStore.GetBool();

            mAtkTarget = varStore.GetString();

            switch (mMarchType)
            {
                case MarchType.PURPOSE_TYPE_TRANSFER:
                    {
                        strCityUID = varStore.GetString();
                        break;
                    }
                case MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT:
                    {
                        // ALLIANCETRANSPORT sends its build type as a string, parsed with a
                        // fallback of 0. BUILD_FORT and the trade types send it as an int.
                        mnBuildType = API.StringHelper.IntParse(varStore.GetString(), 0);
                        break;
                    }
                case MarchType.PURPOSE_TYPE_BUILD_FORT:
                case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                case MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE:
                case MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE:
                    {
                        mnBuildType = varStore.GetInt();
                        string buildName = varStore.GetString();
                        break;
                    }
                case MarchType.PURPOSE_TYPE_FIGHT:
                case MarchType.PURPOSE_TYPE_Defend:
                case MarchType.PURPOSE_TYPE_SWEEP:
                case MarchType.PURPOSE_TYPE_STORM:
                case MarchType.PURPOSE_TYPE_AUTO_DEFEND:
                case MarchType.PURPOSE_TYPE_AUTO_SAODANG:
                case MarchType.PURPOSE_TYPE_PVP:
                case MarchType.PURPOSE_TYPE_AUTO_EXPEDITION:
                    {
                        // Troop reference and army level come in this order and feed
                        // ShowTroopsWarn and GetNoticeKey.
                        mnTroops = varStore.GetInt();
                        mArmyLevel = varStore.GetInt();
                        break;
                    }
                case MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST:
                    {
                        mTradeInfo = varStore.GetObject() as SearborneTradeDataService.TradeInfoArrData.TradeInfo;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // SetInfo fills the info columns before the query events go out. ShowGeneral rebuilds
            // the slots before ShowWarningTxt, so the deferred TRAIN text reads the new slots
            // rather than released ones.
            SetInfo();

            QueryArmyGeneralInfo();

            ShowGeneral();

            ShowWarningTxt();

            DispatchEvent(new UIEvent(AFTER_SHOW, null));
        }

        private void OnClickRes()
        {
        }

        public void SetResList(Dictionary<int, long> dir)
        {
        }

        /// <summary>
        /// Adds nMaxSoldiers over every general whose strArmyID equals the given UID. For example,
        /// two matching generals with 3000 and 2000 give 5000, and generals of other armies are
        /// ignored. It returns 0 while GeneralInfoService is not running or has no generals.
        /// </summary>
        private long MaxArmyCount(string armyUID)
        {
            long count = 0;

            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService general = API.DataService.Get<GeneralInfoService>();

                if (general != null)
                {
                    List<General> list = general.GetGenerals;

                    if (list != null && list.Count > 0)
                    {
                        General g = null;
                        for (int i = 0; i < list.Count; i++)
                        {
                            g = list[i];
                            if (g != null
                                    && g.strArmyID.Equals(armyUID))
                            {
                                count += g.nMaxSoldiers;
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Swaps the army on the existing ArmyItem and redraws the info columns. The hero slots are
        /// left untouched.
        /// </summary>
        public void UpdateArmyInfo(ArmyInfo armyInfo)
        {
            mArmyInfo.army = armyInfo;
            SetInfo();
        }

        /// <summary>
        /// Fills the left and right columns from mArmyInfo and the target fields. Nothing changes
        /// when there is no ArmyItem.
        /// </summary>
        private void SetInfo()
        {
            if (mArmyInfo != null)
            {
                if (mbRealArmy)
                {
                    ArmyNum.text = mArmyInfo.army.nSoldiers.ToString();
                }
                else
                {
                    ArmyNum.text = MaxArmyCount(mArmyInfo.army.strUID).ToString();
                }

                long maxCount = MaxArmyCount(mArmyInfo.army.strUID);

                // Recruiting stays possible only while the army is below its generals' summed
                // maximum. For example, 4200 of 5000 leaves the button enabled, while 5000 of 5000
                // disables it. With no matching generals the maximum is 0, so any non-negative
                // count disables it.
                if (mArmyInfo.army.nSoldiers >= maxCount)
                {
                    if (mRecruitBtn != null)
                    {
                        mRecruitBtn.interactable = false;
                    }
                }
                else
                {
                    if (mRecruitBtn != null)
                    {
                        mRecruitBtn.interactable = true;
                    }
                }

                ArmySpeed.text = mArmyInfo.army.Speed.ToString();

                mAttackTarget.text = mAtkTarget;

                if (mStartPos != null)
                {
                    mStartPos.text = API.StringHelper.StringBuilder(mArmyInfo.army.nReturnX, ",", mArmyInfo.army.nReturnY);
                }

                RuinsBattleDataService ruins = API.DataService.Get<RuinsBattleDataService>();

                // When the ruins service reports the target position as invisible, both
                // coordinates are replaced by the UI_QuestionMask string, while the target name
                // stays visible.
                if (ruins != null && ruins.InvisiblePosInfo(mnDataX, mnDataY))
                {
                    mTargetPos.text = API.StringHelper.StringBuilder(mAtkTarget, " ", "(", API.Text.GetUIString("UI_QuestionMask"), ",", API.Text.GetUIString("UI_QuestionMask"), ")");
                }
                else
                {
                    mTargetPos.text = API.StringHelper.StringBuilder(mAtkTarget, " ", "(", mnDataX, ",", mnDataY, ")");
                }

                if (!mArmyInfo.bInnerCity)
                {
                    mArmyCostTime.text = mArmyInfo.StrTimer;
                    // Arrival is the server timestamp plus the march seconds, shown as hours,
                    // minutes and seconds only. For example, 10:00:00 plus 3725 seconds shows
                    // 11:02:05, with no date even when the march crosses midnight.
                    DateTime endTime = API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp + mArmyInfo.Timer);

                    mArmyReachTime.text = API.StringHelper.StringBuilder(endTime.Hour.ToString("00"), ":", endTime.Minute.ToString("00"), ":", endTime.Second.ToString("00"));
                }
                else
                {
                    mArmyCostTime.text = string.Empty;
                    mArmyReachTime.text = string.Empty;
                }
            }
        }

        public void SetBuildInfo(DAllianceBuildInfo alliancebuildInfo)
        {
            mAllianceBuildInfo = alliancebuildInfo;
        }

        /// <summary>
        /// Redraws the one slot that matches the general's nArmyIndex, counted from 1. An index of
        /// 0 or beyond the slot count is ignored.
        /// </summary>
        public void UpdateGeneral(General general)
        {
            int index = general.nArmyIndex - 1;

            if (index >= 0
                && index < mArmyGeneralInfo.Count)
            {
                ChooseArmySureItem gItem = mArmyGeneralInfo[general.nArmyIndex - 1];
                if (gItem != null)
                {
                    gItem.OnShow(general, null);
                }
            }
        }

        /// <summary>
        /// Fills formation, weight, cost and hero slots once the army's generals are known, and may
        /// disable the march buttons for missing AllianceOrder cards, too little stamina, or a
        /// forbidden formation or soldier type. Nothing in this method enables them again. Only
        /// SetAllianceInfo for BUILD_FORT and the timer started by OnClickSureChuZheng2 call
        /// SetChuzhengBtnState(true).
        /// </summary>
        public void ShowArmyInfo(string strFormationName, long weight, long attackCity, int minStamina, List<General> generalList, Civilization.GameLogic.Xml.Serializer.DFormationInfo formation)
        {
            // An army with no generals cannot march, so the panel closes instead of showing empty
            // slots.
            if (generalList == null
                || generalList.Count <= 0)
            {
                OnClickBtnCloseHandler();
                return;
            }

            if (mArmyInfo == null)
            {
                return;
            }

            mnCurrentArmySolider = 0;
            mnMaxArmySolider = 0;

            if (ArmyWeight != null)
            {
                ArmyWeight.text = weight.ToString();
            }

            if (mMarchType == MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST)
            {
                mAttackCityTxt.text = API.Role.TradeCap.ToString();
            }
            else if (mMarchType == MarchType.PURPOSE_TYPE_SEA_DEFEND)
            {
                #region 临海军令
                MaterialInfoService materialInfo = API.DataService.Get<MaterialInfoService>();

                if (materialInfo != null)
                {
                    int haveCount = materialInfo.GetMaterialCardCount("AllianceOrder");

                    // Sea defence needs one AllianceOrder card, shown as "1(have)". For example,
                    // holding 0 cards gives "1(0)" in the red style and disables both march
                    // buttons.
                    string text = API.StringHelper.StringBuilder(1.ToString(), "(", haveCount, ")");

                    if (haveCount < 1)
                    {
                        text = API.Text.GetUIString("StaticsFontColorRed2", text);

                        SetChuzhengBtnState(false);
                    }

                    mAttackCityTxt.text = text;
                }
                #endregion
            }
            else if (!mArmyInfo.bInnerCity)
            {
                // Any value below 1, including 0 or negative, is shown as 1.
                if (attackCity < 1)
                {
                    attackCity = 1;
                }

                if (mAttackCityTxt != null)
                {
                    mAttackCityTxt.text = attackCity.ToString();
                }
            }
            else if (mAttackCityTxt != null)
            {
                mAttackCityTxt.text = string.Empty;
            }

            if (mbRealArmy)
            {
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnDataX, (ushort)mnDataY);

                // The stamina cost comes from the ArmyCostPower game config, with a fallback of 0.
                // It is waived when the player is in ruins, the target's area is in a ruins
                // battle, and the target is an owned city of type C_0 to C_4. A probe march uses
                // SearchInFogCostPower instead.
                int power = API.StringHelper.IntParse(API.Text.GetGameConfigString("ArmyCostPower"), 0);
                if (API.Role.IsInRuinsVal == 1 && TargetIsInRuinsBattle() && buildInfo != null && !string.IsNullOrEmpty(buildInfo.PlayerName)
                    && (buildInfo.CityType >= CityType.CONF_CITY_TYPE_C_0 && buildInfo.CityType <= CityType.CONF_CITY_TYPE_C_4))
                {
                    power = 0;
                }

                if (mMarchType == MarchType.PURPOSE_TYPE_SINGULARITY_PROBE)
                {
                    power = API.StringHelper.IntParse(API.Text.GetGameConfigString("SearchInFogCostPower"), 0);
                }

                string text = API.StringHelper.StringBuilder(power, "(", minStamina, ")");

                // The text shows cost then the lowest stamina in brackets. For example, a cost of
                // 10 with minStamina 8 shows "10(8)" in red and disables marching, while a cost of
                // 8 with 8 is allowed.
                if (power > minStamina)
                {
                    text = API.Text.GetUIString("StaticsFontColorRed2", text);
                    SetChuzhengBtnState(false);
                }

                if (PowerCost != null)
                {
                    PowerCost.text = text;
                }
            }
            else
            {
                if (PowerCost != null)
                {
                    PowerCost.text = string.Empty;
                }
            }

            string fName = API.Text.GetUIString(strFormationName);

            //---------------------------------------
            //兵种克制提示
            //---------------------------------------
            if (formation != null
                && mArmyInfo.ArmyForbidden != null
                && mArmyInfo.ArmyForbidden.forbiddenFormationType != null
                && mArmyInfo.ArmyForbidden.forbiddenFormationType.Count > 0
                && DSerMgr.Ins.FormationUpSer != null)
            {
                int fid = formation.ID;

                int baseFormationId = 0;

                Civilization.GameLogic.Xml.Serializer.DFormationUpInfo info = DSerMgr.Ins.FormationUpSer.GetInfoByUpFormation(fid);

                // An upgraded formation is also checked under the base formation it came from. A
                // forbidden base formation therefore blocks every upgrade built on it.
                if (info != null)
                {
                    //装备的兵阵是战术，将战术换成基础兵阵
                    baseFormationId = info.BaseFormation;
                }

                if (mArmyInfo.ArmyForbidden.forbiddenFormationType.Contains(fid) || mArmyInfo.ArmyForbidden.forbiddenFormationType.Contains(baseFormationId))
                {
                    fName = API.StringHelper.StringBuilder(fName, API.Text.GetUIString("StaticsFontColorRed_Brackets", API.Text.GetUIString("ArmyDynamicStatus_IncongruentFormation")));
                    SetChuzhengBtnState(false);
                }
            }

            mTextFormationName.text = fName;

            //---------------------------------------
            //初始化头像
            //---------------------------------------

            List<int> showLevelKeys = new List<int>();

            int key = 0;

            int endKey = -1;

            ChooseArmySureItem gItem = null;

            List<int> indexList = new List<int>();

            General g = null;

            if (generalList != null
                && generalList.Count > 0)
            {
                for (int i = 0; i < generalList.Count; i++)
                {
                    g = generalList[i];

                    if (g != null)
                    {
                        bool IsEnd = false;

                        // Each hero level is reduced to an experience-table key. Range keys are
                        // collected once each, while a matching capped ("end") key is held back in
                        // endKey so it can be appended last.
                        key = GetNoticeKey(g.nLevel, ref IsEnd);

                        if (!showLevelKeys.Contains(key) && key != -1)
                        {
                            if (IsEnd)
                            {
                                endKey = key;
                            }
                            else
                            {
                                showLevelKeys.Add(key);
                            }
                        }

                        // Every general's index is recorded, even when its slot is out of range,
                        // so that the hide loop below skips those positions.
                        int index = g.nArmyIndex - 1;
                        indexList.Add(index);

                        if (mArmyGeneralInfo != null
                      && index >= 0 && index < mArmyGeneralInfo.Count)
                        {
                            gItem = mArmyGeneralInfo[index];

                            if (gItem != null)
                            {
                                //显示将领头像
                                gItem.OnShow(g, null);

                                // Slots are reused across calls, so colour and state text are
                                // reset before the forbidden-soldier check may grey the icon
                                // again.
                                gItem.SetHeroIconColor(Color.white);
                                gItem.SetTextGeneralState(string.Empty);

                                //显示兵种克制
                                if (mArmyInfo.ArmyForbidden != null
                        && mArmyInfo.ArmyForbidden.forbiddenSoldierSubClass != null
                        && mArmyInfo.ArmyForbidden.forbiddenSoldierSubClass.Count > 0
                        && DSerMgr.Ins.SubSoldierTypeInfoSer != null
                        && API.DataService.StateRunning<GeneralInfoService>())
                                {
                                    SoldierLvTypeInfo infoSoldier = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(g.nSoldierLvType);
                                    if (infoSoldier != null)
                                    {
                                        SoldierSubClassEnum subClass = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierSubClass(infoSoldier.SubType);

                                        if (mArmyInfo.ArmyForbidden.forbiddenSoldierSubClass.Contains(subClass))
                                        {
                                            gItem.SetHeroIconColor(Color.grey);

                                            gItem.SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentSoldier"));

                                            SetChuzhengBtnState(false);
                                        }
                                    }
                                }

                            }
                        }

                        // Totals include generals whose slot index was out of range, since they
                        // count toward the army even when they are not drawn.
                        mnCurrentArmySolider += g.nCurSoldiers;
                        mnMaxArmySolider += g.nMaxSoldiers;
                    }
                }
            }


            // Appending endKey last puts the capped range after all plain ranges in the notice
            // text. When several heroes hit capped keys, the last one seen wins.
            if (endKey != -1 && !showLevelKeys.Contains(endKey))
                showLevelKeys.Add(endKey);

            if (mArmyGeneralInfo != null)
            {
                //隐藏空的头像
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    // Slots that no general claimed are cleared with a null general, so heroes
                    // from a previous call do not linger.
                    if (indexList.Contains(i))
                    {
                        continue;
                    }

                    gItem = mArmyGeneralInfo[i];

                    if (gItem != null)
                    {
                        gItem.OnShow(null, null);
                    }
                }
            }

            indexList.Clear();

            SetAllianceInfo(mnCurrentArmySolider);

            // Both calls write mTextWarn. When any hero matches an experience range, the notice
            // replaces the troop warning; otherwise the troop warning stays.
            if (mMarchType == MarchType.PURPOSE_TYPE_FIGHT || mMarchType == MarchType.PURPOSE_TYPE_SWEEP)
            {
                ShowTroopsWarn(mnMaxArmySolider);
                ShowHeroExpNotice(showLevelKeys);
            }
        }

        /// <summary>
        /// Looks up the area containing the target and asks the ruins service about its parent
        /// area. Returns false when the service is not running or no area covers the tile.
        /// </summary>
        private bool TargetIsInRuinsBattle()
        {
            if (API.DataService.StateRunning<RuinsBattleDataService>())
            {
                Area area = WorldMapManager.Instance.GetArea(mnDataX, mnDataY);
                if (area != null)
                {
                    return API.DataService.Get<RuinsBattleDataService>().bRuinsBattle(area.parent);
                }
            }
            return false;
        }

        /// <summary>
        /// Enables or disables both march buttons together, skipping any that OnDestroy has already
        /// released.
        /// </summary>
        private void SetChuzhengBtnState(bool interactable)
        {
            if (mRightYellowBtn != null)
            {
                mRightYellowBtn.interactable = interactable;
            }

            if (mRightBlueBtn != null)
            {
                mRightBlueBtn.interactable = interactable;
            }
        }

        /// <summary>
        /// Matches heroLevel minus mArmyLevel against the table in its enumeration order, and the
        /// first match wins. A capped entry matches any offset at or above its Min and sets IsEnd.
        /// A range entry needs Min &lt;= offset &lt;= Max. For example, level 32 against army level
        /// 30 gives offset 2, which falls in a range 0 to 3. No match or an empty table returns -1.
        /// </summary>
        private int GetNoticeKey(int heroLevel, ref bool IsEnd)
        {
            if (ExpCfg != null
                && ExpCfg.Count > 0)
            {
                int offset = heroLevel - mArmyLevel;

                foreach (var item in ExpCfg)
                {
                    if (item.Value.IsEnd)
                    {
                        if (offset >= item.Value.Min)
                        {
                            IsEnd = true;
                            return item.Value.Key;
                        }
                    }
                    else
                    {
                        if (offset >= item.Value.Min
                            && offset <= item.Value.Max)
                        {
                            return item.Value.Key;
                        }
                    }
                }
            }

            return -1;
        }

        private void ShowHeroExpNotice(List<int> HeroLevels)
        {
            // A treasure-box tile without a building gets no experience notice at all.
            TileInfo tile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDataX, (ushort)mnDataY);

            if (tile != null
                && tile.bTreasureBox()
                && tile.BuildId == 0)
            {
                return;
            }

            if (HeroLevels != null
                && HeroLevels.Count > 0
                && ExpCfg != null
                && ExpCfg.Count > 0)
            {
                HeroExpCfg cfg = null;

                int length = HeroLevels.Count;

                // The format arguments are laid out in two halves: ranges first, reductions
                // second. For example, two keys give ["0-3", "10", r1, r2], where the capped entry
                // shows only its Min. A key missing from the table leaves both of its places null.
                string[] values = new string[length * 2];

                bool endData = false;

                for (int i = 0; i < length; i++)
                {
                    if (ExpCfg.ContainsKey(HeroLevels[i]))
                    {
                        cfg = ExpCfg[HeroLevels[i]];

                        if (cfg != null)
                        {
                            //是否是封顶等级，{0}表示最低等级，{1}表示减少百分比
                            if (cfg.IsEnd)
                            {
                                values[i] = API.StringHelper.StringBuilder(cfg.Min);

                                values[length + i] = cfg.Reduce.ToString();

                                endData = true;
                            }
                            else
                            {
                                //{0}表示Min,{1}表示Max,{2}db表示经验删除率
                                values[i] = API.StringHelper.StringBuilder(cfg.Min, "-", cfg.Max);

                                values[length + i] = cfg.Reduce.ToString();
                            }
                        }
                    }
                }

                // Once OnShowWarn has posted a warning, the experience notice no longer overwrites
                // it.
                if (bFlagWarn)
                    return;

                // A single key uses the capped or the range wording, depending on whether it was
                // the capped entry. Two or more keys share one combined wording.
                if (length == 1)
                {
                    if (endData)
                    {
                        mTextWarn.text = API.Text.GetUIString("UIHeroExpNotice003", values);
                    }
                    else
                    {
                        mTextWarn.text = API.Text.GetUIString("UIHeroExpNotice002", values);
                    }
                }
                else
                {
                    mTextWarn.text = API.Text.GetUIString("UIHeroExpNotice001", values);
                }
            }
        }

        /// <summary>
        /// Grades the passed soldier count against mnTroops. ShowArmyInfo passes the summed maximum
        /// soldiers here. Nothing is written when the warning widget is missing or OnShowWarn has
        /// already posted a warning.
        /// </summary>
        private void ShowTroopsWarn(int mnCurrentArmySolider)
        {
            if (mTextWarn == null)
            {
                return;
            }

            if (bFlagWarn)
                return;

            if (mnTroops < 0)
            {
                if (mnTroops == -1)
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy37");
                }
                else if (mnTroops == -2)
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy36");
                }
            }
            else
            {
                // Bands: below 85, below 105, below 125, else. For example, 9000 soldiers against
                // 10000 gives 90, the second band. A troop reference of 0 makes the float division
                // infinite or NaN, and either fails every comparison, so the last band is used.
                float pecent = mnCurrentArmySolider / (float)mnTroops * 100;

                if (pecent < 85)
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy32");
                }
                else if (pecent < 105)
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy33");
                }
                else if (pecent < 125)
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy34");
                }
                else
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy35");
                }
            }
        }

        /// <summary>
        /// Only BUILD_FORT uses this. The buttons are disabled with a warning naming the required
        /// count while the army's current soldiers fall short, and enabled otherwise, including
        /// when no building info has arrived.
        /// </summary>
        private void SetAllianceInfo(int mnCurrentArmySolider)
        {
            if (mMarchType == MarchType.PURPOSE_TYPE_BUILD_FORT)
            {
                if (mAllianceBuildInfo != null
                    && mnCurrentArmySolider < mAllianceBuildInfo.ArmySoliders)
                {
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy22", mAllianceBuildInfo.ArmySoliders);

                    mTextWarn.gameObject.SetActive(true);

                    SetChuzhengBtnState(false);
                }
                else
                {
                    SetChuzhengBtnState(true);
                }
            }
        }

        /// <summary>
        /// Dispatches the data requests that this panel's later updates depend on. Transport and
        /// fort marches first request the building info for mnBuildType, then every march requests
        /// the army's general info by army UID.
        /// </summary>
        private void QueryArmyGeneralInfo()
        {
            if (mArmyInfo == null)
            {
                LogHelper.LogWarning("ArmyInfo is NULL at ChooseArmyPanel.QueryArmyGeneralInfo()");
                return;
            }

            if (mMarchType == MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT
                || mMarchType == MarchType.PURPOSE_TYPE_BUILD_FORT)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(mnBuildType);
                DispatchEvent(new UIEvent(CLICK_BUILDINFO, var));
            }

            VarStore _var = VarStore.CreateVarStore();

            _var.AddString(mArmyInfo.army.strUID);
            DispatchEvent(new UIEvent(CLICK_ARMYINFO, _var));
        }

        private void OnClickBtnCloseHandler()
        {
            // The panel does not hide itself; it signals its owner with the generic close event.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Writes straight into the shared setting, so the choice applies beyond this panel
        /// instance.
        /// </summary>
        private void OnNotCloseCAPToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.NotCloseChoArmyPanel = toggle.isOn;
            }
        }

        /// <summary>
        /// Sends the trade task for this army and closes the panel. It returns without sending or
        /// closing if the trade service, trade info or army is missing.
        /// </summary>
        private void OnClickTrade()
        {
            SearborneTradeDataService search = API.DataService.Get<SearborneTradeDataService>();

            if (search == null
                || mTradeInfo == null
                || mArmyInfo == null
                || mArmyInfo.army == null)
            {
                return;
            }

            search.SendReceiveTaskData(mTradeInfo.srcTradeID, mTradeInfo.targetTradeID, mTradeInfo.taskUID, mArmyInfo.army);

            OnClickBtnCloseHandler();
        }

        /// <summary>
        /// Blue button: marches without auto-recruit.
        /// </summary>
        private void OnClickSureChuZheng()
        {
            mAutoRecruit = 0;
            OnChuzheng();
        }

        /// <summary>
        /// Yellow button: marches with auto-recruit, then blocks both buttons for 2 seconds. An
        /// earlier timer with the same name is destroyed first, so repeated clicks restart the 2
        /// seconds instead of stacking timers.
        /// </summary>
        private void OnClickSureChuZheng2()
        {
            mAutoRecruit = 1;

            OnChuzheng();

            SetChuzhengBtnState(false);

            if (Helper.Timer.IsHaveTimer("mRightYellowBtn"))
            {
                Helper.Timer.DestroyTimer("mRightYellowBtn");
            }

            Helper.Timer.CreateNormalTimer("mRightYellowBtn", 2f, EnableRecruCzTimer, null);
        }

        private void EnableRecruCzTimer(VarStore var)
        {
            SetChuzhengBtnState(true);
        }

        /// <summary>
        /// Shows a confirmation box for State0 and State2 with the same warning text OnShowWarn
        /// posted, and goes straight to MsgOkCallBack otherwise. The box's OK callback is
        /// MsgOkCallBack, so both paths continue there.
        /// </summary>
        private void OnChuzheng()
        {
            string msgCon = string.Empty;

            switch (mWarnState)
            {
                case WarnState.State0:
                    msgCon = API.Text.GetUIString("UIChooseArmy30");
                    API.CommonUI.ShowMsgBox(msgCon, MessageBoxType.OK_CANCEL, MsgOkCallBack);
                    break;
                case WarnState.State1:
                    MsgOkCallBack(null);
                    break;
                case WarnState.State2:
                    msgCon = API.Text.GetUIString("UIChooseArmy31");
                    API.CommonUI.ShowMsgBox(msgCon, MessageBoxType.OK_CANCEL, MsgOkCallBack);
                    break;
                case WarnState.State3:
                    MsgOkCallBack(null);
                    break;
                default:
                    MsgOkCallBack(null);
                    break;
            }
        }

        /// <summary>
        /// Training rounds: the lowest stamina among filled slots divided by 10, capped at 10. For
        /// example, 57 gives 5 and 130 gives 10. When no slot holds a general the minimum stays
        /// int.MaxValue, so the result is the cap of 10. It returns 0 only when the slot list is
        /// null.
        /// </summary>
        private int GetTrainCount()
        {
            int minStamina = int.MaxValue;

            if (mArmyGeneralInfo != null)
            {
                //读取万将领最小耐力
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    if (mArmyGeneralInfo[i].mGeneral != null
                        && mArmyGeneralInfo[i].mGeneral.nStamina < minStamina)
                    {
                        minStamina = (int)mArmyGeneralInfo[i].mGeneral.nStamina;
                    }
                }

                int count = minStamina / 10;
                return count > 10 ? 10 : count;
            }

            return 0;
        }

        /// <summary>
        /// Continues after any confirmation. TRANSFER rechecks the target building, TRAIN goes
        /// through the training path with a round count, and every other type marches directly.
        /// </summary>
        public void MsgOkCallBack(VarStore var)
        {
            //派遣之前，再次检查目标建筑是否是盟国的建筑
            if (mMarchType == MarchType.PURPOSE_TYPE_TRANSFER)
            {
                #region  二次判断采集对象是否需要确认是否攻击盟军

                if (WorldMapManager.Instance.WorldBuild != null)
                {
                    WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnDataX, (ushort)mnDataY);

                    if (buildInfo != null)
                    {
                        //是要塞或者属于自己的时候，不需要再次确认
                        if (buildInfo.CityType == CityType.CONF_CITY_TYPE_FORT
                            || buildInfo.PlayerUID.Equals(API.Role.UniqueId))
                        {
                            OnClickBtnChuZhengHandler();
                        }
                        else
                        {
                            //“您确定要发起攻击吗？”
                            QueryArmyCount();
                        }
                    }
                    else
                    {
                        // With no building at the target, a TRANSFER march only logs and is not
                        // sent.
                        LogHelper.LogWarning("Get WorldBuildInfo is NUll ", mnDataX, "------", mnDataY);
                    }
                }

                #endregion
            }
            else if (mMarchType == MarchType.PURPOSE_TYPE_TRAIN)
            {
                #region 仅将领本身体力值超过10点的情况能进行训练

                int minStamina = int.MaxValue;

                if (mArmyGeneralInfo != null)
                {
                    //读取万将领最小耐力
                    for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                    {
                        if (mArmyGeneralInfo[i].mGeneral != null
                            && mArmyGeneralInfo[i].mGeneral.nStamina < minStamina)
                        {
                            minStamina = (int)mArmyGeneralInfo[i].mGeneral.nStamina;
                        }
                    }

                    // The round count is recomputed by GetTrainCount, and OnClickTrainHandler
                    // rejects it when 0.
                    OnClickTrainHandler(GetTrainCount());
                }

                #endregion
            }
            else
            {
                OnClickBtnChuZhengHandler();
            }

            //音效
            switch (mMarchType)
            {
                // The sound plays whatever the branch above did, including when a busy or missing
                // army stopped the march.
                case MarchType.PURPOSE_TYPE_TRANSFER:
                    {
                        API.Sound.PlayUIAudio("UI_Transfer");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT:
                    {
                        API.Sound.PlayUIAudio("UI_Transfer");
                        break;
                    }
                case MarchType.PURPOSE_TYPE_BUILD_FORT:
                    {
                        API.Sound.PlayUIAudio("UI_Construction");
                        break;
                    }

                case MarchType.PURPOSE_TYPE_Defend:
                case MarchType.PURPOSE_TYPE_AUTO_DEFEND:
                    {
                        API.Sound.PlayUIAudio("UI_Garrison");
                        break;
                    }

                case MarchType.PURPOSE_TYPE_FIGHT:
                case MarchType.PURPOSE_TYPE_SWEEP:
                case MarchType.PURPOSE_TYPE_STORM:
                case MarchType.PURPOSE_TYPE_AUTO_SAODANG:
                case MarchType.PURPOSE_TYPE_AUTO_EXPEDITION:
                    {
                        API.Sound.PlayUIAudio("UI_Procession");
                        break;
                    }

                default:
                    {
                        API.Sound.PlayUIAudio("ButtonClick");
                        break;
                    }
            }
        }

        /// <summary>
        /// Sends the target coordinates up as a bubble event instead of marching. OnChuZheng(int)
        /// is the public entry that takes a count and proceeds.
        /// </summary>
        private void QueryArmyCount()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mnDataX);
            var.AddInt(mnDataY);
            DispatchEvent(new BubbleEvent(ChooseArmySurePanel.CLICK_QUERY_ARMY_COUNT, var));
        }

        /// <summary>
        /// Sets a warning for the target: id 2 goes to State2, id 0 to State0 when the tile's
        /// resource type and level cannot be occupied, and id 3 to State3. Other ids change
        /// nothing. Each match also sets bFlagWarn, which stops ShowTroopsWarn and
        /// ShowHeroExpNotice from overwriting the text.
        /// </summary>
        public void OnShowWarn(int id, int tileX, int tileY)
        {
            PlayerGridInfoService player = API.DataService.Get<PlayerGridInfoService>();

            if (player == null)
            {
                return;
            }

            ResType res = ResType.None;

            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(tileX, tileY);

            if (tile != null)
            {
                res = (ResType)tile.resId;
            }

            // A missing tile is checked as ResType.None at level 0.
            bool couldOccupy = player.CouldOccupyRes(res, tile != null ? tile.resLevel : 0);

            if (mTextWarn != null)
            {
                if (id == 2)
                {
                    bFlagWarn = true;
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy31");

                    mWarnState = WarnState.State2;
                }
                else if (id == 0 && !couldOccupy)
                {
                    bFlagWarn = true;
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy30");

                    mWarnState = WarnState.State0;
                }
                else if (id == 3)
                {
                    bFlagWarn = true;
                    mTextWarn.text = API.Text.GetUIString("UIChooseArmy40");
                    mWarnState = WarnState.State3;
                }
            }
        }

        /// <summary>
        /// Proceeds to the march checks when the count is positive. Otherwise it shows a system
        /// text and does not march.
        /// </summary>
        public void OnChuZheng(int nCount)
        {
            if (nCount > 0)
            {
                OnClickBtnChuZhengHandler();

            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChooseArmy24"), Civilization.Lanuch.SystemText.SystemType.Text);
            }
        }

        /// <summary>
        /// Set by OnShowWarn and never cleared in this class, so a posted warning keeps suppressing
        /// the troop and experience notices for the rest of the panel's life.
        /// </summary>
        private bool bFlagWarn = false;

        /// <summary>
        /// Same flow as OnClickBtnChuZhengHandler, plus a round-count check, and the short path
        /// sends the two training fields directly. A count of 0 or less shows culti_msg_info_33 and
        /// stops.
        /// </summary>
        private void OnClickTrainHandler(int trainCount)
        {
            if (trainCount <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("culti_msg_info_33"), Civilization.Lanuch.SystemText.SystemType.Text);
                return;
            }

            if (mArmyInfo == null || mArmyInfo.army == null)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChooseArmy1"), MessageBoxType.OK);
                return;
            }

            if (mbRealArmy)
            {
                // Because && binds tighter than ||, a real army counts as busy when it has a
                // static status outside the main city scene, or when it is moving in any scene.
                if (mArmyInfo.army.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL
                    && API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene
                    || mArmyInfo.army.GetMoveStatus() != Civilization.GameLogic.ServerData.ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIArmyInBusy"), Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }
            }
            else
            {
                if (mArmyInfo.army.GetMoveStatus() != Civilization.GameLogic.ServerData.ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIArmyInBusy"), Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }
            }

            // Marches longer than an hour, which is 3600 seconds, need an extra confirmation that
            // shows the duration. OnSureChuZheng then sends the payload with the training
            // fields.
            if (mArmyInfo.Timer > 3600)
            {
                string dateString = API.Tools.ConvertSecondToDate(mArmyInfo.Timer);

                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChooseArmy41", dateString), MessageBoxType.OK_CANCEL, OnSureChuZheng);
            }
            else
            {
                // The payload order is ArmyItem, march type, auto-recruit flag, 1, and round
                // count. The logic's OnSendChooseArmy reads it in that order.
                var visitor = VarStore.CreateVarStore();
                visitor.AddObject(mArmyInfo);
                visitor.AddInt((int)mMarchType);
                visitor.AddInt(mAutoRecruit);
                visitor.AddInt(1);
                visitor.AddInt(trainCount);

                if (mChooseLogic != null)
                {
                    mChooseLogic.OnSendChooseArmy(visitor);
                    mChooseLogic.Destroy();
                }
                else
                {
                    API.CommonUI.ShowSystemText(API.Text.GetSysString("mChooseLogic_error", 101), Civilization.Lanuch.SystemText.SystemType.Text);
                }

                if (mAutoRecruit == 0)
                {
                    DispatchEvent(new UIEvent(ONSURECHOOSEARMY, null));
                }
            }
        }

        /// <summary>
        /// Validates the army and sends the march, asking first when the march is longer than an
        /// hour. A missing army opens a message box, and a busy army shows UIArmyInBusy.
        /// </summary>
        private void OnClickBtnChuZhengHandler()
        {
            if (mArmyInfo == null || mArmyInfo.army == null)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChooseArmy1"), MessageBoxType.OK);
                return;
            }

            if (mbRealArmy)
            {
                // Because && binds tighter than ||, a real army counts as busy when it has a
                // static status outside the main city scene, or when it is moving in any scene.
                // Non-real armies are checked only for movement.
                if (mArmyInfo.army.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL
                    && API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene
                    || mArmyInfo.army.GetMoveStatus() != Civilization.GameLogic.ServerData.ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIArmyInBusy"), Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }
            }
            else
            {
                if (mArmyInfo.army.GetMoveStatus() != Civilization.GameLogic.ServerData.ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIArmyInBusy"), Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }
            }

            if (mArmyInfo.Timer > 3600)
            {
                string dateString = API.Tools.ConvertSecondToDate(mArmyInfo.Timer);

                // On OK the box calls OnSureChuZheng, which sends without repeating the busy
                // checks.
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChooseArmy41", dateString), MessageBoxType.OK_CANCEL, OnSureChuZheng);
            }
            else
            {
                SendChooseArmy();
            }
        }

        private void OnSureChuZheng(VarStore var)
        {
            SendChooseArmy();
        }

        /// <summary>
        /// Builds the march payload and hands it to the choose logic, then destroys that logic. The
        /// panel cannot send twice with the same logic, because the next send will find it
        /// destroyed.
        /// </summary>
        private void SendChooseArmy()
        {
            var visitor = VarStore.CreateVarStore();
            visitor.AddObject(mArmyInfo);
            visitor.AddInt((int)mMarchType);
            visitor.AddInt(mAutoRecruit);

            // A training march adds a 1 and the training count after the auto-recruit flag.
            if (mMarchType == MarchType.PURPOSE_TYPE_TRAIN)
            {
                visitor.AddInt(1);
                visitor.AddInt(GetTrainCount());
            }

            // Without a choose logic the march is not sent. A system text with error code 101 is
            // shown, but ONSURECHOOSEARMY is still dispatched below when auto-recruit is 0.
            if (mChooseLogic != null)
            {
                mChooseLogic.OnSendChooseArmy(visitor);
                mChooseLogic.Destroy();
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("mChooseLogic_error", 101), Civilization.Lanuch.SystemText.SystemType.Text);
            }

            // Only the blue-button march announces completion. The yellow button instead blocks
            // itself for 2 seconds.
            if (mAutoRecruit == 0)
            {
                DispatchEvent(new UIEvent(ONSURECHOOSEARMY, null));
            }
        }

        /// <summary>
        /// Hiding keeps all fields and slots. Cleanup happens only in OnDestroy.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Restores the default warning state, returns every slot to the pool and detaches the
        /// listeners OnStart added, then drops the widget references so later calls find them null.
        /// </summary>
        public override void OnDestroy()
        {
            mWarnState = WarnState.State1;

            //Model
            if (mArmyGeneralInfo != null && mArmyGeneralInfo.Count > 0)
            {
                // The same shared pool that ShowGeneral popped from. Slots go back only if the
                // pool can be fetched; otherwise they are just destroyed.
                PrefabPools pools = API.GlobalPool.PopPool("ChooseArmySureItem");

                ChooseArmySureItem item = null;

                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    item = mArmyGeneralInfo[i];

                    if (item != null)
                    {
                        item.RemoveEventListener(HeroItemBase.HeroItemOnClick, OnClickHeroHandler);
                        item.OnDestroy();

                        if (pools != null)
                        {
                            pools.PushItem(item.mRoot);
                        }
                    }
                }

                mArmyGeneralInfo.Clear();
            }

            if (mRecruitBtn != null)
            {
                mRecruitBtn.onClick.RemoveListener(OnRecruitHanlder);
                mRecruitBtn = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (mRightBlueBtn != null)
            {
                mRightBlueBtn.onClick.RemoveListener(OnClickSureChuZheng);
                mRightBlueBtn = null;
            }

            if (mRightYellowBtn != null)
            {
                // Yellow may hold either OnClickSureChuZheng2 or OnClickTrade, so all of its
                // listeners are removed.
                mRightYellowBtn.onClick.RemoveAllListeners();
                mRightYellowBtn = null;
            }

            if (mBtnCloseBG != null)
            {
                mBtnCloseBG.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnCloseBG = null;
            }

            if (mBtnCloseSureChuZheng != null)
            {
                mBtnCloseSureChuZheng.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnCloseSureChuZheng = null;
            }

            if (mBtnRes != null)
            {
                mBtnRes.onClick.RemoveListener(OnClickRes);
                mBtnRes = null;
            }

            if (mNotCloseChooseArmyPanelToggle != null)
            {
                mNotCloseChooseArmyPanelToggle.onValueChanged.RemoveListener(OnNotCloseCAPToggleHandler);
                mNotCloseChooseArmyPanelToggle = null;
            }

            if (mBtnOpenFormationPanel != null)
            {
                mBtnOpenFormationPanel.onClick.RemoveListener(OnOpenFormationPanel);
                mBtnOpenFormationPanel = null;
            }

            // The choose logic is only dereferenced here, not destroyed. Its Destroy runs only
            // after a march is sent.
            mChooseLogic = null;

            base.OnDestroy();
        }
    }
}
