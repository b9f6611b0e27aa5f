/*
 * Shows a hero's skill (name, level, type, target and level description) together with what the
 * next level costs in hero-colour material and in copper or silver, and turns button clicks into
 * UI events for the panel's service. OnStart finds the child widgets and hooks the buttons. OnShow
 * reads a General from slot 0 of the VarStore and calls OnInit, which fills the texts and colours
 * each cost green or red against what the player owns; ShowCost does the currency part.
 * UpdateSkillLevel reruns OnInit when the shown skill levels up and plays the upgrade effect. The
 * level-up click relies on the cost fields set by the last OnInit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Interface;

using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;

using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel holding one General's skill at a time; most state below is overwritten on every OnInit
    /// and read back by the click handlers.
    /// </summary>
    public class HeroSkillUpPanel : IPanel
    {
        /// <summary>
        /// Dispatched by OnClickBtnEvoHandler with a VarStore of hero UID, skill ID as int,
        /// material ID and required material count, in that order.
        /// </summary>
        public const int CLICK_LEVEL_UP = 1001;
        /// <summary>
        /// Dispatched by OnClickBtnGetWayHandler with the int 1 followed by the hero's colour.
        /// </summary>
        public const int GET_WAY = 1002;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
            /// Shares the GET_WAY event number, so listeners can switch on the enum or the constant
            /// alike.
            /// </summary>
            GET_WAY = HeroSkillUpPanel.GET_WAY,
        }

        protected const int MATERIAL_MAX = 10;
        protected CRawImage mskillIcon;
        protected Button mbtnClose;
        private Button mMaskBtn;
        private Button mBtnGetWay;

        protected CText mskillName;
        protected CText mskillDesc;

        protected Button mBtnEvo;
        protected SkillInfo mSkillInfo;

        /// <summary>
        /// Max-level state is decided by exact equality of mLevel and mMaxLevel; mMaxLevel keeps
        /// its previous value, 0 at first, when the upgrade serializer is missing.
        /// </summary>
        private int mLevel;
        private int mMaxLevel;

        private General mGeneral;

        private GameObject mConsume;

        private CText mExpendName;
        private CText mExpendNum;
        private CText mExpendTitle;

        private CText mLevelTitle;
        private CText mLevelText;

        private CText mTypeTitle;
        private CText mTypeText;

        private CText mTargetTitle;
        private CText mTargetText;

        private CText mMaxLevelTips;

        /// <summary>
        /// Material ID, required count and owned count are set only when OnInit finds a General,
        /// the upgrade serializer, HeroManager and a material for the hero's colour; otherwise they
        /// keep the values from an earlier OnInit.
        /// </summary>
        private string mMaterialId;
        private int mCount;
        private int mMatCount;

        private CText mTextCost;

        public HeroSkillUpPanel() : base("HeroSkillUpPanel", true) { }

        private EffectWatcher HeroSkillLevelUp;

        public override void OnStart()
        {
            base.OnStart();
            mBtnGetWay = GetChild<Button>("Consume/tips/Btn");
            mBtnGetWay.onClick.AddListener(OnClickBtnGetWayHandler);

            //技能描述
            mskillIcon = GetChild<CRawImage>("desc/skillIcon");
            mskillName = GetChild<CText>("desc/skillName");
            mskillDesc = GetChild<CText>("desc/skillDesc");

            mBtnEvo = GetChild<Button>("Consume/BtnEvo");
            mBtnEvo.onClick.AddListener(OnClickBtnEvoHandler);

            mbtnClose = GetChild<Button>("btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);

            mMaxLevelTips = GetChild<CText>("MaxLevelTips");

            mConsume = GetChild("Consume");
            mExpendTitle = GetChild<CText>("Consume/ExpendTitle");
            mExpendName = GetChild<CText>("Consume/ExpendName");
            mExpendNum = GetChild<CText>("Consume/ExpendNum");

            mLevelTitle = GetChild<CText>("desc/LevelTitle");
            mTypeTitle = GetChild<CText>("desc/TypeTitle");
            mTargetTitle = GetChild<CText>("desc/TargetTitle");

            mLevelText = GetChild<CText>("desc/Level");
            mTypeText = GetChild<CText>("desc/Type");
            mTargetText = GetChild<CText>("desc/Target");

            mTextCost = GetChild<CText>("Consume/CostName");

            // The upgrade effect starts hidden and is only switched on by PlayHeroSkillLevelUp.
            HeroSkillLevelUp = GetChild<EffectWatcher>("Effect_UI_SkillUpgrade");
            HeroSkillLevelUp.gameObject.SetActive(false);
        }

        private void PlayHeroSkillLevelUp() {
            if (HeroSkillLevelUp != null) {
                // Resetting before activating makes the effect start again from the beginning on
                // each level-up, even if it is still active.
                HeroSkillLevelUp.ResetEffect();
                HeroSkillLevelUp.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_SoliderSkillLvlUp");
            }
        }

        /// <summary>
        /// Ignores updates for any other skill, and all updates until OnInit has found a SkillInfo,
        /// because the ID must match the loaded skill.
        /// </summary>
        public void UpdateSkillLevel(string skillId, int level)
        {
            if (mSkillInfo != null && mSkillInfo.ID == skillId)
            {
                mLevel = level;
                mskillName.text = API.Text.GetUIString("HeroCardInfoPanel_SkillName", mSkillInfo.Name, mLevel);
                // OnInit recomputes texts, material and currency costs for the new level, so the
                // panel shows the next upgrade's price.
                OnInit(skillId, level);

                PlayHeroSkillLevelUp();

                // Repeats the max level check from OnInit; OnInit shows the consume block
                // again whenever the skill is below the max level.
                if (mLevel == mMaxLevel)
                {
                    mConsume.SetActive(false);
                    mMaxLevelTips.text = API.Text.GetUIString("HeroSkillUpPanel_MaxLevel");
                }
            }
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);

            // The `as` cast gives null when slot 0 holds something other than a General; then
            // nothing is refreshed and the panel keeps its previous content.
            mGeneral = varStore.GetObject(0) as General;

            if (mGeneral != null)
            {
                //在抽卡界面 隐藏升级按钮
                mBtnEvo.gameObject.SetActive(mGeneral.InGeneralData);
                OnInit(mGeneral.strSkill, mGeneral.skillLevel);
            }

            // The optional second slot names where the card is viewed; recruitment and illustrated
            // views hide the upgrade button even for an owned hero, overriding the setting made
            // just above.
            if (varStore.GetCount() > 1)
            {
                HeroCardPhoto.Type type = (HeroCardPhoto.Type)varStore.GetInt(1);
                if (type == HeroCardPhoto.Type.PUB_RECRUIT || type == HeroCardPhoto.Type.ILLUSTRATED)
                {
                    mBtnEvo.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Fills every text for the given skill and level, then, when a General is set, computes
        /// the material and currency cost of the next upgrade; it is the single refresh path used
        /// by both OnShow and UpdateSkillLevel.
        /// </summary>
        protected void OnInit(string skillId, int level)
        {
            mLevel = level;
            var service = API.Serial.GetSerializer<HeroSkillUpgradeSerializer>();
            if (service != null)
            {
                mMaxLevel = service.MaxLevel;
            }
            mExpendTitle.text = API.Text.GetUIString("HeroSkillUpPanel_Expend");
            mLevelTitle.text = API.Text.GetUIString("HeroSkillUpPanel_LevelTitle");
            mTypeTitle.text = API.Text.GetUIString("HeroSkillUpPanel_TypeTitle");
            mTargetTitle.text = API.Text.GetUIString("HeroSkillUpPanel_TargetTitle");

            // For example, with a max level of 10, level 10 hides the whole consume block and
            // shows the max-level tip, while level 9 shows the block and clears the tip.
            if (mLevel == mMaxLevel)
            {
                mConsume.SetActive(false);
                mMaxLevelTips.text = API.Text.GetUIString("HeroSkillUpPanel_MaxLevel");
            }
            else
            {
                mConsume.SetActive(true);
                mMaxLevelTips.text = string.Empty;
            }

            var skillInfoSerializer = API.Serial.GetSerializer<SkillInfoSerializer>();
            if (skillInfoSerializer != null)
            {
                // mSkillInfo is replaced on every call, becoming null for an unknown ID, which
                // also makes later UpdateSkillLevel calls do nothing.
                mSkillInfo = skillInfoSerializer.GetSkillInfoById(skillId);

                if (mSkillInfo != null)
                {
                    mskillName.text = API.Text.GetUIString("HeroCardInfoPanel_SkillName", mSkillInfo.Name, level);
                    mLevelText.text = mLevel.ToString();
                    mTypeText.text = API.Text.GetUIString(mSkillInfo.TypeDesc);
                    mTargetText.text = API.Text.GetUIString(mSkillInfo.TargetDesc);
                    API.UITools.SetSkillImage(mskillIcon, mSkillInfo.TextureName);

                    mskillDesc.text = API.UITools.GetSkillLevelDesc(mSkillInfo, mLevel);
                }
                else
                {
                    LogHelper.LogWarning("HeroSkillUpPanel::OnInit skillId = ", skillId, " not found in skillInfo.xml ");
                }
            }

            // Costs are tied to the hero, so without a General the cost fields and the upgrade
            // button keep their previous state.
            if (mGeneral != null)
            {
                var heroSkillUpgrade = API.Serial.GetSerializer<HeroSkillUpgradeSerializer>();
                if (HeroManager.Instance != null && heroSkillUpgrade != null)
                {
                    // The upgrade material is chosen by the hero's colour, not by the skill.
                    var heroInfo = HeroManager.Instance.GetSkillUpMatByColor(mGeneral.nColor);
                    
                    mCount = heroSkillUpgrade.GetHeroSkillUpCount(level);
                    if (heroInfo != null)
                    {
                        mMatCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(heroInfo.ID);
                        mMaterialId = heroInfo.ID;
                        // Example: owning 5 of a required 8 colours the count red; owning 8 or
                        // more colours it green.
                        if (mMatCount >= mCount)
                        {
                            mExpendNum.color = Color.green;
                        }
                        else
                        {
                            mExpendNum.color = Color.red;
                        }

                        mExpendName.text = API.Text.GetUIString("UICombination",
                            API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_" , heroInfo.CharacterSuitID)),
                            string.Empty);

                        mExpendNum.text = API.Text.GetUIString("HeroSkillUpPanel_ExpendValue", API.Tools.CurrencyToString(mMatCount), API.Tools.CurrencyToString(mCount));
                    }           
                }

                // Runs even when no material was found, so the currency cost is still refreshed.
                ShowCost(level);
            }
        }

        /// <summary>
        /// Looks up the upgrade row for the current level, finds its money cost for the hero's
        /// colour, compares it with the player's copper or silver, and sets the upgrade button's
        /// interactable state and the cost text.
        /// </summary>
        private void ShowCost(int level) {
            var heroMoney = API.Serial.GetSerializer<HeroMoneySerializer>();
            var heroSkillUpgrade = API.Serial.GetSerializer<HeroSkillUpgradeSerializer>();
            if (heroSkillUpgrade != null && heroMoney != null) {
                var skillInfo = heroSkillUpgrade.GetHeroSkillUp(level);

                if (skillInfo != null) {
                    var money = heroMoney.GetHeroMoney(skillInfo.ConsumeMoneyID, mGeneral.nColor);

                    if (money != null) {
                        /// 0x01 铜钱
                        /// 0x02 银币
                        /// 0x03 元宝 暂不支持    
                        long curValue = 0;
                        // curValue stays 0 when CapitalService is not running or the money type is
                        // neither 1 nor 2, so any positive cost then disables the button.
                        if (API.DataService.StateRunning<CapitalService>()) {
                            var capitalService = API.DataService.Get<CapitalService>();
                            if (capitalService != null) {
                                if (money.ItemName == 1) {
                                    curValue = capitalService.Copprer;
                                }
                                else if (money.ItemName == 2) {
                                    curValue = capitalService.Silver;
                                }
                            }
                        }

                        // Equality is enough: a cost of 500 with 500 owned enables the button and
                        // shows green.
                        if (money.ItemVaule <= curValue) {
                            mBtnEvo.interactable = true;
                            mTextCost.color = Color.green;
                        }
                        else {
                            mBtnEvo.interactable = false;
                            mTextCost.color = Color.red;
                        }
                        // The text puts the cost first and the owned amount second, e.g.
                        // "500/320".
                        mTextCost.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(money.ItemVaule), "/", API.Tools.CurrencyToString(curValue));
                    }
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Each button's listener is removed and its field nulled, so a second call skips those
        /// steps.
        /// </summary>
        public override void OnDestroy()
        {
            if(mBtnEvo != null)
            {
                mBtnEvo.onClick.RemoveListener(OnClickBtnEvoHandler);
                mBtnEvo = null;
            }

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }
            if (mBtnGetWay != null) {
                mBtnGetWay.onClick.RemoveListener(OnClickBtnGetWayHandler);
                mBtnGetWay = null;
            }
            base.OnDestroy();
        }

        protected virtual void OnClickBtnEvoHandler()
        {
            // Only materials are checked here; the currency requirement is enforced by ShowCost
            // making the button non-interactable.
            if (mMatCount >= mCount)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddString(mGeneral.strUID);
                // A skill ID that does not parse as an int is sent as 0.
                var.AddInt(API.StringHelper.IntParse(mSkillInfo.ID, 0));
                var.AddString(mMaterialId);
                var.AddInt(mCount);
                DispatchEvent(new UIEvent(CLICK_LEVEL_UP, var));
            }
            else
            {
                // When short of material, a system text is shown and no event is sent.
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroSkillUpPanel_LackMat"), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }
        }

        protected void OnClickBtnCloseHandler()
        {
            // Both the close button and the background mask route here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickBtnGetWayHandler() {
            if (mGeneral != null) {
                var varStore = VarStore.CreateVarStore();
                varStore.AddInt(1);//MallProductInfo.ChestCount.tagType--1英雄碎片
                varStore.AddInt(mGeneral.nColor);
                DispatchEvent(new UIEvent(GET_WAY, varStore));
            }
        }
    }
}
