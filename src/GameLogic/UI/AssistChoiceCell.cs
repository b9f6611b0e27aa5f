/*
 * Renders one row of the officer-choice list. It fills the hero's portrait, name, assist level and
 * rounded-up policy, fills a nested horizontal scroll with that hero's assist skills, and sets the
 * action button's caption and enabled state from the hero's office and summon state. Clicking the
 * button packs the hero into a VarStore and dispatches the fire or hire event, which
 * AssistChoicePanel catches on its list scroll. Init must run before SetData, because SetData
 * writes to the widgets Init looks up.
 */
using System.Collections.Generic;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Core.Event;
using UnityEngine;
using Civilization.Launch.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 选择副职界面cell
    /// </summary>
    public class AssistChoiceCell : ScrollCellBase
    {
        private CPhotoImage mHeroPhoto;
        private CText mHeroName;
        private CText mHeroAssistLv;
        private CText mHeroPolicy;
        private CText mBtnFunText;
        private CButton mBtnFun;
        private GameObject mMask;
        private LoopHorizontalScrollRect mAssistSkillScroll;
        /// <summary>
        /// Set by SetData and read by OnClickFun to know which hero the button acts for and whether
        /// that hero holds an office.
        /// </summary>
        private AssistChoiceCellData mData;

        public override void Init()
        {
            mHeroPhoto = GetChild<CPhotoImage>("Head/HeadBg/HeroHead");
            mHeroName = GetChild<CText>("Name/Text");
            mHeroAssistLv = GetChild<CText>("Level");
            mHeroPolicy = GetChild<CText>("Policy");
            mBtnFunText = GetChild<CText>("BtnFun/Text");
            mBtnFun = GetChild<CButton>("BtnFun");
            mBtnFun.onClick.AddListener(OnClickFun);
            mMask = GetChild("Mask");
            mAssistSkillScroll = GetChild<LoopHorizontalScrollRect>("SkillScroll");
            // Each skill entry in the nested scroll is built as an AssistSkillItemCell from the
            // AssistSkillItemData objects SetData supplies.
            mAssistSkillScroll.SetCellClass<AssistSkillItemCell>();
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            HeroAssistDataService service = API.DataService.Get<HeroAssistDataService>();//辅助技能数据
            mData = value as AssistChoiceCellData;
            // Returns before touching any widget if the value is not AssistChoiceCellData or the
            // skill service is missing, so the row keeps whatever it showed before.
            if (mData == null || service == null)
                return;

            // The displayed name is looked up from "HeroSuit_" joined with the hero's suit ID.
            string prefix = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mData.General.nCharacterSuitID));
            string jobName = API.Text.GetNameString(mData.General.AssistJob.ToString());
            mHeroName.text = API.StringHelper.StringBuilder(prefix);
            mHeroAssistLv.text = API.Text.GetUIString("HeroCardInfoPanel_SkillLevel", mData.General.AJLevel.ToString());

            // Rounded up, so a policy of 12.1 shows as 13.
            mHeroPolicy.text =  Mathf.CeilToInt(mData.General.Policy).ToString();
            mHeroPhoto.SetTexture(API.UITools.GetHeroPath(mData.General.strID), null);

            //技能赋值
            List<AssistSkillItemData> assistSkillItemDatas = new List<AssistSkillItemData>();
            // A null skill list leaves the nested scroll filled with an empty list.
            List<AssistSkillRecordInfo> ajInfos = service.GetAssistSkillData(mData.General.objIndex);
            if (ajInfos != null)
            {
                for (int i = 0; i < ajInfos.Count; i++)
                {
                    // The last argument is false, so no skill in this row is drawn with the
                    // highlight effect that AssistInfoPanel can request.
                    assistSkillItemDatas.Add(new AssistSkillItemData(ajInfos[i].skillId, ajInfos[i].level, mData.General.AssistJob, false));
                }
            }
            // Clearing first drops the cells of whatever data this row showed before it is
            // refilled.
            mAssistSkillScroll.ClearCells(false);
            mAssistSkillScroll.SetObjectsToFill(new System.Collections.ArrayList(assistSkillItemDatas));
            mAssistSkillScroll.RefreshCells();

            // Order matters: a hero already in the office being chosen gets the enabled button
            // even if it is also in a team or in office. In every branch the button is shown and
            // the mask hidden; only the caption and interactable change.
            if (mData.ChoiceOfficerType == mData.General.CurOfficer)
            {
                mBtnFunText.text = API.Text.GetUIString("UI_HeroGPChoice03");
                mBtnFun.gameObject.SetActive(true);
                mBtnFun.interactable = true;
                mMask.SetActive(false);
            }
            else if (mData.General.SumState == HeroAssistDef.SumState.SS_TEAM)
            {
                mBtnFunText.text = API.Text.GetUIString("UIFormation3");
                mBtnFun.gameObject.SetActive(true);
                mBtnFun.interactable = false;
                mMask.SetActive(false);
            }
            else if (mData.General.SumState == HeroAssistDef.SumState.SS_TAKEOFFICE)
            {
                mBtnFunText.text = API.Text.GetUIString("GeneralSumStatus2");
                mBtnFun.gameObject.SetActive(true);
                mBtnFun.interactable = false;
                mMask.SetActive(false);
            }
            else
            {
                mBtnFunText.text = API.Text.GetUIString("UI_HeroGPChoice02");
                mBtnFun.gameObject.SetActive(true);
                // For a free hero the button is enabled only when the panel was not opened as the
                // taking-office window.
                mBtnFun.interactable = !mData.isTakingOffice;
                mMask.SetActive(false);
            }
        }

        void OnClickFun()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mData.General);
            // Any office other than OT_NONE raises the fire event, not only the office this panel
            // is choosing; heroes with no office raise hire.
            if (mData.General.CurOfficer != HeroAssistDef.OfficerType.OT_NONE)
            {//任命中时
                DispatchEvent(new UIEvent(AssistChoicePanel.ON_CLICK_FIRE, vs));
            }
            else
            {//未任命时
                DispatchEvent(new UIEvent(AssistChoicePanel.ON_CLICK_HIRE, vs));
            }
        }

        public override void Destroy()
        {
            mData = null;
            if (mBtnFun != null)
            {
                // Detached before base.Destroy so the button no longer calls back into this cell.
                mBtnFun.onClick.RemoveListener(OnClickFun);
                mBtnFun = null;
            }
            base.Destroy();
        }
    }
}
