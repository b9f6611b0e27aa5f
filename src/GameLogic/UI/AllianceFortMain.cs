/*
 * Main panel for an alliance fort. It shows the fort's title, resource and reserve-troop counts,
 * the garrisoned army list, an upgrade button with countdown, and a building description. OnShow
 * stores the coordinates and the WorldBuildInfo, updates the parts that depend on the build type,
 * and raises query events for the army list, resources and fort level. The panel's listener is
 * expected to answer through ShowArmyList, ShowResList and ShowLevelInfo. Upgrade state lives in
 * the UpGrading flag, driven by ShowLevelInfo and a countdown timer keyed by mStrTimeId. That flag
 * decides whether the upgrade button requests an upgrade or offers to cancel one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using System.Collections;
using System.Collections.Generic;

using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;

using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;

using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// Alliance Fort Main UI Panel.
	/// Inherits IPanel.
	/// </summary>
    public class AllianceFortMain : IPanel
    {
        /// <summary>
        /// Event ids this panel raises for its listener; the dispatched events carry no payload
        /// except OPEN_LOG, which carries the coordinates.
        /// </summary>
        public const int CLICK_QUERYRES = 1001;
        public const int CLICK_QUERYARMY = 1002;
        public const int CLICK_QUERYLOG = 1003;
        public const int OPEN_LOG = 1004;
        public const int CLICK_UPGRADE = 1005;
        public const int CLICK_SHOWUPGRADE = 1006;
        public const int CLICK_CANCELUPGRADE = 1007;

		private Button mbtnClose;
		private CToggleGroup mGroup;	// 求助队列，参战队列，行军日志按钮Toggle总组

		private GameObject mObjArmy;
		private GameObject mObjRes;
		private GameObject mObjLog;
		private CText mTextCrop;
		private CText mTextWood;
		private CText mTextMetal;
		private CText mTextStone;

		private CText mTextArcher;
		private CText mTextInfantry;
		private CText mTextCavalryman;
		private CText mTextFortName;
        private CText mTextArmyCount;
        private GameObject mObjBuildInfo;
        private CText mTextBuildDesc;
        private CText mTextBuildBuff;
        private CRawImage FortDecsIcon;

        private int mnDataX;
        private int mnDataY;

        private LoopScrollRect mScrollRectArmy;

        private Button mBtnLog;
        private Button mBtnUpgrade;
        private CText mTextTime;
        private CText mTextUpgrade;

        private CRawImage mBg;
        private CRawImage mMask;
        
        /// <summary>
        /// A single timer key, so each new countdown replaces the previous one instead of running
        /// alongside it.
        /// </summary>
        private readonly string mStrTimeId = "FortUpgradeTime";
        private WorldBuildInfo buildInfo;
        private GuidBuildLevelConfSerializer levelConfSerializer;
        /// <summary>
        /// Fetched from API.Serial on first use and cached for the panel's lifetime.
        /// </summary>
        private GuidBuildLevelConfSerializer LevelConfSerializer
        {
            get {
                if (levelConfSerializer == null) {
                    levelConfSerializer = API.Serial.GetSerializer < GuidBuildLevelConfSerializer >();
                }
                return levelConfSerializer;
            }
        }
        private DAllianceBuildSer allianceBuildSerializer;
        /// <summary>
        /// Fetched again whenever the cached serializer is null or reports empty data, so an empty
        /// load is retried on the next access.
        /// </summary>
        private DAllianceBuildSer mAllianceBuildSerializer
        {
            get
            {
                if (allianceBuildSerializer == null || allianceBuildSerializer.DataIsEmpty())
                {
                    allianceBuildSerializer = API.Serial.GetXmlSerializer<DAllianceBuildSer>(string.Empty);
                }
                return allianceBuildSerializer;
            }
        }
		public AllianceFortMain() : base("AllianceFortMain", true) {
		}
		
		public override void OnStart ()
		{
            // The background and the mask are both loaded from the same background path.
            base.OnStart();
            mBg = GetChild<CRawImage>("UIFrame/BG");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = GetChild<CRawImage>("UIFrame/Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mTextFortName = GetChild<CText>("UIFrame/Title");
            mTextArmyCount = GetChild<CText>("Army/imgTip/txtArmyCount");
			mbtnClose = GetChild<Button>("UIFrame/btnClose");
			mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mTextCrop   = GetChild<CText>("TopInfo/Corp/NumText");
            mTextWood   = GetChild<CText>("TopInfo/Wood/NumText");
            mTextMetal  = GetChild<CText>("TopInfo/Metal/NumText");
            mTextStone  = GetChild<CText>("TopInfo/Stone/NumText");

            mTextArcher     = GetChild<CText>("TopInfo/Archer/NumText");
            mTextInfantry   = GetChild<CText>("TopInfo/Infantry/NumText");
            mTextCavalryman = GetChild<CText>("TopInfo/Cavalryman/NumText");
            mScrollRectArmy = GetChild<LoopScrollRect>("Army/LoopVerticalScrollRect");
            // Army rows use ChooseRepatriateArmyLoopScrollItem cells. Their choose-army bubble
            // event is routed to OnClickGeneral.
            mScrollRectArmy.SetCellClass<ChooseRepatriateArmyLoopScrollItem>();
            mScrollRectArmy.SelectedIndex = 0;
            mScrollRectArmy.AddEventListener(ChooseRepatriateArmyLoopScrollItem.Repatriate_ChooseArmy, OnClickGeneral);

            mBtnLog = GetChild<Button>("BtnLog");
            mBtnLog.onClick.AddListener(OnClickLog);
            mBtnUpgrade = GetChild<Button>("BtnUpgrade");
            mBtnUpgrade.onClick.AddListener(OnClickUpgrade);

            mTextTime = GetChild<CText>("BtnUpgrade/Timer");
            mTextUpgrade = GetChild<CText>("BtnUpgrade/txtArmyCount");

            mObjBuildInfo = GetChild("FortDecs");
            mTextBuildDesc = GetChild<CText>("FortDecs/Desc/Desc");
            mTextBuildBuff = GetChild<CText>("FortDecs/Buff/Desc");
            FortDecsIcon = GetChild<CRawImage>("FortDecs/Icon");
        }

        /// <summary>
        /// The time argument is an absolute end timestamp; subtracting server time gives the
        /// seconds left. For example, an end of 1000 with server time 940 leaves 60, which starts a
        /// 60-count timer. A result of 0 or less marks the fort as not upgrading and clears the
        /// timer text. Any existing countdown is destroyed first, so repeated calls do not stack
        /// timers.
        /// </summary>
        public void ShowLevelInfo(long time, int nLevel,int type)
        {
            if (Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Helper.Timer.DestroyTimer(mStrTimeId);
            }
            time -= API.GameTime.GetServerTimestamp;
            if (time > 0)
            {
                UpGrading = true;
                if (mTextUpgrade != null)
                {
                    mTextUpgrade.text = API.Text.GetUIString("BuildDetail004");
                }
                if (mTextTime != null)
                {
                    mTextTime.text = API.Tools.ConvertSecondToDate(time);
                    // The countdown is only started when the timer text exists. Without it,
                    // UpGrading stays true until the next ShowLevelInfo call.
                    Helper.Timer.CreateCountTimer(mStrTimeId, time, OnUpgradeTimer, null, false);
                }
            }
            else
            {
                UpGrading = false;
                if (mTextUpgrade != null)
                {
                    mTextUpgrade.text = API.Text.GetUIString("UIBuildFunc02");
                }
                if (mTextTime != null)
                {
                    mTextTime.text = string.Empty;
                }
            }
        }

		/// <summary>
		/// Receives the remaining count on each tick. At 0 or below it restores the idle upgrade
		/// label, clears the flag and destroys its own timer. Otherwise it refreshes the formatted
		/// remaining time.
		/// </summary>
		private void OnUpgradeTimer(int iCount, VarStore varStore)
        {
            if (iCount <= 0)
            {
                UpGrading = false;
                if (mTextTime != null)
                {
                    mTextTime.text = string.Empty;
                }
                if (mTextUpgrade != null)
                {
                    mTextUpgrade.text = API.Text.GetUIString("UIBuildFunc02");
                }
                Helper.Timer.DestroyTimer(mStrTimeId);
            }
            else
            {
                UpGrading = true;
                if (mTextTime != null)
                {
                    mTextTime.text = API.Tools.ConvertSecondToDate(iCount);
                }
            }
        }

        /// <summary>
        /// True while an upgrade countdown is running; set only by ShowLevelInfo and
        /// OnUpgradeTimer.
        /// </summary>
        private bool UpGrading;
        /// <summary>
        /// When idle, the click raises CLICK_UPGRADE directly. During an upgrade it shows an
        /// OK/Cancel message box instead, and the callback raises CLICK_CANCELUPGRADE.
        /// </summary>
        private void OnClickUpgrade()
        {
            if (!UpGrading)
            {
                DispatchEvent(new UIEvent(CLICK_UPGRADE, null));
            }
            else
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceFortInfoPanel9"), MessageBoxType.OK_CANCEL, OnClickCancelUpgrade);
            }
        }

        private void OnClickCancelUpgrade(VarStore var)
        {
            DispatchEvent(new UIEvent(CLICK_CANCELUPGRADE, null));
        }

		// 点击一个将领按钮
		private void OnClickGeneral(BubbleEventBase bEvent)
		{
            // Only a BubbleEvent whose first object is a RepatriateArmyData is handled; anything
            // else is ignored silently.
            var Bevent = bEvent as BubbleEvent;
            if (Bevent == null) return;
            RepatriateArmyData Data = Bevent.data.GetObject(0) as RepatriateArmyData;
            if (Data == null) return;

            // Only armies whose player name matches the local role name open the formation view;
            // other players' armies produce a system message instead.
            if (Data.strPlayerName.Equals(API.Role.Name))
            {
                string strCityUID = Data.strCityUID;
                // When the entry has no city UID, it is looked up from ArmyInfoService by army
                // UID. If that also fails, an empty or null city UID is passed on.
                if (string.IsNullOrEmpty(strCityUID))
                {
                    if (API.DataService.StateRunning<ArmyInfoService>())
                    {
                        ArmyInfo tempArmyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(Data.strArmyUID);
                        if (tempArmyInfo != null)
                        {
                            strCityUID = tempArmyInfo.strCityUID;
                        }
                    }
                }
                // FortFormationSvr receives values by position: city UID, army UID, -1, then the
                // fort's x and y. The order must match what that panel reads.
                VarStore Data1 = VarStore.CreateVarStore();
                Data1.AddString(strCityUID);
                Data1.AddString(Data.strArmyUID);
                Data1.AddInt(-1);
                Data1.AddInt(mnDataX);
                Data1.AddInt(mnDataY);
                API.UIService.Open<FortFormationSvr>(Data1);
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("Sys_CantCheckGuildArmyInfo"), SystemType.Text);
            }
		}
        private void OnClickLog()
        {
            // The log view is requested with the fort coordinates so the listener knows which
            // fort's log to open.
            VarStore Data = VarStore.CreateVarStore();
            Data.AddInt(mnDataX);
            Data.AddInt(mnDataY);
            DispatchEvent(new UIEvent(OPEN_LOG, Data));
        }

		public override void OnShow (VarStore varStore)
        {
            // Coordinates and buildInfo are read before the setup calls below, because
            // SetArmyCount, SetFortUpgrade and SetBuildByCityType all read buildInfo. Index 3 must
            // hold a WorldBuildInfo, or buildInfo becomes null.
            mnDataX = varStore.GetInt(0);
            mnDataY = varStore.GetInt(1);
            int type = varStore.GetInt(2);
            buildInfo = varStore.GetObject(3) as WorldBuildInfo;
            SetArmyCount();
            QueryArmyList();
            QueryResList();
            QueryFortLevel();
            SetFortUpgrade();
            SetBuildByCityType();
            base.OnShow(null);
        }

        /// <summary>
        /// Looks up the alliance building config for the fort's city type. If TransSoldier is
        /// anything other than 1, the description and buff block is shown and the archer, infantry,
        /// cavalry and crop rows are hidden. If TransSoldier is 1 it is the reverse. Wood, metal
        /// and stone rows are not changed. A missing serializer or config leaves everything as it
        /// was.
        /// </summary>
        private void SetBuildByCityType()
        {
            var serializer = API.Serial.GetXmlSerializer<DAllianceBuildSer>(string.Empty);
            if (serializer == null) return;

            DAllianceBuildInfo buildConf = serializer.GetByType((int)buildInfo.CityType);
            if (buildConf == null) return;
            if (buildConf.TransSoldier != 1)
            {
                // The buff text comes from the level config row for this city type at the fort's
                // current level.
                GuidBuildLevelConfInfo levelInfo = LevelConfSerializer.GetGuidBuildLevelConfInfo((int)buildInfo.CityType, buildInfo.Level);
                DAllianceBuildInfo buildInfo1 = mAllianceBuildSerializer.GetByType((int)buildInfo.CityType);

                if (mTextBuildBuff != null && levelInfo!=null)
                {
                    mTextBuildBuff.text = API.Text.GetUIString(levelInfo.LevelText);
                }
                if (mTextBuildDesc != null && buildInfo1!=null)
                {
                    mTextBuildDesc.text = API.Text.GetUIString(buildInfo1.Desc);
                }

                mObjBuildInfo.SetActive(true);
                
                if (mTextArcher != null) {
                    mTextArcher.transform.parent.gameObject.SetActive(false);
                }
                if (mTextInfantry != null)
                {
                    mTextInfantry.transform.parent.gameObject.SetActive(false);
                }
                if (mTextCavalryman != null)
                {
                    mTextCavalryman.transform.parent.gameObject.SetActive(false);
                }
                if (mTextCrop != null)
                {
                    mTextCrop.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                mObjBuildInfo.SetActive(false);

                if (mTextArcher != null) {
                    mTextArcher.transform.parent.gameObject.SetActive(true);
                }
                if (mTextInfantry != null)
                {
                    mTextInfantry.transform.parent.gameObject.SetActive(true);
                }
                if (mTextCavalryman != null)
                {
                    mTextCavalryman.transform.parent.gameObject.SetActive(true);
                }
                if (mTextCrop != null)
                {
                    mTextCrop.transform.parent.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hides the army count tip for product, castle, info and arena city types and shows it for
        /// every other type. A null buildInfo leaves its visibility unchanged.
        /// </summary>
        private void SetArmyCount()
        {
            if (buildInfo != null)
            {
                switch (buildInfo.CityType)
                {
                    case CityType.CONF_CITY_TYPE_PRODUCT:
                    case CityType.CONF_CITY_TYPE_CASTLE:
                    case CityType.CONF_CITY_TYPE_INFO:
                    case CityType.CONF_CITY_TYPE_ARENA:
                        mTextArmyCount.transform.parent.gameObject.SetActive(false);
                        break;
                    default:
                        mTextArmyCount.transform.parent.gameObject.SetActive(true);
                        break;
                }
            }
        }

		public override void OnHide ()
        {
			base.OnHide();
		}

        public void Close()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
		public override void OnDestroy ()
		{
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mBtnUpgrade != null)
            {
                mBtnUpgrade.onClick.RemoveListener(OnClickUpgrade);
                mBtnUpgrade = null;
            }
            if (mBtnLog != null)
            {
                mBtnLog.onClick.RemoveListener(OnClickLog);
                mBtnLog = null;
            }
            
            base.OnDestroy();
		}

		private void OnClickBtnCloseHandler ()
		{
            Close();
        }
        public void ShowLogList(DictionaryEx<string, AllianceLogData> logList)
        {
            // Copies each value by list index into a local list.
            var playerQueues = new List<AllianceLogData>();
            for (int i = 0; i < logList.mList.Count; i++)
            {
                playerQueues.Add(logList.GetValue(i));
            }
        }

        /// <summary>
        /// The upgrade button is shown only for an alliance fort whose level is below the
        /// configured maximum for its city type. For example, level 3 with a maximum of 5 shows it,
        /// and level 5 hides it. A missing buildInfo or serializer also hides it.
        /// </summary>
        public void SetFortUpgrade()
        {
            if (mBtnUpgrade != null)
            {
                var xx = false;
                if (buildInfo != null)
                {
                    if (buildInfo.isAllianceFort())
                    {
                        var inkResLevelSer = API.Serial.GetSerializer<GuidBuildLevelConfSerializer>();
                        if (inkResLevelSer != null)
                        {
                            if (buildInfo.Level < inkResLevelSer.GetMaxLevel((int)buildInfo.CityType))
                            {
                                xx = true;
                            }
                        }
                    }
                }
                mBtnUpgrade.gameObject.SetActive(xx);
            }
        }

        /// <summary>
        /// Each entry's type selects the text it fills. Null entries are logged and skipped, and
        /// unlisted types are ignored. Types absent from the list keep their previous text.
        /// </summary>
        public void ShowResList(List<ResourceInfo> list)
        {
            int i = 0;
            for(; i<list.Count; i++)
            {
                if (list[i] == null)
                {
                    LogHelper.LogError("ResourceInfo is NULL at AllianceFortMain.ShowResList()");
                    continue;
                }
                switch (list[i].sType)
                {
                    case ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER:
                        SetResCount(mTextArcher, list[i].lNum, list[i].lMaxNum);
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY:
                        SetResCount(mTextCavalryman, list[i].lNum, list[i].lMaxNum);
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY:
                        SetResCount(mTextInfantry, list[i].lNum, list[i].lMaxNum);
                        break;
                    case ResType.RESOURCE_TYPE_CROP:
                        SetResCount(mTextCrop, list[i].lNum, list[i].lMaxNum);
                        break;
                    case ResType.RESOURCE_TYPE_METAL:
                        SetResCount(mTextMetal, list[i].lNum, list[i].lMaxNum);
                        break;
                    case ResType.RESOURCE_TYPE_STONE:
                        SetResCount(mTextStone, list[i].lNum, list[i].lMaxNum);
                        break;
                    case ResType.RESOURCE_TYPE_WOOD:
                        SetResCount(mTextWood, list[i].lNum, list[i].lMaxNum);
                        break;
                }
            }
        }

        /// <summary>
        /// Formats the current amount and the maximum as currency strings into the "UIFacility3"
        /// template; a null text is skipped.
        /// </summary>
        private void SetResCount(CText text, long num, long max)
        {
            if (text != null)
            {
                text.text = API.Text.GetUIString("UIFacility3", new object[2] { API.Tools.CurrencyToString(num, false), API.Tools.CurrencyToString(max, false) });
            }
        }

        /// <summary>
        /// Builds the title from the fort name, a space, the level text, a dash, then the player
        /// name followed by strName in parentheses. The count label gets nCount and then nSum. The
        /// existing cells are cleared before refilling, so a null or empty list leaves the scroll
        /// view empty, and RefillCells(0) starts from the first row.
        /// </summary>
        public void ShowArmyList(string strName, int nSum, int nCount, List<RepatriateArmyData> list, string palyerName)
        {
            string FortName = string.Empty;
            if (buildInfo != null)
            {
                FortName = API.UITools.GetBuildName(buildInfo.CityType);
            }
            string Level = String.Empty;
            if (buildInfo != null)
            {
                Level = API.Text.GetUIString("UILevelUp", buildInfo.Level);
            }
            if (mTextFortName != null)
            {
                mTextFortName.text = API.StringHelper.StringBuilder(FortName, " ", Level, "-", palyerName, "(", strName, ")");
           	}

            mTextArmyCount.text = API.Text.GetUIString("AllianceBuildPanel9", nCount, nSum);

            if(mScrollRectArmy == null)
            {
                return;
            }
            // Cells are cleared before the new objects are set, so rows from a previous fort are
            // not left behind.
            mScrollRectArmy.ClearCells(false);
            if (list != null && list.Count > 0)
            {
                mScrollRectArmy.SetObjectsToFill(new ArrayList(list));
            }
            mScrollRectArmy.RefillCells(0);
            
		}

        /// <summary>
        /// The three query helpers raise payload-free events. The results are expected back through
        /// the public Show methods.
        /// </summary>
        private void QueryArmyList()
        {
            DispatchEvent(new UIEvent(CLICK_QUERYARMY, null));
        }

        private void QueryResList()
        {
            DispatchEvent(new UIEvent(CLICK_QUERYRES, null));
        }

        private void QueryFortLevel()
        {
            DispatchEvent(new UIEvent(CLICK_SHOWUPGRADE, null));
        }
    }
}
