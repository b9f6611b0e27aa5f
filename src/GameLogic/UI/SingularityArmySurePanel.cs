/*
 * Shows a confirmation screen before an army is sent to study the singularity at map cell
 * (mnDataX, mnDataY). OnShow reads its arguments from a VarStore and fills the army and route
 * texts. It then raises CLICK_ARMYINFO with the army UID, rebuilds the pooled general slots and
 * raises AFTER_SHOW. Listeners call back through ShowArmyInfo, UpdateArmyInfo and UpdateGeneral to
 * fill the slots and decide whether the study button can be pressed. Pressing it runs busy and
 * long-march checks, then hands the army, march type and recruit mode to the ChooseArmyLogicBase
 * received at show time, and raises ONSURECHOOSEARMY.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using Civilization;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using UnityEngine;
using Civilization.Core.Pools;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Helpers;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using static Civilization.GameLogic.Define.HeroAssistDef;
using HeroAssistDef = Civilization.GameLogic.Define.HeroAssistDef;

#endregion

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel registered under the name "SingularityArmySurePanel"; the fields below are filled by
    /// OnStart and OnShow and read by every later step.
    /// </summary>
    public class SingularityArmySurePanel : IPanel
    {
        /// <summary>
        /// Event ids this panel dispatches: AFTER_SHOW at the end of OnShow, CLICK_ARMYINFO
        /// carrying the army UID, and ONSURECHOOSEARMY after the choice has been handed on.
        /// </summary>
        public const int AFTER_SHOW = 2001;
        public const int CLICK_ARMYINFO = 1004;
        public const int ONSURECHOOSEARMY = 1006;

        private ArmyItem mArmyInfo; // 带兵
        /// <summary>
        /// Map coordinates of the singularity, used for the study value lookups, the
        /// hidden-position check and the target text.
        /// </summary>
        private int mnDataX;
        private int mnDataY;
        private bool bArmyInCity = false;
        private string mAtkTarget = null;
        /// <summary>
        /// Picks the soldier count shown (current soldiers vs. summed general maximums), whether a
        /// stamina cost is shown, and which busy check applies before sending.
        /// </summary>
        private bool mbRealArmy = false; // 是否是真实出征
        /// <summary>
        /// Overwritten by the first int read in OnShow and sent back unchanged in SendChooseArmy.
        /// </summary>
        private MarchType marchType = MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY;

        /// <summary>
        /// Written to the outgoing VarStore in SendChooseArmy; the study click sets it to 1 before
        /// sending.
        /// </summary>
        private int mAutoRecruit = 1; //出征补充类型 1:自动补足；0：有多少带 多少

        private Button mBtnClose;
        private Button mBtnCloseBG;
        private Button mBtnCloseSureChuZheng;

        private Button mStudyBtn;

        //出征并补充
        private CText mTextRecruitShow; //并补足兵力显示
        private CText mRightYellowTxt; //并补足显示

        private CText mTextTitle; //出征提示标题
        private CText mTextFormationNameTxt; //阵型单位
        private CText mArmyNumTxt; //兵力
        private CText mArmySpeedTxt; //带兵速度
        private CText mPowerCostTxt; //体力消耗
        private CText ArmyWeightTxt; //武力
        private CText mAttackCityTxt; //攻占城池
        private CText mAttackTargetTxt; //探索目标
        private CText mStartPosTxt; //出发位置
        private CText mTargetPosTxt; //目标位置
        private CText mArmyCostTimeTxt; //消耗时间
        private CText mArmyReachTimeTxt; // 到达时间
        private CText mArmyCostTimeTxtTitle; //消耗时间
        private CText mArmyReachTimeTxtTitle; // 到达时间
        private CText mArmyStudyPrecalTimeTxt;//奇点辅助预计研究时间
        private CText mArmyStudyStudyValTxt;//奇点辅助研究值
        private CText mTipTxt;//tip
        /// <summary>
        /// Built by ShowGeneral as five pooled slots; slot i holds the general whose nArmyIndex is
        /// i + 1.
        /// </summary>
        private List<ChooseArmySureItem> mArmyGeneralInfo; //将领信息

        private ChooseArmyLogicBase mChooseLogic = null;

        /// <summary>
        /// ShowArmyInfo adds each listed general's current and maximum soldiers to these totals.
        /// </summary>
        private int mnCurrentArmySolider = 0;
        private int mnMaxArmySolider = 0;

        private CText mTextWarn; //注意

        public SingularityArmySurePanel() : base("SingularityArmySurePanel", true)
        {
        }

        /// <summary>
        /// Caches child widgets by hierarchy path. The mask and the CloseBtn share one close
        /// handler. Later methods null-check most texts before writing to them.
        /// </summary>
        public override void OnStart()
        {
            mBtnCloseBG = GetChild<Button>("UI/BGMask");
            mBtnCloseBG.onClick.AddListener(OnClickBtnCloseHandler);
            mBtnCloseSureChuZheng = GetChild<Button>("UI/SurePanel/CloseBtn");
            mBtnCloseSureChuZheng.onClick.AddListener(OnClickBtnCloseHandler);
            mStudyBtn = GetChild<Button>("UI/SurePanel/BtnSureStudy");
            mStudyBtn.onClick.AddListener(OnClickStudyHandler);

            //出征并补足
            mRightYellowTxt = GetChild<CText>("UI/SurePanel/BtnSureChuZheng2/Text");

            mTextTitle = GetChild<CText>("UI/SurePanel/Frame/txtTitle");
            mTextFormationNameTxt = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/FormationName/FormationName");
            mArmyNumTxt = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/ArmyNum/ArmyNum");
            mArmySpeedTxt = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/ArmySpeed/ArmySpeed");
            mPowerCostTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/PowerCost/PowerCost");
            ArmyWeightTxt = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/ArmyWeightTxt/ArmyWeightTxt");
            mAttackCityTxt = GetChild<CText>("UI/SurePanel/ArmyInfoLeft/AttackCastle/AttackCastle");
            mStartPosTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/StartPoint/StartPoint");
            mTargetPosTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/EndPoint/EndPoint");
            mArmyCostTimeTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/CostTime/CostTime");
            mArmyReachTimeTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/ReachTime/ReachTime");
            mArmyCostTimeTxtTitle = GetChild<CText>("UI/SurePanel/CityInfoRight/CostTime");
            mArmyReachTimeTxtTitle = GetChild<CText>("UI/SurePanel/CityInfoRight/ReachTime");
            mAttackTargetTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/Target/Target");
            mTextRecruitShow = GetChild<CText>("UI/SurePanel/txtShow");
            mArmyStudyStudyValTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/ArmyStudyVal/Value");
            mArmyStudyPrecalTimeTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/StudyTime/Value");
            mTipTxt = GetChild<CText>("UI/SurePanel/Tip");
            mTextWarn = GetChild<CText>("UI/SurePanel/Warn");
        }

        #region 将领信息

        /// <summary>
        /// Returns any previous slot items to the "ChooseArmySureItem" pool, then pops five fresh
        /// ones under GeneralList. If the pool or the list object is missing, mArmyGeneralInfo
        /// stays empty, so the slot index checks in ShowArmyInfo and UpdateGeneral find nothing to
        /// update.
        /// </summary>
        private void ShowGeneral()
        {
            // 5个将领
            PrefabPools csPool = API.GlobalPool.PopPool("ChooseArmySureItem");
            GameObject listGo = GetChild("UI/SurePanel/GeneralList");
            // Tearing the old slots down first means repeated OnShow calls do not stack click
            // handlers or keep pooled objects out of the pool.
            if (mArmyGeneralInfo != null)
            {
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    ChooseArmySureItem oldItem = mArmyGeneralInfo[i];
                    if (oldItem != null)
                    {
                        oldItem.RemoveEventListener(HeroItemBase.HeroItemOnClick,
                            OnClickHeroHandler);
                        oldItem.OnDestroy();
                        if (csPool != null)
                        {
                            csPool.PushItem(oldItem.mRoot);
                        }
                    }
                }
            }
            mArmyGeneralInfo = new List<ChooseArmySureItem>();
            if (listGo != null && csPool != null)
            {
                float mArmySoldierCot = 0;
                for (int i = 0; i < 5; i++)
                {
                    GameObject item = csPool.PopItem();
                    // Passing false keeps the prefab's local transform values, so its layout holds
                    // under the new parent.
                    item.transform.SetParent(listGo.transform, false);
                    item.transform.localScale = Vector3.one;
                    item.SetActive(true);
                    // Names the slot object by its index "0" to "4", matching nArmyIndex - 1.
                    item.name = i.ToString();
                    ChooseArmySureItem selectItem = new ChooseArmySureItem(item);
                    selectItem.OnStart();
                    selectItem.AddEventListener(HeroItemBase.HeroItemOnClick,
                        OnClickHeroHandler);
                    mArmyGeneralInfo.Add(selectItem);
                    if (selectItem.mGeneral != null)
                    {
                        mArmySoldierCot += selectItem.mGeneral.nCurSoldiers;
                    }
                }
            }
        }

        private void ShowWarningTxt()
        {
        }

        private void OnClickHeroHandler(BubbleEventBase bEvent)
        {
        }

        #endregion

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            // Rewinds the store so reads start at the front. The sender must have written, in this
            // order: march type, x, y, the ArmyItem, the in-city flag, the ChooseArmyLogicBase,
            // the real-army flag and the target name. A wrong type for either object read gives
            // null through the as casts.
            varStore.Position = 0;
            marchType = (MarchType)varStore.GetInt();
            mnDataX = varStore.GetInt();
            mnDataY = varStore.GetInt();
            mArmyInfo = varStore.GetObject() as ArmyItem;
            bArmyInCity = varStore.GetBool();
            mChooseLogic = varStore.GetObject() as ChooseArmyLogicBase;
            mbRealArmy = varStore.GetBool();
            mAtkTarget = varStore.GetString();

            // SetInfo and QueryArmyGeneralInfo both need mArmyInfo, so they run after it has been
            // read. The slots are rebuilt before AFTER_SHOW is raised.
            SetInfo();
            QueryArmyGeneralInfo();
            ShowGeneral();
            ShowWarningTxt();
            DispatchEvent(new UIEvent(AFTER_SHOW, null));
        }

        /// <summary>
        /// Gets this army's per-minute study value from HeroManager. It divides what remains of the
        /// singularity (max minus current) by the existing total rate plus this army's rate.
        /// Example: max 1000, current 400, existing 20/min, army 10/min gives 600 / 30 = 20
        /// minutes. A missing service or singularity info returns an empty string, but the out
        /// value is still set.
        /// </summary>
        private string PrecalculateSingularityStudyRestTime(string armyUID, out float thisArmyStudyValue)
        {
            thisArmyStudyValue = HeroManager.Instance.CalculateArmyStudySingularityValuePerMinute(armyUID, mnDataX,
                mnDataY);
            SingularityDataService sinSvcSingularityDataService = API.DataService.Get<SingularityDataService>();
            if (sinSvcSingularityDataService != null)
            {
                SingularityDataService.SingularityInfo sinInfo =
                    sinSvcSingularityDataService.GetSingularityInfo(mnDataX, mnDataY);
                if (sinInfo != null)
                {
                    float curLeftValue = sinInfo.maxStudyValue - sinInfo.curStudyValue;
                    float totalStuyValuePerMin = sinInfo.totalStudyValuePerMin + thisArmyStudyValue;
                    float totalMinuteNeeded = 0;
                    // A rate of zero or less leaves the minutes at 0 instead of dividing, so it
                    // shows the same text as nothing left to study.
                    if (totalStuyValuePerMin > 0)
                    {
                        totalMinuteNeeded = curLeftValue / totalStuyValuePerMin;
                    }

                    if (totalMinuteNeeded == 0)
                    {
                        return API.Text.GetUIString("AllianceBuildPanel28");
                    }
                    else
                    {
                        // Convert.ToInt32 rounds the float minutes to the nearest whole number.
                        // For example, 1500 minutes becomes 1 day 1 hour 0 minutes and uses
                        // TimeType9. A value that rounds to 0 matches the last branch, which shows
                        // 1 minute. A negative value (current above max) matches no branch and
                        // returns an empty string.
                        TimeSpan ts = new TimeSpan(0, Convert.ToInt32(totalMinuteNeeded), 0);
                        string strLeftTime = string.Empty;
                        if (ts.Days > 0)
                            strLeftTime = API.Text.GetUIString("TimeType9", new object[] {ts.Days, ts.Hours, ts.Minutes});
                        else if (ts.Hours > 0)
                            strLeftTime = API.Text.GetUIString("TimeType6", new object[] {ts.Hours, ts.Minutes});
                        else if (ts.Hours == 0 && ts.Minutes > 0)
                            strLeftTime = API.Text.GetUIString("TimeType7", new object[] {ts.Minutes});
                        else if (ts.Hours == 0 && ts.Minutes == 0)
                            strLeftTime = API.Text.GetUIString("TimeType7", new object[] {1});
                        return strLeftTime;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sums nMaxSoldiers over every general whose strArmyID equals the given UID. It returns 0
        /// when GeneralInfoService is not running or has no generals.
        /// </summary>
        private long MaxSoldierCount(string armyUID)
        {
            long totalCount = 0;
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService genSvc = API.DataService.Get<GeneralInfoService>();
                if (genSvc != null)
                {
                    List<General> gens = genSvc.GetGenerals;
                    if (gens != null && gens.Count > 0)
                    {
                        General general = null;
                        for (int i = 0; i < gens.Count; i++)
                        {
                            general = gens[i];
                            if (general != null && general.strArmyID.Equals(armyUID))
                            {
                                totalCount += general.nMaxSoldiers;
                            }
                        }
                    }
                }
            }

            return totalCount;
        }

        /// <summary>
        /// Replaces the army data on the existing ArmyItem and refreshes the texts. It dereferences
        /// mArmyInfo, so it must only be called after OnShow has set it.
        /// </summary>
        public void UpdateArmyInfo(ArmyInfo armyInfo)
        {
            mArmyInfo.army = armyInfo;
            SetInfo();
        }

        /// <summary>
        /// Fills the army and route texts from mArmyInfo and the singularity service. Without an
        /// ArmyItem it does nothing.
        /// </summary>
        private void SetInfo()
        {
            if (mArmyInfo != null)
            {
                if (mArmyNumTxt != null)
                {
                    // A real march shows the army's current soldiers. Otherwise it shows the
                    // summed maximum of the generals assigned to the army.
                    if (mbRealArmy)
                    {
                        mArmyNumTxt.text = mArmyInfo.army.nSoldiers.ToString();
                    }
                    else
                    {
                        mArmyNumTxt.text = MaxSoldierCount(mArmyInfo.army.strUID).ToString();
                    }
                }

                float thisArmyStudyValue = 0;
                string strLeftTime = PrecalculateSingularityStudyRestTime(mArmyInfo.army.strUID, out thisArmyStudyValue);
                if (mArmyStudyPrecalTimeTxt != null)
                {
                    mArmyStudyPrecalTimeTxt.text = strLeftTime;
                }

                if (mArmyStudyStudyValTxt != null)
                {
                    // Rounds the per-minute study value up for display, for example 12.1 shows as
                    // 13.
                    mArmyStudyStudyValTxt.text = Mathf.CeilToInt(thisArmyStudyValue).ToString();
                }

                if (mArmySpeedTxt != null)
                {
                    mArmySpeedTxt.text = mArmyInfo.army.Speed.ToString();
                }

                if (mAttackTargetTxt != null)
                {
                    mAttackTargetTxt.text = mAtkTarget;
                }

                if (mStartPosTxt != null)
                {
                    // The start point is the army's return coordinates, shown as "x,y".
                    mStartPosTxt.text = API.StringHelper.StringBuilder(mArmyInfo.army.nReturnX, ",",
                        mArmyInfo.army.nReturnY);
                }

                if (mTargetPosTxt != null)
                {
                    RuinsBattleDataService ruiSvc = API.DataService.Get<RuinsBattleDataService>();
                    // Positions marked invisible by RuinsBattleDataService show question-mark
                    // placeholders instead of the real coordinates.
                    if (ruiSvc != null && ruiSvc.InvisiblePosInfo(mnDataX, mnDataY))
                    {
                        mTargetPosTxt.text = API.StringHelper.StringBuilder(mAtkTarget, " ", "(",
                            API.Text.GetUIString("UI_QuestionMask"), ",",
                            API.Text.GetUIString("UI_QuestionMask"), ")");
                    }
                    else
                    {
                        mTargetPosTxt.text = API.StringHelper.StringBuilder(mAtkTarget, " ", "(", mnDataX, ",",
                            mnDataY, ")");
                    }
                }

                if (mArmyReachTimeTxt != null && mArmyCostTimeTxt != null)
                {
                    // Armies inside a city get blank time texts. Otherwise the arrival clock is
                    // server time plus Timer seconds, shown as HH:mm:ss. For example, 10:59:00
                    // plus 90 seconds shows 11:00:30.
                    if (!mArmyInfo.bInnerCity)
                    {
                        mArmyCostTimeTxt.text = mArmyInfo.StrTimer;
                        DateTime time =
                            API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp +
                                                                     mArmyInfo.Timer);
                        mArmyReachTimeTxt.text = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":",
                            time.Minute.ToString("00"), ":", time.Second.ToString("00"));
                    }
                    else
                    {
                        mArmyCostTimeTxt.text = string.Empty;
                        mArmyReachTimeTxt.text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the 1-based nArmyIndex to a slot, so index 1 updates slot 0. Indexes outside the
        /// slot list are ignored.
        /// </summary>
        public void UpdateGeneral(General general)
        {
            int curSoldierIndex = general.nArmyIndex - 1;
            if (curSoldierIndex >= 0 && curSoldierIndex < mArmyGeneralInfo.Count)
            {
                ChooseArmySureItem generalObj = mArmyGeneralInfo[general.nArmyIndex - 1];
                if (generalObj != null)
                {
                    generalObj.OnShow(general, null);
                }
            }
        }

        /// <summary>
        /// Fills the slots for a given army composition and decides whether the study button is
        /// enabled. It is enabled first only when the skill-condition check returns true and
        /// CanReach is 1. Every later step can only disable it: a forbidden soldier subclass, or no
        /// general meeting its explorer conditions.
        /// </summary>
        public void ShowArmyInfo(string strFormationName, long weight, long attackCity, int minStamina,
            List<General> generalList, DFormationInfo formation)
        {
            if (mArmyInfo == null || generalList == null)
                return;

            Dictionary<string, HeroManager.SingularitySkillCond> singularitySkillInfoDic = null;
            bool bIsOnAir = false;
            // Fills singularitySkillInfoDic, keyed by general ID, with each general's assist-skill
            // conditions for this cell.
            bool bHasGenerals = HeroManager.Instance.CalculateArmyStudySingularitySkillCond(generalList, mnDataX, mnDataY, ref bIsOnAir, ref singularitySkillInfoDic);
            if (bHasGenerals == true && mArmyInfo.CanReach == 1)
            {
                SetStudyBtnInteractable(true);
            }
            else
            {
                SetStudyBtnInteractable(false);
            }
            if (ArmyWeightTxt != null)
            {
                ArmyWeightTxt.text = weight.ToString();
            }

            if (mbRealArmy)
            {
                // The stamina cost comes from game config, with 0 when parsing fails. The text
                // reads "cost(minStamina)" and is coloured red when minStamina is below the cost.
                // For example, cost 10 and stamina 6 gives a red "10(6)".
                int StudyCost = API.StringHelper.IntParse(API.Text.GetGameConfigString("StudySingularityCostPower"), 0);
                string strStaminate = API.StringHelper.StringBuilder(StudyCost, "(", minStamina, ")");
                if (minStamina < StudyCost)
                {
                    strStaminate = API.Text.GetUIString("StaticsFontColorRed2", new object[] {strStaminate});
                }

                if (mPowerCostTxt != null)
                {
                    mPowerCostTxt.text = strStaminate;
                }
            }
            else
            {
                if (mPowerCostTxt != null)
                {
                    mPowerCostTxt.text = string.Empty;
                }
            }

            string strFormation = API.Text.GetUIString(strFormationName);
            if (mTextFormationNameTxt != null)
            {
                mTextFormationNameTxt.text = strFormation;
            }

            ChooseArmySureItem generalObj = null;
            List<int> curShowGenerals = new List<int>();
            General general = null;
            bool bExistExecutableGeneral = false;
            if (generalList != null && generalList.Count > 0)
            {
                for (int i = 0; i < generalList.Count; i++)
                {
                    general = generalList[i];
                    if (general != null)
                    {
                        // Slot indexes are 1-based on the general. Each one is recorded so the
                        // clean-up loop below leaves that slot alone.
                        int generalIndex = general.nArmyIndex - 1;
                        curShowGenerals.Add(generalIndex);
                        if (mArmyGeneralInfo != null && generalIndex >= 0 && generalIndex < mArmyGeneralInfo.Count)
                        {
                            generalObj = mArmyGeneralInfo[generalIndex];
                            if (generalObj != null)
                            {
                                generalObj.OnShow(general, null);
                                // Resets colour and status text before applying conditions,
                                // because the slot may still show state from an earlier call.
                                generalObj.SetHeroIconColor(Color.white);
                                generalObj.SetTextGeneralState(string.Empty);
                                // A general missing from the dictionary stays white with no status
                                // text and does not count as executable.
                                if (singularitySkillInfoDic != null && singularitySkillInfoDic.ContainsKey(general.strID))
                                {
                                    HeroManager.SingularitySkillCond skillCond =
                                            singularitySkillInfoDic[general.strID];
                                    generalObj.SetTextGeneralState(GetAssistSkillCondContent(skillCond));
                                    bool bIsGeneralExecutable = skillCond.ExecuteCond;
                                    generalObj.SetHeroIconColor(bIsGeneralExecutable ? Color.white : Color.grey);
                                    if (bIsGeneralExecutable)
                                    {
                                        bExistExecutableGeneral = true;
                                    }
                                }
                            }
                            // When the army forbids some soldier subclasses, the general's soldier
                            // level type is mapped to a subclass. A forbidden subclass greys the
                            // slot, shows the mismatch text and disables the study button.
                            if (mArmyInfo.ArmyForbidden != null
                                && mArmyInfo.ArmyForbidden.forbiddenSoldierSubClass != null
                                && mArmyInfo.ArmyForbidden.forbiddenSoldierSubClass.Count > 0
                                && DSerMgr.Ins.SubSoldierTypeInfoSer != null
                                && API.DataService.StateRunning<GeneralInfoService>())
                            {
                                SoldierLvTypeInfo thisTypeTable = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType
                                    (general.nSoldierLvType);

                                if (thisTypeTable != null)
                                {
                                    SoldierSubClassEnum soldierSubClass = DSerMgr.Ins.SubSoldierTypeInfoSer.
                                            GetSoldierSubClass(thisTypeTable.SubType);

                                    if (mArmyInfo.ArmyForbidden.forbiddenSoldierSubClass.Contains(soldierSubClass))
                                    {
                                        generalObj.SetHeroIconColor(Color.grey);
                                        generalObj.SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentSoldier"));
                                        SetStudyBtnInteractable(false);
                                    }
                                }
                            }
                        }

                        mnCurrentArmySolider += general.nCurSoldiers;
                        mnMaxArmySolider += general.nMaxSoldiers;
                    }
                }
            }
            // At least one slot must meet its explorer conditions for the button to stay enabled.
            if (bExistExecutableGeneral == false)
            {
                SetStudyBtnInteractable(false);
            }

            //清除上一次显示
            if (mArmyGeneralInfo != null)
            {
                // Slots with no general in this call are cleared with OnShow(null, null), so
                // generals from a previous composition disappear.
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    if (curShowGenerals.Contains(i))
                        continue;
                    generalObj = mArmyGeneralInfo[i];
                    if (generalObj != null)
                    {
                        generalObj.OnShow(null, null);
                    }
                }
            }

            curShowGenerals.Clear();

            ShowWarningTxt();
        }

        /// <summary>
        /// Builds the status lines under a general. The result is empty if any input is null. A
        /// non-explorer gets a single red "workless" line. Otherwise there is one red line per
        /// unmet skill (its name plus the required level text), skipping skills the serializer does
        /// not know. A line is added when the policy condition fails.
        /// </summary>
        private List<string> GetAssistSkillCondContent(HeroManager.SingularitySkillCond sinSkillCond)
        {
            List<string> skillCondStrLst = new List<string>();
            if (sinSkillCond == null || sinSkillCond.gen == null
                || sinSkillCond.mQualifyDic == null
                || sinSkillCond.mUnqualifyDic == null)
            {
                return skillCondStrLst;
            }
            if (sinSkillCond.gen.AssistJob != HeroAssistDef.AssistJobType.AJT_EXPLORER)
            {
                skillCondStrLst.Add(API.Text.GetUIString("StaticsFontColorRed2",
                    new object[] { API.Text.GetUIString("UI_WorklessHero") }));
                return skillCondStrLst;
            }
            DAJSkillSer skillInfoSer = API.Serial.GetXmlSerializer<DAJSkillSer>(string.Empty);
            foreach (var ent in sinSkillCond.mUnqualifyDic)
            {
                DAJSkillInfo skill = skillInfoSer.Get(ent.Key.ToString(), HeroAssistDef.AssistJobType.AJT_EXPLORER);
                if (skill != null)
                {
                    skillCondStrLst.Add(API.Text.GetUIString("StaticsFontColorRed2",
                        new object[]
                            {API.StringHelper.StringBuilder(API.Text.GetNameString(skill.Name),
                                    API.Text.GetUIString("UI_Research_09", new object[] { ent.Value.HeroAssistLv}))}));
                }
            }
            if (sinSkillCond.PolicyCond == false)
            {
                skillCondStrLst.Add(API.Text.GetSysString("aj_policy_notfill"));
            }
            return skillCondStrLst;
        }

        /// <summary>
        /// Null-guarded so the calls above and the timer callback work even if the button was not
        /// found or was released in OnDestroy.
        /// </summary>
        private void SetStudyBtnInteractable(bool interactable)
        {
            if (mStudyBtn != null)
            {
                mStudyBtn.interactable = interactable;
            }
        }

        /// <summary>
        /// Asks a listener for the army's generals by sending the army UID with CLICK_ARMYINFO. The
        /// answer is expected to come back through ShowArmyInfo or UpdateGeneral. Without an army
        /// it only logs a warning.
        /// </summary>
        private void QueryArmyGeneralInfo()
        {
            if (mArmyInfo == null)
            {
                LogHelper.LogWarning("ArmyInfo is NULL at ChooseArmyPanel.QueryArmyGeneralInfo()");
                return;
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(mArmyInfo.army.strUID);
            DispatchEvent(new UIEvent(CLICK_ARMYINFO, varStore));
        }

        /// <summary>
        /// Closing is left to whoever handles the panel's close event.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Sets recruit mode 1, runs the send checks, then locks the button. A pending
        /// "mRightYellowBtn" timer is destroyed first, so only one 2-second re-enable is scheduled
        /// at a time.
        /// </summary>
        private void OnClickStudyHandler()
        {
            mAutoRecruit = 1;
            OnChuzheng();
            SetStudyBtnInteractable(false);

            if (Helper.Timer.IsHaveTimer("mRightYellowBtn"))
            {
                Helper.Timer.DestroyTimer("mRightYellowBtn");
            }

            Helper.Timer.CreateNormalTimer("mRightYellowBtn", 2f, EnableRecruCzTimer, null);
        }

        private void EnableRecruCzTimer(VarStore var)
        {
            SetStudyBtnInteractable(true);
        }

        /// <summary>
        /// Forwards to MsgOkCallBack with no payload, so the click sound plays after the send
        /// checks.
        /// </summary>
        private void OnChuzheng()
        {
            MsgOkCallBack(null);
        }

        /// <summary>
        /// Takes the lowest stamina among the filled slots, divides it by 10 and caps the result at
        /// 10. Stamina 57 gives 5, and 130 gives 13, capped to 10. With no filled slot the minimum
        /// stays int.MaxValue, so the result is also 10. With no slot list it returns 0.
        /// </summary>
        private int GetTrainCount()
        {
            int count = int.MaxValue;
            if (mArmyGeneralInfo != null)
            {
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    if (mArmyGeneralInfo[i].mGeneral != null)
                        if (mArmyGeneralInfo[i].mGeneral.nStamina < count)
                        {
                            count = (int) mArmyGeneralInfo[i].mGeneral.nStamina;
                        }
                }

                int temCount = count / 10;
                return temCount > 10 ? 10 : temCount;
            }

            return 0;
        }

        public void MsgOkCallBack(VarStore var)
        {
            OnClickBtnChuZhengHandler();
            API.Sound.PlayUIAudio("ButtonClick");
        }

        /// <summary>
        /// Goes on to the send checks only for a positive count. Otherwise it shows the
        /// UIChooseArmy24 system text.
        /// </summary>
        public void OnChuZheng(int nCount)
        {
            if (nCount > 0)
            {
                OnClickBtnChuZhengHandler();
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChooseArmy24"), SystemType.Text, false);
            }
        }

        /// <summary>
        /// Validates before sending. A missing army shows a message box. A real march counts as
        /// busy if the army has a static status outside the main city scene, or any move status. A
        /// preview checks only the move status.
        /// </summary>
        private void OnClickBtnChuZhengHandler()
        {
            if (mArmyInfo == null || mArmyInfo.army == null)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChooseArmy1"), MessageBoxType.OK,
                    null, null, null, null);
                return;
            }

            if (mbRealArmy)
            {
                if ((mArmyInfo.army.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL
                     && API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene)
                    || mArmyInfo.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIArmyInBusy"), SystemType.Text, false);
                    return;
                }
            }
            else
            {
                if (mArmyInfo.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIArmyInBusy"), SystemType.Text, false);
                    return;
                }
            }

            // Marches longer than 3600 seconds ask for confirmation with the formatted duration.
            // Only the OK button reaches SendChooseArmy.
            if (mArmyInfo.Timer > 3600)
            {
                string elapse = API.Tools.ConvertSecondToDate(mArmyInfo.Timer);
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChooseArmy41", new object[] {elapse}),
                    MessageBoxType.OK_CANCEL, OnSureChuZheng, null, null, null);
                return;
            }

            SendChooseArmy();
        }

        private void OnSureChuZheng(VarStore var)
        {
            SendChooseArmy();
        }

        /// <summary>
        /// Packs the ArmyItem, march type and recruit mode in that order for the choose logic. The
        /// logic is destroyed right after use. ONSURECHOOSEARMY is dispatched whether or not the
        /// logic was present.
        /// </summary>
        private void SendChooseArmy()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mArmyInfo);
            varStore.AddInt((int) marchType);
            varStore.AddInt(mAutoRecruit);
            if (mChooseLogic != null)
            {
                mChooseLogic.OnSendChooseArmy(varStore);
                mChooseLogic.Destroy();
            }
            else
            {
                // Without a choose logic, shows the error text with code 101 instead of sending.
                API.CommonUI.ShowSystemText(API.Text.GetSysString("mChooseLogic_error", new object[] {101}),
                    SystemType.Text, false);
            }

            DispatchEvent(new UIEvent(ONSURECHOOSEARMY, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }
        
        /// <summary>
        /// Returns the slots to the pool the same way ShowGeneral does and empties the list. It
        /// detaches the button handlers and drops the choose-logic reference before the base
        /// teardown.
        /// </summary>
        public override void OnDestroy()
        {
            //清除上一次显示
            if (mArmyGeneralInfo != null && mArmyGeneralInfo.Count > 0)
            {
                PrefabPools spiritPool = API.GlobalPool.PopPool("ChooseArmySureItem");
                ChooseArmySureItem item = null;
                for (int i = 0; i < mArmyGeneralInfo.Count; i++)
                {
                    item = mArmyGeneralInfo[i];
                    if (item != null)
                    {
                        item.RemoveEventListener(HeroItemBase.HeroItemOnClick,
                            OnClickHeroHandler);
                        item.OnDestroy();
                        if (spiritPool != null)
                        {
                            spiritPool.PushItem(item.mRoot);
                        }
                    }
                }

                mArmyGeneralInfo.Clear();
            }

            if (mStudyBtn != null)
            {
                // All study-button listeners are removed, while the close buttons lose only the
                // shared close handler.
                mStudyBtn.onClick.RemoveAllListeners();
                mStudyBtn = null;
            }
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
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

            mChooseLogic = null;

            base.OnDestroy();
        }
    }
}
