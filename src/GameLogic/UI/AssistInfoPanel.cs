/*
 * Shows one hero's assist-job details: job name and tip, assist level, an experience bar or a
 * level-cap message, the assist skill list, the policy value with its bonus split out, and the
 * portrait. OnShow reads a show type and a General from the VarStore, then, by type, an optional
 * talent bonus dictionary or the ID of a skill to highlight, and calls OnUpdateUI with the
 * matching highlight arguments. From here the player can open the talent bonus detail panel, or
 * confirm a message box that opens AssistLearnPanelService for this hero and then closes this
 * panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AssistInfoPanel : IPanel
    {
        /// <summary>
        /// Dispatched at the end of every OnShow, whatever the show type.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1000;               /// <summary> 界面显示后触发</summary>

        /// <summary> 关闭按钮</summary>
        private Button mBtnClose;
        /// <summary> 眼皮背景关闭</summary>
        private Button mBtnBg;
        /// <summary> 技能滚动条 </summary>
        private LoopVerticalScrollRect mSkillScroll;
        /// <summary> 职业 </summary>
        private CText mProfessionTxt;
        /// <summary> 经验进度条</summary>
        private Slider mLvSlider;
        /// <summary> 当前等级</summary>
        private CText mLevelTxt;
        /// <summary> 等级上限提示</summary>
        private CText mMaxLvTips;
        /// <summary> 任职职业提示</summary>
        private CText mJobTips;
        /// <summary> 经验文本</summary>
        private CText mExpTxt;
        /// <summary> 忠贞</summary>
        private CText mPolicyValue;
        /// <summary> 属性详情 </summary>
        private CButton mShowPropDetailBtn;
        /// <summary> 替换 </summary>
        private CButton mBtnTurn;
        /// <summary> 头像 </summary>
        private CPhotoImage mHeroPhoto;
        /// <summary> 常驻天赋属性加成 </summary>
        private Dictionary<string, float> mTalentProps;

        /// <summary>
        /// Set by OnShow; OnUpdateUI does nothing while it is null, and OnClickOK passes it to the
        /// learn panel.
        /// </summary>
        private General mGeneral;

        public AssistInfoPanel()
            : base("AssistInfoPanel", true)
        {

        }
        public override void OnStart()
        {
            mBtnClose = this.GetChild<Button>("Area/G/Top/Close");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);
            mBtnBg = this.GetChild<Button>("Mask");
            // Clicking the background mask closes the panel the same way the close button does.
            mBtnBg.onClick.AddListener(OnClickCloseHandler);

            mSkillScroll = this.GetChild<LoopVerticalScrollRect>("Area/G/Mid/SkillScroll");
            mSkillScroll.SetCellClass<AssistSkillItemCell>();
            mShowPropDetailBtn = this.GetChild<CButton>("Area/G/Mid/Parent/Policy/btnShow");
            mShowPropDetailBtn.onClick.AddListener(OnClickShowPropDetail);
            mProfessionTxt = this.GetChild<CText>("Area/G/Mid/Parent/Profession/Profession");
            mLvSlider = this.GetChild<Slider>("Area/G/Mid/Parent/Profession/LevelSlider");
            mMaxLvTips = this.GetChild<CText>("Area/G/Mid/Parent/Profession/MaxLevlTips");
            mJobTips = this.GetChild<CText>("Area/G/Bottom/Tips");
            mLevelTxt = this.GetChild<CText>("Area/G/Mid/Parent/Profession/Level");
            mExpTxt = this.GetChild<CText>("Area/G/Mid/Parent/Profession/LevelSlider/Exp");
            mPolicyValue = this.GetChild<CText>("Area/G/Mid/Parent/Policy/Value");
            mHeroPhoto = this.GetChild<CPhotoImage>("Area/G/Mid/Head/HeadBg/HeroHead");
            mBtnTurn = this.GetChild<CButton>("Area/G/Bottom/BtnTurn");
            mBtnTurn.onClick.AddListener(OnClickTurn);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            int pos = 0;
            // pos advances by one per read, so the layout is show type, then General, then an
            // optional third item whose meaning depends on the show type.
            AssistInfoPanelService.ShowType showType = (AssistInfoPanelService.ShowType)varStore.GetInt(pos++);
            switch (showType)
            {
                case AssistInfoPanelService.ShowType.Info:
                    mGeneral = varStore.GetObject(pos++) as General;
                    // The dictionary is optional; when absent, mTalentProps keeps its previous
                    // value, and the detail button does nothing while that value is null.
                    if (varStore.GetCount() > pos)
                    {//属性加成
                        mTalentProps = varStore.GetObject(pos++) as Dictionary<string, float>;
                    }
                    OnUpdateUI();
                    break;
                case AssistInfoPanelService.ShowType.ShowUpgradeEffect:
                    mGeneral = varStore.GetObject(pos++) as General;
                    // Without a skill ID the UI is not refreshed at all for this show type, though
                    // the hero is still replaced.
                    if (varStore.GetCount() > pos)
                    {
                        int effectAjSkillId = varStore.GetInt(pos++);
                        OnUpdateUI(effectAjSkillId, false);
                    }
                    break;
                case AssistInfoPanelService.ShowType.ShowSelJobEffect:
                    mGeneral = varStore.GetObject(pos++) as General;
                    if (varStore.GetCount() > pos)
                    {//属性加成
                        mTalentProps = varStore.GetObject(pos++) as Dictionary<string, float>;
                    }
                    // -1 picks no single skill, but showAllEffect set to true marks every skill
                    // with the effect anyway.
                    OnUpdateUI(-1, true);
                    break;
            }
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
        }

        /// <summary>
        /// effectAjSkillId marks only the skill with that ID, showAllEffect marks all skills, and
        /// the defaults mark none.
        /// </summary>
        public void OnUpdateUI(int effectAjSkillId = -1, bool showAllEffect = false)
        {
            HeroAssistDataService service = API.DataService.Get<HeroAssistDataService>();//辅助技能数据
            if (mGeneral == null || service == null)
                return;

            // Job types other than these three leave the job name and tip texts as they were.
            switch (mGeneral.AssistJob)
            {
                case HeroAssistDef.AssistJobType.AJT_OFFICER:
                    mProfessionTxt.text = API.Text.GetNameString("AJT_OFFICER");
                    mJobTips.text = API.Text.GetUIString("UI_HeroGP_03");
                    break;
                case HeroAssistDef.AssistJobType.AJT_MERCHANT:
                    mProfessionTxt.text = API.Text.GetNameString("AJT_MERCHANT");
                    mJobTips.text = API.Text.GetUIString("UI_HeroGP_06");
                    break;
                case HeroAssistDef.AssistJobType.AJT_EXPLORER:
                    mProfessionTxt.text = API.Text.GetNameString("AJT_EXPLORER");
                    mJobTips.text = API.Text.GetUIString("AJT_EXPLORER_Desc");
                    break;
            }
            //经验,等级
            DHeroOfficerExpSer ajExpInfoSer = API.Serial.GetXmlSerializer<DHeroOfficerExpSer>(string.Empty);
            DHeroOfficerExpInfo expInfo = ajExpInfoSer.GetData();
            if (expInfo != null && expInfo.MaxExpInfoArr != null)
            {
                int currLv = mGeneral.AJLevel;
                // Levels above the table length skip the whole experience block, leaving the bar,
                // texts and tips as they were.
                if (currLv <= expInfo.MaxExpInfoArr.Length)
                {
                    int maxExp = 0;
                    // At or past the last index the last entry is the target; otherwise the entry
                    // one past the level is used. With 10 entries, level 4 uses entry 5, while
                    // levels 9 and 10 both use entry 9.
                    if (currLv >= expInfo.MaxExpInfoArr.Length - 1)
                    {
                        maxExp = expInfo.MaxExpInfoArr[expInfo.MaxExpInfoArr.Length - 1].MaxExp;
                    }
                    else
                    {//当前经验经验值是上一个等级的经验值
                        maxExp = expInfo.MaxExpInfoArr[currLv + 1].MaxExp;
                    }
                    long exp = mGeneral.AJExp;
                    // The bar fill is a 0 to 1 fraction, so 150 experience against a target of 300
                    // gives 0.5.
                    float percentage = ((float)exp / (float)maxExp);
                    mExpTxt.text = API.Text.GetUIString("UIRecruit008", exp, maxExp);
                    mLvSlider.value = percentage;
                    mLevelTxt.text = API.Text.GetUIString("UILevelUp", currLv);

                    //获取当前玩家等级的允许升级到的副职最大等级
                    int playerToOfficeLv = expInfo.GetOfficeLvMaxByPlayerLv(API.Role.Level);
                    // The level-cap tip takes priority over the player-level tip. The slider is
                    // shown and the tip hidden first, and either branch below swaps them.
                    mLvSlider.gameObject.SetActive(true);
                    mMaxLvTips.gameObject.SetActive(false);
                    // Once the level limit is reached, the bar is replaced by the limit message
                    // whatever the experience.
                    if (expInfo.IsOfficeLvLimit(currLv))
                    {//等级达到上限
                        mLvSlider.gameObject.SetActive(false);
                        mMaxLvTips.gameObject.SetActive(true);
                        mMaxLvTips.text = API.Text.GetUIString("UI_LV_Limit");
                    }
                    //任命官员界面不会显示,企业，探员等界面相关
                    else if (currLv < expInfo.MaxExpInfoArr.Length - 1
                        && currLv >= playerToOfficeLv && exp >= maxExp)
                    {
                        mLvSlider.gameObject.SetActive(false);
                        mMaxLvTips.gameObject.SetActive(true);
                        mMaxLvTips.text = API.Text.GetUIString("UI_HeroGP_05", expInfo.UnlockOfficeLvNeedPlayerLv(currLv + 1));
                    }
                }
            }

            List<AssistSkillRecordInfo> ajInfo = service.GetAssistSkillData(mGeneral.objIndex);
            List<AssistSkillItemData> assistSkillItemDatas = new List<AssistSkillItemData>();
            if (ajInfo != null)
            {
                for (int i = 0; i < ajInfo.Count; i++)
                {
                    // A skill is marked with the effect when its ID is the one requested or when
                    // all effects were requested.
                    assistSkillItemDatas.Add(new AssistSkillItemData(ajInfo[i].skillId, ajInfo[i].level, mGeneral.AssistJob,
                        ajInfo[i].skillId == effectAjSkillId || showAllEffect));

                }
            }
            // Cleared before refilling so skills from a previously shown hero do not remain.
            mSkillScroll.ClearCells(false);
            mSkillScroll.SetObjectsToFill(new System.Collections.ArrayList(assistSkillItemDatas));

            float military = 0;
            float polity = 0;
            float prowess = 0;
            float policy = 0;
            // GetAddProp fills the four bonus amounts through ref; only the policy bonus is shown
            // here.
            HeroManager.Instance.GetAddProp(mGeneral, ref military, ref polity, ref prowess, ref policy);
            if (policy > 0)
            {
                // With a bonus, the total is split into rounded-up base and bonus: a policy of
                // 57.5 with a bonus of 7.5 shows "50+8".
                mPolicyValue.text = API.StringHelper.StringBuilder(Mathf.CeilToInt(mGeneral.Policy - policy), "+", Mathf.CeilToInt(policy));
            }
            else
            {
                mPolicyValue.text = Mathf.CeilToInt(mGeneral.Policy).ToString();
            }
            mHeroPhoto.SetTexture(API.UITools.GetHeroPath(mGeneral.strID), null);
        }

        /// <summary> 显示天赋属性加成面板 </summary>
        void OnClickShowPropDetail()
        {
            // Without a talent bonus dictionary from OnShow the button has no effect.
            if (mTalentProps == null)
                return;

            VarStore paramVarStore = VarStore.CreateVarStore();
            paramVarStore.AddObject(mGeneral);
            // The detail panel receives the hero, the talent detail type, then the dictionary, in
            // that order.
            paramVarStore.AddInt((int)HeroPropDetailService.PropDetailType.TypeTalent);
            paramVarStore.AddObject(mTalentProps);

            // An already running detail panel is updated in place instead of opened again.
            if (API.UIService.StateRunning<HeroPropDetailService>())
            {
                API.UIService.Get<HeroPropDetailService>().UpdateUI(paramVarStore);
            }
            else
            {
                API.UIService.Open<HeroPropDetailService>(paramVarStore);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {//回收代码
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mBtnBg != null)
            {
                mBtnBg.onClick.RemoveListener(OnClickCloseHandler);
                mBtnBg = null;
            }

            if (mShowPropDetailBtn != null)
            {
                mShowPropDetailBtn.onClick.RemoveListener(OnClickShowPropDetail);
                mShowPropDetailBtn = null;
            }

            if (mSkillScroll != null)
            {//回收代码
                mSkillScroll.ClearCells(false);
                mSkillScroll.RemoveEventListeners();
                mSkillScroll = null;
            }
            if (mBtnTurn != null)
            {
                mBtnTurn.onClick.RemoveListener(OnClickTurn);
                mBtnTurn = null;
            }
            // References are dropped so a later show does not reuse this hero or bonus.
            mTalentProps = null;
            mGeneral = null;
            base.OnDestroy();
        }
        void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(UIEventType.UserClose));
        }
        void OnClickTurn()
        {
            // Only OK has a callback; cancelling just closes the message box.
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_HeroGP_08"), MessageBoxType.OK_CANCEL, new MessagePanel.MsgOkCallBack(OnClickOK), null, null, null, API.Text.GetUIString("UI_HeroGP_07"));
        }
        void OnClickOK(VarStore var)
        {
            VarStore varstore = VarStore.CreateVarStore();
            // The learn panel is opened on the normal office tab with this hero, then this panel
            // asks to close.
            varstore.AddInt((int)HeroAssistDef.AssistTabType.NormalOffice);
            varstore.AddObject(mGeneral);
            API.UIService.Open<AssistLearnPanelService>(varstore);
            OnClickCloseHandler();
        }
    }
}
