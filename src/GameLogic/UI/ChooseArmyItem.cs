/*
 * Renders one selectable army row in an army-choosing list and decides how that row looks and
 * whether it can be picked. OnStart looks up the child widgets under mRoot and wires the city
 * button and the row-wide click button. OnShow then takes an ArmyItem from the VarStore's first
 * slot and runs one chain of checks in fixed priority: forbidden formation or soldier subclass,
 * then the army's dynamic and static status, then hero skill conditions for the march type, then
 * the CanMarch flag, then prop-scroll and experience limits at the target. Each check sets the
 * status text, icon tint and button state. Clicking the row dispatches a UIEvent carrying the base
 * item's mGeneral, and the city button closes the chooser and moves the world map to the army's
 * return coordinates.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections.Generic;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Builds on HeroItemBase, whose mRoot, mAmount, NameBg, mGeneral and state setters this class
    /// drives.
    /// </summary>
    public class ChooseArmyItem : HeroItemBase
    {
        /// <summary>
        /// Event id sent with the row click; listeners on the dispatch chain match on this value.
        /// </summary>
        public const int ArmyItemOnClick = 11001;
        private Slider mSliderTroops;
        private CText mNum;
        private CText mCityName;
        private CText mSiege;
        private CText mTime;
        /// <summary>
        /// Replaced on every OnShow that has a VarStore and read later by ShowCurrent and the go-to
        /// handler, so it is null until such a call.
        /// </summary>
        private ArmyItem mItem;
        private CButton mGoTo;
        /// <summary>
        /// Parents of the timer and distance labels, toggled together by ShowCurrent for armies
        /// inside or outside the city.
        /// </summary>
        UnityEngine.GameObject mTimerRoot;
        UnityEngine.GameObject mDistanceRoot;
        private Slider SliderPhyPower;
        private CText SliderPhyPowerText;
        private CButton mClickBtn;

        public ChooseArmyItem(GameObject go) : base(go) { }

        /// <summary>
        /// Widget paths are relative to mRoot. Missing buttons are tolerated by the null checks,
        /// but OnShow and ShowCurrent write to the sliders and labels directly, so those are
        /// expected to exist.
        /// </summary>
        public override void OnStart()
        {
            mSliderTroops = API.UITools.GetChild<Slider>("SliderTroops", mRoot);
            mNum = API.UITools.GetChild<CText>("SliderTroops/SliderText", mRoot);
            mDistanceRoot = API.UITools.GetChild("Distance", mRoot);
            mSiege = API.UITools.GetChild<CText>("Distance/txtDistance", mRoot);
            mTimerRoot = API.UITools.GetChild("Time", mRoot);
            mTime = API.UITools.GetChild<CText>("Time/txtTime", mRoot);
            mCityName = API.UITools.GetChild<CText>("CityBtn/txtCityName", mRoot);
            mGoTo = API.UITools.GetChild<CButton>("CityBtn", mRoot);
            if (mGoTo != null)
            {
                mGoTo.onClick.AddListener(GotoTargetHandler);
            }
            SliderPhyPower = API.UITools.GetChild<Slider>("SliderPhyPower", mRoot);
            SliderPhyPowerText = API.UITools.GetChild<CText>("SliderPhyPower/SliderText", mRoot);
            mClickBtn = API.UITools.GetChild<CButton>("Click", mRoot);
            if(mClickBtn != null)
            {
                mClickBtn.onClick.AddListener(OnClickItemHandler);
            }
            // Base start-up runs last, after this class's widgets and listeners are in place.
            base.OnStart();
        }

        /// <summary>
        /// Without a VarStore only the base display runs and the amount label is hidden. With one,
        /// slot 0 must hold an ArmyItem with an army. Otherwise the row shows location data and
        /// returns, leaving the state text and button as they were before.
        /// </summary>
        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general);
            // Army rows never show the base item's amount label.
            mAmount.gameObject.SetActive(false);
            if (varStore != null)
            {
                // The 'as' cast gives null for a missing or differently typed object, and the
                // guard below turns that into an early return.
                mItem = varStore.GetObject(0) as ArmyItem;
                NameBg.SetActive(false);
                // ShowCurrent runs before the army null check, so location, distance and time are
                // filled in even for an item without an army.
                ShowCurrent();
                if (mItem == null || mItem.army == null) { return; }
                bool haveSoilderLimit = false;
                bool haveFormationLimit = false;
                // Both ban checks need the restriction data and a running general service. If
                // either is missing, both limit flags stay false and the later branches decide the
                // state.
                if (mItem.ArmyForbidden != null && mItem.army != null && API.DataService.StateRunning<GeneralInfoService>())
                {
                    var gSer = API.DataService.Get<GeneralInfoService>();
                    // Generals assigned to this army, found by the army's UID. The formation check
                    // only needs the list to be non-empty, while the soldier check walks every
                    // entry.
                    List<General> generals = gSer.GetGeneralByArmyUID(mItem.army.strUID);
                    if (mItem.ArmyForbidden.forbiddenFormationType != null && mItem.ArmyForbidden.forbiddenFormationType.Count > 0
                        && generals != null && generals.Count > 0 && DSerMgr.Ins.FormationUpSer != null && API.DataService.StateRunning<ArmyInfoService>())
                    {
                        var aSer = API.DataService.Get<ArmyInfoService>();
                        var armyInfo = aSer.GetArmyInfoByUID(mItem.army.strUID);
                        if (armyInfo != null)
                        {
                            // The army stores an upgraded formation id, and the lookup maps it
                            // back to its base formation so that a ban on either id matches. For
                            // example, if 1203 maps to base 1200 and the list holds 1200, the row
                            // is flagged. With no mapping, formationId stays 0.
                            int formationUpId = armyInfo.nFormationID;
                            int formationId = 0;
                            DFormationUpInfo formationUpInfo = DSerMgr.Ins.FormationUpSer.GetInfoByUpFormation(formationUpId);
                            if (formationUpInfo != null)
                            {
                                formationId = formationUpInfo.BaseFormation;
                            }
                            if (mItem.ArmyForbidden.forbiddenFormationType.Contains(formationUpId) || mItem.ArmyForbidden.forbiddenFormationType.Contains(formationId))
                            {
                                haveFormationLimit = true;
                            }
                        }
                    }
                    if (mItem.ArmyForbidden.forbiddenSoldierSubClass != null && mItem.ArmyForbidden.forbiddenSoldierSubClass.Count > 0
                        && generals != null && DSerMgr.Ins.SubSoldierTypeInfoSer != null)
                    {
                        // Stops at the first general whose soldier subclass is banned, since one
                        // such general flags the whole army.
                        for (int i = 0; i < generals.Count; i ++)
                        {
                            // Two lookups turn the general's soldier level type into its subtype,
                            // then the subtype into a subclass. A general with no soldier info is
                            // skipped.
                            SoldierLvTypeInfo soldier = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(generals[i].nSoldierLvType);
                            if (soldier != null)
                            {
                                SoldierSubClassEnum subClass = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierSubClass(soldier.SubType);
                                if (mItem.ArmyForbidden.forbiddenSoldierSubClass.Contains(subClass))
                                {
                                    haveSoilderLimit = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // costs is filled only by the study-singularity check. haveCostLimit is shared by
                // the policy, assist-skill and singularity branches, where it chooses between the
                // policy and assist-skill messages.
                Dictionary<string, HeroManager.SingularitySkillCond> costs = null;
                bool haveCostLimit = false;
                // Exactly one branch of this chain sets the display, and the first true condition
                // wins, so reordering changes which reason is shown. Formation and soldier bans
                // are ignored while the army is in the YANWU dynamic status, which then falls to
                // the dynamic-status branch. Banned rows are greyed but keep the button enabled.
                if (haveFormationLimit && mItem.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_YANWU)
                {
                    SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentFormation"));
                    SetHeroIconColor(Color.grey);
                    SetButton(true);
                }
                else if ( haveSoilderLimit && mItem.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_YANWU)
                {
                    SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentSoldier"));
                    SetHeroIconColor(Color.grey);
                    SetButton(true);
                }
                else if (mItem.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    // Any dynamic status other than NULL disables the button and shows a text
                    // keyed by the status's integer value. For example, a status with value 3
                    // looks up "ArmyDynamicStatus3".
                    SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus" + ((int)mItem.army.GetMoveStatus()).ToString()));
                    SetHeroIconColor(Color.grey);
                    SetButton(false);
                }
                else if (mItem.army.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
                {
                    // Static statuses are shown the same way, with "ArmyStaticStatus" followed by
                    // the integer value.
                    SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus" + ((int)mItem.army.Status).ToString()));
                    SetHeroIconColor(Color.grey);
                    if (mItem.army.Status != ServerData.ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED)
                    {
                        // The button is enabled only when the item isn't a real army. The tired
                        // status skips this, so its button keeps its previous state unless the
                        // main-city rule below enables it.
                        SetButton(!mItem.RealArmy);
                    }
                    // 疲劳/受伤允许在野外使用 -- 仅在主城内点击按钮有作用
                    if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                    {
                        if (mItem.army.Status == ServerData.ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED ||
                            mItem.army.Status == ServerData.ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT)
                        {
                            SetButton(true);
                        }
                    }
                }
                else if (mItem.MarchT > ServerData.MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY && mItem.MarchT <= ServerData.MarchType.PURPOSE_TYPE_SINGULARITY_PROBE)
                {
                    // The lower bound is strict, so this range covers the march types after
                    // STUDY_SINGULARTIY up to and including SINGULARITY_PROBE. STUDY_SINGULARTIY
                    // itself is handled in the final else branch.
                    Dictionary<string, HeroManager.AssistJobSkillCond> allHeroAssistJobSkillCost = null;
                    int costAssistJob = 0;

                    bool extra1 = false;

                    // Returns whether the army meets the assist-job skill requirement for this
                    // march type. On failure, haveCostLimit false means a policy mismatch and true
                    // means a missing assist skill. The other ref outputs aren't read here.
                    bool staudyAssistJobSkill = HeroManager.Instance.CalculateAssistJobSkillCond(mItem.army.strUID, mItem.MarchT, ref allHeroAssistJobSkillCost, ref costAssistJob, ref haveCostLimit, ref extra1);
                    if (!staudyAssistJobSkill)
                    {
                        SetHeroIconColor(Color.grey);
                        SetButton(false);
                        if (!haveCostLimit)
                        {
                            SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentPolicy"));
                        }
                        else
                        {
                            SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentAssistSkill"));
                        }
                    }
                    else
                    {
                        SetHeroIconColor(Color.white);
                        SetButton(true);
                        SetTextGeneralState(string.Empty);
                    }

                }
                else if ((mItem.MarchT >= ServerData.MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC && mItem.MarchT <= ServerData.MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC)
                        || (mItem.MarchT >= ServerData.MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE && mItem.MarchT <= ServerData.MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE))
                {
                    // Covers two inclusive trade ranges. On failure, extra false reports too few
                    // heroes and extra true reports a missing assist skill, and both disable the
                    // button.
                    Dictionary<string, HeroManager.AssistJobSkillCond> allHeroAssistJobSkillCost = null;
                    bool extra = false;
                    bool staudyAssistJobSkill = HeroManager.Instance.CalculateTradeSkillCond(mItem.army.strUID, mItem.MarchT, ref allHeroAssistJobSkillCost, ref extra);
                    if (!staudyAssistJobSkill)
                    {
                        SetHeroIconColor(Color.grey);
                        if (!extra)
                        {
                            SetButton(false);
                            SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentHeroAmount")); 
                        }
                        else
                        {
                            SetButton(false);
                            SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentAssistSkill"));
                        }
                    }
                    else
                    {
                        SetHeroIconColor(Color.white);
                        SetButton(true);
                        SetTextGeneralState(string.Empty);
                    }
                }
                else if (mItem.MarchT == ServerData.MarchType.PURPOSE_TYPE_COLLECT || mItem.MarchT == ServerData.MarchType.PURPOSE_TYPE_SEARCH || mItem.MarchT == ServerData.MarchType.PURPOSE_TYPE_SALVAGE)
                {
                    // Collect, search and salvage share one hero condition. Failure always reports
                    // a hero-amount mismatch and disables the button.
                    bool extra = false;
                    bool staudyAssistJobSkill = HeroManager.Instance.CalculateSearchEtcCond(mItem.army.strUID, ref extra);
                    if (!staudyAssistJobSkill)
                    {
                        SetHeroIconColor(Color.grey);
                        SetButton(false);
                        SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentHeroAmount"));
                    }
                    else
                    {
                        SetHeroIconColor(Color.white);
                        SetButton(true);
                        SetTextGeneralState(string.Empty);
                    }
                }
                else if (mItem.CanMarch == 0)
                {
                    // CanMarch of 0 greys and disables the row but leaves the state text
                    // unchanged.
                    SetHeroIconColor(Color.grey);
                    SetButton(false);
                }
                else
                {
                    // Set when the singularity check fails, so the target-limit checks below can't
                    // overwrite that result.
                    bool singularityBlocked = false;
                    //虚影城远征加序列技能限制
                    if (mItem.MarchT == ServerData.MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY)
                    {
                        // Checks singularity skill costs against the target position. On failure
                        // the row is greyed but its button stays enabled.
                        if (!HeroManager.Instance.CalculateArmyStudySingularitySkillCond(mItem.army.strUID, mItem.TargetPos.x, mItem.TargetPos.y, ref haveCostLimit, ref costs))
                        {
                            if (!haveCostLimit)
                            {
                                SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentPolicy"));
                            }
                            else
                            {
                                SetTextGeneralState(API.Text.GetUIString("ArmyDynamicStatus_IncongruentAssistSkill"));
                            }
                            SetHeroIconColor(Color.grey);
                            SetButton(true);
                            singularityBlocked = true;
                        }
                    }

                    if (!singularityBlocked)
                    {
                        ArmyInfoService aSer = API.DataService.Get<ArmyInfoService>();
                        // The prop-scroll limit is checked before the experience limit. Both show
                        // the same text, but only the experience limit disables the button.
                        // Without the army service both checks are skipped and the row shows as
                        // available.
                        if (aSer != null && aSer.PropScrollLimit(mItem.army.strUID, mItem.TargetPos))
                        {
                            SetTextGeneralState(API.Text.GetUIString("UI_WorldTreasure_16"));
                            SetHeroIconColor(Color.grey);
                            SetButton(true);
                        }
                        else if (aSer != null && aSer.EXPLimit(mItem.army.strUID, mItem.TargetPos))
                        {
                            SetTextGeneralState(API.Text.GetUIString("UI_WorldTreasure_16"));
                            SetHeroIconColor(Color.grey);
                            SetButton(false);
                        }
                        else
                        {
                            SetTextGeneralState(string.Empty);
                            SetHeroIconColor(Color.white);
                            SetButton(true);
                        }
                    }
                }

                // Bars and figures are filled only when a general is passed. SetArmyState then
                // applies the army's state to the base display.
                if (general != null)
                {
                    if (general.nMaxSoldiers > 0)
                    {
                        // For example, 300 of 1200 soldiers gives 0.25, and the float cast keeps
                        // the division from truncating to 0. A max of 0 leaves the bar empty
                        // instead of dividing by zero.
                        mSliderTroops.value = (float)general.nCurSoldiers / general.nMaxSoldiers;
                    }
                    else
                    {
                        mSliderTroops.value = 0;
                    }
                    mNum.text = (general.nCurSoldiers).ToString() + "/" + general.nMaxSoldiers;
                    if (general.nMaxStamina > 0)
                    {
                        SliderPhyPower.value = general.nStamina / general.nMaxStamina;
                    }
                    else
                    {
                        SliderPhyPower.value = 0;
                    }
                    // Current stamina is cast to int for the label. Below 10, the "current/max"
                    // string is formatted through the StaticsFontColorRed2 UI string. For example,
                    // 7 of 100 gives "7/100" formatted that way.
                    string curMaxStr = (int)general.nStamina + "/" + general.nMaxStamina;
                    if (general.nStamina < 10)
                    {
                        curMaxStr = API.Text.GetUIString("StaticsFontColorRed2", curMaxStr);
                    }
                    SliderPhyPowerText.text = curMaxStr;

                    SetArmyState(mItem.army);
                }
            }
        }

        /// <summary>
        /// Acts only for an item outside the city while the current scene is MainScene. It closes
        /// the chooser, shows or opens the main panel, then centres the world map on the army's
        /// return coordinates.
        /// </summary>
        private void GotoTargetHandler()
        {
            if (mItem != null && !mItem.bInnerCity && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                API.UIService.Close<ChooseArmyPanelService>();
                // A running main panel is reused with ShowPart instead of being opened a second
                // time.
                if (API.UIService.StateRunning<MainPanelService>())
                {
                    API.UIService.Get<MainPanelService>().ShowPart();
                }
                else
                {
                    API.UIService.OpenGround<MainPanelService>(null);
                }
                WorldMapManager.Instance.OnWorldMapGotoPos(mItem.army.nReturnX, mItem.army.nReturnY, true);
            }
        }

        /// <summary>
        /// The event carries the base class's mGeneral rather than mItem, so listeners get the
        /// general shown on this row.
        /// </summary>
        void OnClickItemHandler()
        {
            API.Sound.PlayUIAudio("ButtonClick");
            VarStore vStore = VarStore.CreateVarStore();
            vStore.AddObject(mGeneral);
            DispatchEvent(new UIEvent(ArmyItemOnClick, vStore));
        }

        /// <summary>
        /// Keeps the row-wide click button enabled or disabled in step with the base button, so a
        /// blocked row can't be clicked anywhere.
        /// </summary>
        public override void SetButton(bool flag)
        {
            base.SetButton(flag);
            if(mClickBtn != null)
            {
                mClickBtn.enabled = flag;
            }
        }

        /// <summary>
        /// Outside the city, shows the position, the siege value as a currency string and the march
        /// timer. Inside, shows only the position, clears the other labels and hides their parents.
        /// </summary>
        void ShowCurrent()
        {
            if (mItem != null)
            {
                if (!mItem.bInnerCity)
                {
                    mCityName.text = mItem.ArmyPos;
                    mSiege.text = API.Tools.CurrencyToString((long)mItem.Siege, false).ToString();
                    mTime.text = mItem.StrTimer;
                    mDistanceRoot.SetActive(true);
                    mTimerRoot.SetActive(true);
                }
                else
                {
                    mCityName.text = mItem.ArmyPos;
                    mSiege.text = string.Empty;
                    mTime.text = string.Empty;
                    mDistanceRoot.SetActive(false);
                    mTimerRoot.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Removes the delegates added in OnStart and drops the references, so a repeated call
        /// skips both buttons.
        /// </summary>
        public override void OnDestroy()
        {
            if (mGoTo != null)
            {
                mGoTo.onClick.RemoveListener(GotoTargetHandler);
                mGoTo = null;
            }
            if (mClickBtn != null)
            {
                mClickBtn.onClick.RemoveListener(OnClickItemHandler);
                mClickBtn = null;
            }
            base.OnDestroy();
        }
        public override void OnHide()
        {
            base.OnHide();
        }
    }
}
