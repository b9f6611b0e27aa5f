/*
 * Shows a hero's evolution as a before-and-after comparison: stats, skill, talent and stars for
 * the current hero and its evolved card, plus the copper, silver, material card, stage and skill
 * level the evolution needs. OnShow resolves a DHeroEvoInfo, either passed in directly or looked
 * up from a General, and UpdateUI derives both generals from it. UpdateUI asks the server for the
 * hero's soldiers once per show, prices the cost in ShowCost, and loads the HeroItem prefab
 * asynchronously before ShowHeroCardInfo fills each side. When soldier data arrives through
 * SetSoldierInfo, UpdateUI runs again, so it has to be safe to repeat. The evolve button only
 * dispatches SEND_CSMSG_EVO_HERO with the hero ID and evolution type, and it is enabled only when
 * every cost check passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class HeroEvoPanel : IPanel
    {
        /// <summary>
        /// Event id dispatched by OnClickEvoHeroHandler with a VarStore holding the hero's strID
        /// followed by the evolution type as an int.
        /// </summary>
        public const  int SEND_CSMSG_EVO_HERO = 1001;
        public        const int GET_WAY = 1444;

        private CButton mCancelBtn;
        private CButton mEvoBtn;
        protected Button mMaskBtn;
        private Button mBtnClose;
        private GridLayoutGroup mBeforeStarLayout;
        private GridLayoutGroup mAfterStarLayout;
        private GridLayoutGroup mCostLayout;

        private CText mTextBerforeAttackValue;
        private CText mTextAfterAttackValue;
        private CText mTextBerforeDefenseValue;
        private CText mTextAfterDefenseValue;
        private CText mTextBerforeCommandValue;
        private CText mTextAfterCommandValue;
        private CText mTextBeforeDomesticValue;
        private CText mTextAfterDomesticValue;

        /// <summary>
        /// Empty container objects from the layout; OnLoadHero parents one instantiated HeroItem
        /// prefab under each of them.
        /// </summary>
        private GameObject mBeforeHeroItemGo;
        private GameObject mAfterHeroItemGo;
        /// <summary>
        /// Stay null until the asynchronous prefab load finishes; UpdateUI checks them to decide
        /// between loading the asset and refreshing directly.
        /// </summary>
        private HeroItem mBeforeHeroItem;
        private HeroItem mAfterHeroItem;

        private CText mBeforeSkillNameText;

        private CText mAfterSkillNameText;

        private CText mBeforeSkillLvText;

        private CText mAfterSkillLvText;

        private CRawImage mBeforeSkillImage;


        private CRawImage mAfterSkillImage;

        private CPressButton mBeforeskillIconBtn;


        private CPressButton mAfterskillIconBtn;

        private CText mBeforetxtTalent;

        private Button mBeforebtnTalent;

        private CRawImage mBeforeRawImageTalent;


        private CText mAftertxtTalent;

        private Button mAfterbtnTalent;
        private CRawImage mAfterRawImageTalent;


        private CText mCostCop;
        private CText mCostSilver;
        private CText mCostCardTitle;
        private CText mCostCard;
        private CText mSkillCond;
        private CText mStageCond;

        /// <summary>
        /// mBeforeGeneral comes from the player's owned generals by mEvoInfo.HeroID; mAfterGeneral
        /// is the card for mEvoInfo.NewHeroID, which UpdateUI modifies in place to preview the
        /// result.
        /// </summary>
        private General mBeforeGeneral;
        private General mAfterGeneral;
        /// <summary>
        /// Evolution entry being previewed; OnShow sets it, and UpdateUI, ShowCost and
        /// OnClickEvoHeroHandler all read it.
        /// </summary>
        private DHeroEvoInfo mEvoInfo;
        /// <summary>
        /// Null means soldier data has not arrived for this show; OnShow resets it so the request
        /// is sent again, and while it is null SoldierConsumeDiff adds no soldier cost.
        /// </summary>
        private Soldier[] mSoldiers;

        public HeroEvoPanel()
                : base("HeroEvoPanel", true)
        {    }

        /// <summary>
        /// Runs before any show: it resolves each widget by its path under the panel and wires
        /// every button; all later methods assume these fields are set.
        /// </summary>
        public override void OnStart()
        {
            mEvoBtn = this.GetChild<CButton>("BtnEvo");
            mEvoBtn.onClick.AddListener(OnClickEvoHeroHandler);

            mMaskBtn = this.GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);

            mCancelBtn = this.GetChild<CButton>("BtnCancel");
            mCancelBtn.onClick.AddListener(OnClickCloseHandler);

            mBtnClose = this.GetChild<Button>("btnClose");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mCostLayout = this.GetChild<GridLayoutGroup>("Expend/Layout");
            mBeforeStarLayout = this.GetChild<GridLayoutGroup>("HeroCompare/Before/HeroItem/Hero/Component/stars");
            mAfterStarLayout = this.GetChild<GridLayoutGroup>("HeroCompare/After/HeroItem/Hero/Component/stars");

            mTextBerforeAttackValue = this.GetChild<CText>("HeroCompare/PropChange/Attack/textBeforeValue");
            mTextAfterAttackValue = this.GetChild<CText>("HeroCompare/PropChange/Attack/textAfterValue");
            mTextBerforeDefenseValue = this.GetChild<CText>("HeroCompare/PropChange/Defense/textBeforeValue");
            mTextAfterDefenseValue = this.GetChild<CText>("HeroCompare/PropChange/Defense/textAfterValue");
            mTextBerforeCommandValue = this.GetChild<CText>("HeroCompare/PropChange/Command/textBeforeValue");
            mTextAfterCommandValue = this.GetChild<CText>("HeroCompare/PropChange/Command/textAfterValue");
            mTextBeforeDomesticValue = this.GetChild<CText>("HeroCompare/PropChange/Domestic/textBeforeValue");
            mTextAfterDomesticValue = this.GetChild<CText>("HeroCompare/PropChange/Domestic/textAfterValue");

            mBeforeSkillNameText = this.GetChild<CText>("HeroCompare/Before/skillbg/skillName");
            mAfterSkillNameText = this.GetChild<CText>("HeroCompare/After/skillbg/skillName");
            mBeforeSkillLvText = this.GetChild<CText>("HeroCompare/Before/skillbg/skillLv");
            mAfterSkillLvText = this.GetChild<CText>("HeroCompare/After/skillbg/skillLv");
            mBeforeSkillImage = this.GetChild<CRawImage>("HeroCompare/Before/skillbg/skillIcon");
            mAfterSkillImage = this.GetChild<CRawImage>("HeroCompare/After/skillbg/skillIcon");
            mBeforeskillIconBtn = this.GetChild<CPressButton>("HeroCompare/Before/skillbg/skillIcon");
            mAfterskillIconBtn = this.GetChild<CPressButton>("HeroCompare/After/skillbg/skillIcon");

            // The skill icon is looked up twice at the same path, once as an image for the icon
            // texture and once as a press button for clicks.
            mBeforeskillIconBtn.onClick.AddListener(OnClickBeforeBtnSkillUpHandler);
            mAfterskillIconBtn.onClick.AddListener(OnClickAfterBtnSkillUpHandler);

            mBeforeRawImageTalent = GetChild<CRawImage>("HeroCompare/Before/talentbg/TalentBtn");
            mBeforetxtTalent = GetChild<CText>("HeroCompare/Before/talentbg/TalentState");
            mBeforebtnTalent = this.GetChild<Button>("HeroCompare/Before/talentbg/TalentBtn");

            mAfterRawImageTalent = this.GetChild<CRawImage>("HeroCompare/After/talentbg/TalentBtn");
            mAftertxtTalent = this.GetChild<CText>("HeroCompare/After/talentbg/TalentState");
            mAfterbtnTalent = this.GetChild<Button>("HeroCompare/After/talentbg/TalentBtn");
            mBeforebtnTalent.onClick.AddListener(OnClickBeforeBtnTalentHandler);
            mAfterbtnTalent.onClick.AddListener(OnClickAfterBtnTalentHandler);

            // Both talent buttons always show tree type 1 and its text; nothing later in the panel
            // changes them per hero.
            API.UITools.SetRawImage(mBeforeRawImageTalent, ResourceDefine.HeroTalentTreeTypeIconPath, string.Format("TalentTreeType{0}", 1));
            API.UITools.SetRawImage(mAfterRawImageTalent, ResourceDefine.HeroTalentTreeTypeIconPath, string.Format("TalentTreeType{0}", 1));

            // The lookup key is built from the same "TalentTreeType" prefix and the number 1 that
            // were used for the icon name above.
            string strKey = API.StringHelper.StringBuilder("TalentTreeType", 1);

            if (mBeforetxtTalent != null)
            {
                mBeforetxtTalent.text = API.Text.GetUIString(strKey);
            }

            if (mAftertxtTalent != null)
                mAftertxtTalent.text = API.Text.GetUIString(strKey);



            mBeforeHeroItemGo = GetChild("HeroCompare/Before/HeroItem");
            mAfterHeroItemGo = GetChild("HeroCompare/After/HeroItem");

            mCostCop = this.GetChild<CText>("Expend/Layout/CostTitleCop/CostValue");
            mCostSilver = this.GetChild<CText>("Expend/Layout/CostTitleSil/CostValue");
            mCostCardTitle = this.GetChild<CText>("Expend/Layout/CostCard");
            mCostCard = this.GetChild<CText>("Expend/Layout/CostCard/CostValue");
            mSkillCond = this.GetChild<CText>("Expend/Layout/SkillCond/CostValue");
            mStageCond = this.GetChild<CText>("Expend/Layout/StageCond/CostValue");
        }

        /// <summary>
        /// Callback for the async HeroItem prefab load. It instantiates the prefab once for each
        /// side that still lacks an item, so a repeated load adds no duplicates, then renders both
        /// sides.
        /// </summary>
        private void OnLoadHero(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject obj = oAsset as GameObject;
            if (obj == null)
            {
                LogHelper.LogError("HeroItem is NULL");
                return;
            }

            // Each copy is placed at the container's origin with unit scale so it fills the slot.
            // If the prefab has no RectTransform, the copy is never parented or kept, and that
            // side's item stays null.
            if (mBeforeHeroItem == null && mBeforeHeroItemGo != null)
            {
                GameObject go = GameObject.Instantiate(obj);
                RectTransform trans = go.GetComponent<RectTransform>();
                if (trans != null)
                {
                    trans.SetParent(mBeforeHeroItemGo.transform);
                    trans.anchoredPosition3D = Vector3.zero;
                    trans.localScale = Vector3.one;
                    mBeforeHeroItem = go.AddComponent<HeroItem>();
                    // Only the left item gets a click callback, which opens the owned hero's card
                    // info; Init(null) leaves the right item without one.
                    mBeforeHeroItem.Init(OnClickBeforeHero);
                }
            }
            if (mAfterHeroItem == null && mAfterHeroItemGo != null)
            {
                GameObject goAfter = GameObject.Instantiate(obj);
                RectTransform transAfter = goAfter.GetComponent<RectTransform>();
                if (transAfter != null)
                {
                    transAfter.SetParent(mAfterHeroItemGo.transform);
                    transAfter.anchoredPosition3D = Vector3.zero;
                    transAfter.localScale = Vector3.one;
                    mAfterHeroItem = goAfter.AddComponent<HeroItem>();
                    mAfterHeroItem.Init(null);
                }
            }

            UpdateGeneral();
        }

        /// <summary>
        /// Renders the left side from the owned general and the right side from the previewed
        /// evolved card, each with its own set of widgets.
        /// </summary>
        private void UpdateGeneral()
        {
            ShowHeroCardInfo(true, mBeforeGeneral, mTextBerforeAttackValue, mTextBerforeDefenseValue, mTextBerforeCommandValue, mTextBeforeDomesticValue, mBeforeHeroItem,
                mBeforeSkillNameText, mBeforeSkillLvText, mBeforeSkillImage);
            ShowHeroCardInfo(false, mAfterGeneral, mTextAfterAttackValue, mTextAfterDefenseValue, mTextAfterCommandValue, mTextAfterDomesticValue, mAfterHeroItem, mAfterSkillNameText,
                mAfterSkillLvText, mAfterSkillImage);
        }

        /// <summary>
        /// Opens the hero card info panel with the general followed by the int 0; the skill icon
        /// handler passes the same pair for this side.
        /// </summary>
        private void OnClickBeforeHero()
        {
            if (mBeforeGeneral == null)
            {
                return;
            }

            VarStore vsBefore = VarStore.CreateVarStore();
            vsBefore.AddObject(mBeforeGeneral);
            vsBefore.AddInt(0);
            API.UIService.Open<NewHeroCardInfoPanelSvr>(vsBefore);
        }

        private void OnClickAfterHero()
        {
            if (mAfterGeneral == null)
            {
                return;
            }

            VarStore vsAfter = VarStore.CreateVarStore();
            vsAfter.AddObject(mAfterGeneral);
            vsAfter.AddInt(2);
            API.UIService.Open<NewHeroCardInfoPanelSvr>(vsAfter);
        }


        /// <summary>
        /// Talent buttons open the talent tree for the side's general and do nothing until UpdateUI
        /// has resolved it.
        /// </summary>
        private void OnClickBeforeBtnTalentHandler()
        {
            if (mBeforeGeneral != null)
            {
                VarStore vb = VarStore.CreateVarStore();
                vb.AddObject(mBeforeGeneral);
                API.UIService.Open<HeroTalentTreePanelService>(vb);
            }
        }

        private void OnClickAfterBtnTalentHandler()
        {
            if (mAfterGeneral != null)
            {
                VarStore vb = VarStore.CreateVarStore();
                vb.AddObject(mAfterGeneral);
                API.UIService.Open<HeroTalentTreePanelService>(vb);
            }
        }


        /// <summary>
        /// Opens the skill upgrade panel with this side's general and the int 0, the same marker
        /// the left hero click passes; the right-side handler passes 2.
        /// </summary>
        private void OnClickBeforeBtnSkillUpHandler()
        {
            VarStore vb = VarStore.CreateVarStore();
            vb.AddObject(mBeforeGeneral);
            vb.AddInt(0);
            API.UIService.Open<HeroSkillUpPanelService>(vb);
        }

        private void OnClickAfterBtnSkillUpHandler()
        {
            VarStore vb = VarStore.CreateVarStore();
            vb.AddObject(mAfterGeneral);
            vb.AddInt(2);
            API.UIService.Open<HeroSkillUpPanelService>(vb);
        }

        /// <summary>
        /// Accepts a VarStore whose first object is either a General, which is mapped to its
        /// evolution entry through GetEvoInfoByConsumeID on its strID, or a DHeroEvoInfo used as
        /// given. With no VarStore, or an empty one, nothing is refreshed and the previous content
        /// stays.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if (varStore != null && varStore.GetCount() > 0)
            {
                if (varStore.GetObject(0) is General)
                {
                    General general = varStore.GetObject(0) as General;
                    this.mEvoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(general.strID);
                }
                else if (varStore.GetObject(0) is DHeroEvoInfo)
                {
                    this.mEvoInfo = varStore.GetObject(0) as DHeroEvoInfo;
                }

                // The panel closes itself when no evolution entry is found or when UpdateUI cannot
                // resolve both generals, so it never shows a half-filled comparison.
                if (this.mEvoInfo == null)
                {
                    DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
                    return;
                }
                // Clearing the soldiers makes the UpdateUI call below request fresh soldier data
                // for this show.
                this.mSoldiers = null;
                if (!UpdateUI())
                {
                    DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole comparison from mEvoInfo and returns true only when both the owned
        /// general and the evolved card were found. It also runs again from SetSoldierInfo and from
        /// UpdateUI(General), so each step here must be safe to repeat.
        /// </summary>
        public bool UpdateUI()
        {
            GeneralInfoService generalInfoSvr = API.DataService.Get<GeneralInfoService>();
            if (generalInfoSvr != null && this.mEvoInfo != null)
            {
                this.mBeforeGeneral = generalInfoSvr.GetGeneralByID(this.mEvoInfo.HeroID);
                // Soldier data is requested only once per show; SetSoldierInfo stores the reply
                // and calls UpdateUI again, so this check keeps that second pass from sending
                // another request.
                if (this.mSoldiers == null)
                {
                    this.RequestSoldierInfo(this.mBeforeGeneral);
                }
                // From here on mAfterGeneral is edited in place so it previews the evolved hero at
                // the owned hero's level, troops and talent points.
                this.mAfterGeneral = generalInfoSvr.GetCard(this.mEvoInfo.NewHeroID);
                if (this.mAfterGeneral != null && this.mBeforeGeneral != null)
                {
                    // If a later pass gets the same card object back, its level already equals the
                    // target, so SetHeroLv returns without adding the growth a second time.
                    this.SetHeroLv(this.mAfterGeneral, this.mBeforeGeneral.nLevel);
                    this.mAfterGeneral.nSoldierLvType = this.mBeforeGeneral.nSoldierLvType;
                    this.mAfterGeneral.nColSoldierType = this.mBeforeGeneral.nColSoldierType;
                    this.mAfterGeneral.nSoldier = this.mBeforeGeneral.nSoldier;
                    // The evolved hero starts at skill level 1; ShowHeroCardInfo can still replace
                    // this with the level parsed from the skill string.
                    this.mAfterGeneral.skillLevel = 1;
                    // Talent points carried over are the total minus two per stage, capped at 30.
                    // Example: 40 total at stage 3 gives 40 - 6 = 34, shown as 30; 20 total at
                    // stage 4 gives 12. Only the upper bound is clamped.
                    int nNowTalentPoint = this.mBeforeGeneral.AllTalentPoint - this.mBeforeGeneral.nStage * 2; //加的点数
                    nNowTalentPoint = nNowTalentPoint > 30 ? 30 : nNowTalentPoint;
                    this.mAfterGeneral.TalentPoint = this.mAfterGeneral.AllTalentPoint = nNowTalentPoint;

                    // ShowCost both fills the cost rows and returns whether every requirement is
                    // met, so the evolve button is disabled while any row is red.
                    this.mEvoBtn.interactable = ShowCost(this.mBeforeGeneral, this.mEvoInfo);
                    if (this.mBeforeHeroItem == null || this.mAfterHeroItem == null)
                    {
                        // The first pass loads the HeroItem prefab, and OnLoadHero renders both
                        // sides when it arrives. Later passes reuse the existing items and render
                        // right away.
                        Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "HeroItem"), OnLoadHero, null);
                    }
                    else
                    {
                        this.UpdateGeneral();
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes only when the changed general is the one being evolved. It reads
        /// mBeforeGeneral.strID, so it must only be called after UpdateUI has resolved that
        /// general.
        /// </summary>
        public void UpdateUI(General updateGeneral)
        {
            if (updateGeneral.strID != this.mBeforeGeneral.strID)
                return;
            this.UpdateUI();
        }

        /// <summary>
        /// Fills one side of the comparison. bLeft selects the owned hero, whose general already
        /// includes its bonuses, or the evolved card, whose bonus is taken from the owned hero and
        /// added on top. It also resolves the skill text and icon and sets the item and star row
        /// for that side.
        /// </summary>
        private void ShowHeroCardInfo(bool bLeft, General general,
            CText attackText,
            CText defenText,
            CText developText,
            CText politText,
            HeroItem heroItem,
            CText skillNameText,
            CText skillLvText,
            CRawImage skillIcon)
        {

            if (general != null && heroItem != null)
            {

                HeroPropPackSerializer prop_pack_seri = API.Serial.GetSerializer<HeroPropPackSerializer>();
                if (prop_pack_seri != null && API.DataService.StateRunning<GeneralInfoService>())
                {

                    // The growth pack gives per-level stat gains, shown after each value through
                    // the "UIHeroBoardPanel10" string; SetHeroLv uses the same pack to raise
                    // levels.
                    HeroPropPackInfo prop = prop_pack_seri.GetProppackInfoById(general.nGrowthAddID);

                    if (prop != null)
                    {
                        float attack = 0;
                        float defense = 0;
                        float develop = 0;
                        float policy = 0;

                        float addAttack = 0;
                        float addDefense = 0;
                        float addDevelop = 0;
                        float addPolicy = 0;

                        if (bLeft)
                        {
                            // On the left the general's stats are treated as already including the
                            // bonus. Example: attack 120.7 with a bonus of 15 shows floor(105.7) =
                            // 105 as "105+15".
                            HeroManager.Instance.GetAddProp(general, ref addAttack, ref addDefense, ref addDevelop, ref addPolicy);

                            attack = general.Attack;
                            defense = general.Defense;
                            develop = general.Develop;
                            policy = general.Policy;
                        }
                        else
                        {
                            // On the right the bonus is computed from the owned hero, not from the
                            // card, and added to the card's stats. Example: card attack 100 with a
                            // bonus of 15 gives 115, shown as "100+15".
                            HeroManager.Instance.GetEvoHeroAddProp(this.mBeforeGeneral, ref addAttack, ref addDefense, ref addDevelop, ref addPolicy);

                            attack = general.Attack + addAttack;
                            defense = general.Defense + addDefense;
                            develop = general.Develop + addDevelop;
                            policy = general.Policy + addPolicy;
                        }

                        // A bonus of zero or less drops the "+" part and shows only the floored
                        // total.
                        if (addAttack > 0)
                        {
                            attackText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(attack - addAttack).ToString(), "+", addAttack, API.Text.GetUIString("UIHeroBoardPanel10", prop.AtkAdd));
                        }
                        else
                        {
                            attackText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(attack).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", prop.AtkAdd));
                        }

                        if (addDefense > 0)
                        {
                            defenText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(defense - addDefense).ToString(), "+", addDefense, API.Text.GetUIString("UIHeroBoardPanel10", prop.DefAdd));
                        }
                        else
                        {
                            defenText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(defense).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", prop.DefAdd));
                        }

                        if (addDevelop > 0)
                        {
                            developText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(develop - addDevelop).ToString(), "+", addDevelop, API.Text.GetUIString("UIHeroBoardPanel10", prop.DevelopAdd));
                        }
                        else
                        {
                            developText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(develop).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", prop.DevelopAdd));
                        }

                        if (addPolicy > 0)
                        {
                            politText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(policy - addPolicy).ToString(), "+", addPolicy, API.Text.GetUIString("UIHeroBoardPanel10", prop.PolicyAdd));
                        }
                        else
                        {
                            politText.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(policy).ToString(), API.Text.GetUIString("UIHeroBoardPanel10", prop.PolicyAdd));

                        }

                    }
                    else
                    {
                        LogHelper.LogError("HeroCardInfoPanel.cs InitHeroCardInfo() failured. PropPackInfo is nil");
                    }
                }
                else
                {
                    LogHelper.LogError("HeroCardInfoPanel.cs InitHeroCardInfo() failured. propPackSeri is nil or cant get GeneralInfoService");
                }

                SkillInfoSerializer skillSeri = API.Serial.GetSerializer<SkillInfoSerializer>();
                if (skillSeri != null)
                {

                    // For generals in the handbook, the skill comes from the hero table as
                    // "id:level" and overwrites strSkill and skillLevel. An entry with fewer than
                    // two parts leaves them unchanged, and a level that does not parse becomes 0.
                    if (general.InHandBook)
                    {
                        HeroSerializer heroSeri = API.Serial.GetSerializer<HeroSerializer>();

                        if (heroSeri != null)
                        {
                            HeroInfo info = heroSeri.GetHeroInfoByHeroId(general.strID);
                            if (info != null)
                            {

                                string strSkill = info.Skill;
                                string[] strArray = API.StringHelper.Split(strSkill, ':', StringSplitOptions.RemoveEmptyEntries);
                                if (strArray != null && strArray.Length >= 2)
                                {
                                    general.strSkill = strArray[0];
                                    general.skillLevel = API.StringHelper.IntParse(strArray[1], 0);
                                }
                            }
                        }
                    }

                    SkillInfo skill = null;
                    // strSkill may still hold the combined "id:level" form; splitting it here
                    // means the lookup below always uses the bare id. A value without a colon is
                    // used as it is.
                    if (general.strSkill != null && general.strSkill.Contains(":"))
                    {
                        string[] strArray = API.StringHelper.Split(general.strSkill, ':', StringSplitOptions.RemoveEmptyEntries);
                        if (strArray != null && strArray.Length >= 2)
                        {
                            general.strSkill = strArray[0];
                            general.skillLevel = API.StringHelper.IntParse(strArray[1], 0);
                        }
                    }
                    skill = skillSeri.GetSkillInfoById(general.strSkill);
                    // If no skill matches the id, this side's skill name, level and icon keep
                    // whatever they showed before.
                    if (skill != null)
                    {
                        skillNameText.text = API.Text.GetUIString("HeroCardInfoPanel_SkillName", skill.Name);
                        skillLvText.text = API.Text.GetUIString("HeroCardInfoPanel_SkillLevel", general.skillLevel);
                        API.UITools.SetSkillImage(skillIcon, skill.TextureName, false);
                    }
                }

                // Both sides set the item data the same way; only the star row differs, and it is
                // drawn from the general's color, stage and card type.
                if (bLeft)
                {
                    heroItem.SetData(general);
                    HeroManager.Instance.SetHereStar(mBeforeStarLayout, general.nColor, general.nStage, general.nCardType);
                }
                else
                {
                    heroItem.SetData(general);
                    HeroManager.Instance.SetHereStar(mAfterStarLayout, general.nColor, general.nStage, general.nCardType);
                }
            }
            else
            {
                LogHelper.LogWarning("HeroCardInfoPanel::InitHeroCardInfo general is null.");
            }
        }

        /// <summary>
        /// Raises a general to toLv by adding the per-level growth for each missing level; it never
        /// lowers a level. Example: level 10 to 25 with AtkAdd 4 adds 15 × 4 = 60 attack.
        /// </summary>
        private void SetHeroLv(General general, int toLv)
        {
            if (general == null || toLv <= general.nLevel)
            {
                return;
            }
            HeroPropPackSerializer serial = API.Serial.GetSerializer<HeroPropPackSerializer>();
            if (serial == null)
            {
                return;
            }
            HeroPropPackInfo propInfo = null;
            propInfo = serial.GetProppackInfoById(general.nGrowthAddID);
            if (propInfo == null)
            {
                return;
            }

            int diffLv = toLv - general.nLevel;
            general.Attack = general.Attack + propInfo.AtkAdd * diffLv;
            general.Defense = general.Defense + propInfo.DefAdd * diffLv;
            general.Policy = general.Policy + propInfo.PolicyAdd * diffLv;
            general.Develop = general.Develop + propInfo.DevelopAdd * diffLv;
            // Setting the new level last lets a repeated call with the same target stop at the
            // guard above.
            general.nLevel = toLv;
        }


        /// <summary>
        /// Takes the hero's soldier list and re-runs UpdateUI so the cost includes the soldier
        /// upgrade money. Passing null leaves mSoldiers null, so that pass sends the soldier
        /// request again.
        /// </summary>
        public void SetSoldierInfo(Soldier[] soldiers)
        {
            mSoldiers = soldiers;
            UpdateUI();
        }

        /// <summary>
        /// Fills every cost row and returns true only if all checks pass: copper, silver, at least
        /// one material card, stage at least equal to color, and skill level at least 10. Each
        /// failing row turns red and clears the result; passing rows turn green.
        /// </summary>
        private bool ShowCost(General general, DHeroEvoInfo heroEvoInfo)
        {
            if (general == null || heroEvoInfo == null)
            {
                return false;
            }

            int mCopper = 0;
            int mSilver = 0;
            bool bResult = true;
            // Money is only counted and checked while the capital service is running; otherwise
            // the copper and silver rows keep their previous state and cannot fail the result.
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService capitalSvr = API.DataService.Get<CapitalService>();

                SoldierConsumeDiff(general, mSoldiers, ref mCopper, ref mSilver);


                if (DSerMgr.Ins != null)
                {
                    // The evolution fee comes from the entry found by this hero's ID, not from the
                    // heroEvoInfo argument. Money type 1 adds to copper, type 2 adds to silver,
                    // and any other type adds nothing.
                    DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(general.strID);

                    if (evoInfo != null)
                    {
                        if (evoInfo.MoneyType == 1)
                        {
                            mCopper += evoInfo.MoneyNum;
                        }
                        else if (evoInfo.MoneyType == 2)
                        {
                            mSilver += evoInfo.MoneyNum;
                        }
                    }

                }

                // A currency row is shown only when its cost is above zero. Example: copper needed
                // 5000 with 3000 owned shows a red "5000/3000" in currency format and makes the
                // result false.
                mCostCop.transform.parent.gameObject.SetActive(mCopper > 0);
                mCostSilver.transform.parent.gameObject.SetActive(mSilver > 0);
                if (mCopper > 0)
                {
                    bool result = capitalSvr.Copprer >= mCopper;
                    // Equivalent to bResult &= result: once a check fails, later passing checks
                    // cannot set it back to true.
                    bResult = !result ? result : bResult;
                    mCostCop.color = result ? Color.green : Color.red;
                    mCostCop.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(mCopper), "/", API.Tools.CurrencyToString(capitalSvr.Copprer));
                }
                if (mSilver > 0)
                {
                    bool result = capitalSvr.Silver >= mSilver;
                    bResult = !result ? result : bResult;
                    mCostSilver.color = result ? Color.green : Color.red;
                    mCostSilver.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(mSilver), "/", API.Tools.CurrencyToString(capitalSvr.Silver));
                }
                // When both currency rows are visible the layout tightens to 5 padding and
                // spacing; with one row or none it uses 14.
                if (mSilver > 0 && mCopper > 0)
                {
                    mCostLayout.padding.top = 5;
                    mCostLayout.spacing = new Vector2(mCostLayout.spacing.x, 5);
                }
                else
                {
                    mCostLayout.padding.top = 14;
                    mCostLayout.spacing = new Vector2(mCostLayout.spacing.x, 14);
                }

            }


            if (heroEvoInfo != null)
            {
                string strCardName = string.Empty;
                // Card row text reads "1/owned" because exactly one material card of ConsumeCardID
                // is required.
                string titleStr = HeroManager.Instance.GetEvoCardName(heroEvoInfo.ConsumeCardID, ref strCardName);
                mCostCardTitle.text = titleStr;
                int nMaterialCardCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(heroEvoInfo.ConsumeCardID);
                bool result = nMaterialCardCount >= 1;
                bResult = !result ? result : bResult;
                mCostCard.color = result ? Color.green : Color.red;
                mCostCard.text = API.StringHelper.StringBuilder("1", "/", API.Tools.CurrencyToString(nMaterialCardCount));
            }

            if (mStageCond != null)
            {
                // Shows "color/stage" and passes when the stage has reached the color value.
                // Example: color 4 at stage 3 is red.
                bool result = general.nStage >= general.nColor;
                bResult = !result ? result : bResult;
                mStageCond.color = result ? Color.green : Color.red;
                mStageCond.text = API.StringHelper.StringBuilder(general.nColor, "/", general.nStage);
            }
            if (mSkillCond != null)
            {
                bool result = general.skillLevel >= 10;
                bResult = !result ? result : bResult;
                mSkillCond.color = result ? Color.green : Color.red;
                mSkillCond.text = API.StringHelper.StringBuilder("10", "/", general.skillLevel);
            }

            return bResult;
        }

        /// <summary>
        /// Adds up how much more the hero's soldiers cost to keep after evolving, as the difference
        /// between the money table at color + 1 and at the current color. It returns early with
        /// zero extra for color 5. With no soldiers, or when a table is missing, the caller's zeros
        /// stay in place.
        /// </summary>
        private void SoldierConsumeDiff(General general, Soldier[] soldiers, ref int diffCopper, ref int diffSilver)
        {
            if (general == null || soldiers == null)
            {
                return;
            }
            diffCopper = 0;
            diffSilver = 0;

            if (general.nColor == 5)
            {
                return;
            }
            HeroMoneySerializer heroMoneySeri = API.Serial.GetSerializer<HeroMoneySerializer>();
            SoldierSubTypeLvSerializer soldierSeri = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (soldierSeri == null || heroMoneySeri == null)
            {
                return;
            }
            List<SoldierLvTypeInfo> listSoldier = new List<SoldierLvTypeInfo>();
            // For each soldier it walks down from its type, one step at a time, for at most 10
            // steps, and stops at the first type with no entry. Example: types 5, 4 and 3 known
            // but 2 unknown gives three entries. Overlapping chains from different soldiers are
            // each counted.
            for (int i = 0; i < soldiers.Length; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    SoldierLvTypeInfo soldierInfo = soldierSeri.GetSoldierInfoByType(soldiers[i].type - j);
                    if (soldierInfo == null)
                    {
                        break;
                    }
                    else
                    {
                        listSoldier.Add(soldierInfo);
                    }
                }
            }

            foreach (SoldierLvTypeInfo soldierInfo in listSoldier)
            {
                II_ItemInfo itemInfoBefore = heroMoneySeri.GetHeroMoney(soldierInfo.ConsumeMoney, general.nColor);
                II_ItemInfo itemInfoAfter = heroMoneySeri.GetHeroMoney(soldierInfo.ConsumeMoney, general.nColor + 1);
                // The currency is taken from the current-color entry's ItemName: 1 is copper and 2
                // is silver. Entries missing at either color, or with another currency, add
                // nothing.
                if (itemInfoAfter != null && itemInfoBefore != null && itemInfoBefore.ItemName == 1)
                {
                    diffCopper += itemInfoAfter.ItemVaule - itemInfoBefore.ItemVaule;
                }
                else if (itemInfoAfter != null && itemInfoBefore != null && itemInfoBefore.ItemName == 2)
                {
                    diffSilver += itemInfoAfter.ItemVaule - itemInfoBefore.ItemVaule;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Unhooks each listener added in OnStart and destroys both HeroItem copies before the base
        /// teardown, so no callback reaches this panel after it is gone.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mEvoBtn != null)
            {
                mEvoBtn.onClick.RemoveListener(OnClickEvoHeroHandler);
                mEvoBtn = null;
            }
            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.RemoveListener(OnClickCloseHandler);
                mCancelBtn = null;
            }
            if(mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
                mMaskBtn = null;
            }

            if (mBeforebtnTalent != null)
            {
                mBeforebtnTalent.onClick.RemoveListener(OnClickBeforeBtnTalentHandler);
                mBeforebtnTalent = null;
            }
            if (mAfterbtnTalent != null)
            {
                mAfterbtnTalent.onClick.RemoveListener(OnClickAfterBtnTalentHandler);
                mAfterbtnTalent = null;
            }
            if (mBeforeskillIconBtn != null)
            {
                mBeforeskillIconBtn.onClick.RemoveListener(OnClickBeforeBtnSkillUpHandler);
                mBeforeskillIconBtn = null;
            }
            if (mAfterskillIconBtn != null)
            {
                mAfterskillIconBtn.onClick.RemoveListener(OnClickAfterBtnSkillUpHandler);
                mAfterskillIconBtn = null;
            }
            
            if (mBeforeHeroItem != null)
            {
                mBeforeHeroItem.Destroy();
                mBeforeHeroItem = null;
            }

            if (mAfterHeroItem != null)
            {
                mAfterHeroItem.Destroy();
                mAfterHeroItem = null;
            }

            if (mSoldiers != null)
            {
                mSoldiers = null;
            }

            base.OnDestroy();
        }

        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Only dispatches the evolution request as an event with the hero's strID and evolution
        /// type; what happens next is handled by whoever listens for SEND_CSMSG_EVO_HERO.
        /// </summary>
        private void OnClickEvoHeroHandler()
        {
            if (this.mBeforeGeneral == null || this.mEvoInfo == null)
            {
                return;
            }
            VarStore vs = VarStore.CreateVarStore();
            vs.AddString(this.mBeforeGeneral.strID);
            vs.AddInt((int)this.mEvoInfo.EvoType);
            DispatchEvent(new UIEvent(SEND_CSMSG_EVO_HERO, vs));
        }

        /// <summary>
        /// Sends a hero cultivate custom message whose sub-message asks for soldier types, keyed by
        /// the general's strUID rather than strID. Nothing is sent for a null general, so mSoldiers
        /// stays null.
        /// </summary>
        private void RequestSoldierInfo(General general)
        {
            if (general == null)
            {
                return;
            }
            VarStore vsCallBack = VarStore.CreateVarStore();
            vsCallBack.AddInt((int)Service.HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_REQUEST_SOLDIER_TYPE);
            vsCallBack.AddString(general.strUID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, vsCallBack);

        }
    }
}
