/*
 * Detail popup for a single assistant skill. OnStart finds the icon, labels and two buttons under
 * the panel root. OnShow reads an AssistSkillItemData from slot 0 of the VarStore and fills the
 * panel from the DAJSkillSer XML table. It shows current and next-level text, or only the current
 * text when the skill is at its job's max level. The panel does not hide itself: both buttons only
 * dispatch AssistEvent.OnAssistSkillInfoPanelClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Xml;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.View;
using Civilization.Launch.Event;
using static Civilization.GameLogic.Define.HeroAssistDef;
namespace Civilization.GameLogic.UI
{ 
public class AssistSkillInfoPanel : IPanel
    {
        private CRawImage mSkillIcon;
  
        private CText mTypeTxt;

        private CText mSkillName;
        private CText mSkillLevel;

        private CText mCurrentLvTip;
        private CText mNextLvTip;

        private CText mCurrentDesc;
        private CText mNextDesc;

       
        private Button mOkBtn;
        private Button mCloseBtn;
   
       private AssistSkillItemData mSkillData;      

    public AssistSkillInfoPanel() : base("AssistSkillInfoPanel", true)
    {

    }

    public override void OnStart()
    {
        
        base.OnStart();
        mSkillIcon = GetChild<CRawImage>("Desc/skillIcon");
        mTypeTxt = GetChild<CText>("Desc/Type");
        mSkillName = GetChild<CText>("Desc/skillName");
        mSkillLevel = GetChild<CText>("Desc/Level");
        mCurrentLvTip = GetChild<CText>("Desc/CurrentLvTip");
        mNextLvTip = GetChild<CText>("Desc/NextLvTip");
        mCurrentDesc = GetChild<CText>("Desc/CurrentSkillDesc");
        mNextDesc = GetChild<CText>("Desc/NextSkillDesc");

        mOkBtn = GetChild<Button>("BtnOk");
        // OK and close share one handler, so both buttons raise the same close event.
        mOkBtn.onClick.AddListener(this.OnClickBtnCloseHandler);

        mCloseBtn = GetChild<Button>("btnClose");
        mCloseBtn.onClick.AddListener(this.OnClickBtnCloseHandler);
    }

    public override void OnShow(VarStore varStore)
    {
        base.OnShow(varStore);
        // Slot 0 must hold an AssistSkillItemData, as AssistSkillItem.OnShowPropDetail puts there.
        // Any other value leaves every widget unchanged from the previous show.
        mSkillData = varStore.GetObject(0) as AssistSkillItemData;
        if (mSkillData != null)
        {
            DAJSkillSer dajSer = API.Serial.GetXmlSerializer<DAJSkillSer>();
            if (dajSer != null){             
                if (mSkillLevel != null)
                {
                    // The level line gets two arguments, the current level and the job's max
                    // level, for example 3 and 5.
                    mSkillLevel.text = API.Text.GetUIString("HeroTalentTree015", mSkillData.level.ToString(), dajSer.GetMaxLevel(mSkillData.ajJob).ToString());
                }
                DAJSkillInfo skillInfor = dajSer.Get(mSkillData.skillId.ToString(), mSkillData.ajJob);
                if (skillInfor != null){                            
                    if (mSkillName != null)
                    {
                        // Name and level text are joined with no separator, while AssistSkillItem
                        // puts a space between them.
                        mSkillName.text = API.StringHelper.StringBuilder(API.Text.GetNameString(skillInfor.Name), API.Text.GetUIString("HeroCardInfoPanel_Level", mSkillData.level.ToString()));
                    }

                    if (mTypeTxt != null)
                    {
                        // The type label key is "UI_AJSkillType_02" with the job's enum int
                        // appended, so job value 1 gives "UI_AJSkillType_021".
                        mTypeTxt.text = API.Text.GetUIString(API.StringHelper.StringBuilder("UI_AJSkillType_02", ((int)mSkillData.ajJob)));
                    }
                    API.UITools.SetAJSkillImage(mSkillIcon, skillInfor.Icon, false);
                    // Only exact equality with the max level counts as maxed; any other level
                    // takes the else branch and shows a next-level entry.
                    if (mSkillData.level == dajSer.GetMaxLevel(mSkillData.ajJob))
                    {
                        if (mNextDesc != null){
                            // At max level the next-level description and tip are hidden, and the
                            // current tip switches to a fixed key with no level argument.
                            mNextDesc.gameObject.SetActive(false);
                        }
                        if (mNextLvTip != null){
                            mNextLvTip.gameObject.SetActive(false);
                        }
                        if (mCurrentLvTip != null)
                        {
                            mCurrentLvTip.text = API.Text.GetUIString("UI_AJSkillInfo_05");
                        }
                    }
                    else{
                        if (mNextDesc != null){
                            // Reactivating restores the widget if an earlier OnShow at max level
                            // hid it.
                            mNextDesc.gameObject.SetActive(true);
                            // Per-level descriptions are keyed by the skill's Desc base, then "_",
                            // then a level, so at level 3 this shows Desc_4 and the current line
                            // below shows Desc_3.
                            mNextDesc.text = API.Text.GetUIString(API.StringHelper.StringBuilder(skillInfor.Desc, "_", (mSkillData.level + 1).ToString()));
                        }
                        if (mCurrentLvTip != null)
                        {
                            mCurrentLvTip.text = API.Text.GetUIString("UI_AJSkillInfo_06", mSkillData.level.ToString());
                        }
                        if (mNextLvTip != null){
                            mNextLvTip.gameObject.SetActive(true);
                            mNextLvTip.text = API.Text.GetUIString("UI_AJSkillInfo_07", (mSkillData.level + 1).ToString());
                        }
                    }

                    if (mCurrentDesc != null)
                    {
                        // The current description uses the same key scheme with the current level
                        // and is written in both branches.
                        mCurrentDesc.text = API.Text.GetUIString(API.StringHelper.StringBuilder(skillInfor.Desc, "_", mSkillData.level.ToString()));
                    }
                }
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnDestroy()
    {
        if (mOkBtn != null)
        {
            // Each RemoveListener mirrors one AddListener from OnStart, so both buttons are
            // unbound before base teardown.
            mOkBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
            mOkBtn = null;
        }
        if (mCloseBtn != null)
        {
            mCloseBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
            mCloseBtn = null;
        }
        mSkillData = null;
        base.OnDestroy();
    }
        protected void OnClickBtnCloseHandler()
        {
            // The event carries no payload; listeners learn only that the panel asked to close.
            UIEvent uiEvent = new UIEvent(AssistEvent.OnAssistSkillInfoPanelClose);
            DispatchEvent(uiEvent);
        }
    }
}
