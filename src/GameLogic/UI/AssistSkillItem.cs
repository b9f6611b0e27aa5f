/*
 * Reusable skill slot that draws an assistant skill's icon, name and level from an
 * AssistSkillItemData. AssistSkillItemCell attaches it at runtime with AddComponent and calls
 * Init. Init finds the children by name, and SetData looks skill details up in the DAJSkillSer XML
 * table by skill id and job. Tapping the icon runs a caller-supplied action. With no action
 * supplied, it opens AssistSkillInfoPanelService with the current data, which AssistSkillInfoPanel
 * reads back from slot 0.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.GameLogic.View.Item;
using Civilization.GameLogic.View;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class AssistSkillItem : MonoBehaviour
    {
        /// <summary>
        /// 技能图片Box
        /// </summary>
        private CRawImage mSkillIcon;

        /// <summary>
        /// 技能名称
        /// </summary>
        private CText mSkillName;
        /// <summary>
        /// 技能等级
        /// </summary>
        private CText mSkillLevel;
        /// <summary>
        /// 按钮
        /// </summary>
        private CPressButton mBtn;
   
        private AssistSkillItemData mskillData;

        /// <summary>
        /// Init must run before SetData, because SetData writes to the widgets found here. A
        /// callback passed here replaces the default detail-popup behaviour instead of adding to
        /// it.
        /// </summary>
        public void Init(UnityAction call = null)
        {

            mSkillIcon = API.UITools.GetChild<CRawImage>("skillIcon", this.gameObject);

            mSkillName = API.UITools.GetChild<CText>("Name", this.gameObject);

            mSkillLevel = API.UITools.GetChild<CText>("Level", this.gameObject);

            // The button sits on the same child as the icon, so the icon itself is the tap target.
            mBtn = API.UITools.GetChild<CPressButton>("skillIcon", this.gameObject);

            if (mBtn != null)
            {
                if (call != null)
                {
                    mBtn.onClick.AddListener(call);
                }
                else{
                    mBtn.onClick.AddListener(this.OnShowPropDetail);
                }              
            }

        }

        /// <summary>
        /// 设置技能信息
        /// </summary>
        /// <param name="skillData"></param>
        public void SetData(AssistSkillItemData skillData)
        {
            // The data is stored before the null check, so a later tap sends the latest value,
            // even a null one.
            mskillData = skillData;
            if (mskillData == null)
            {
                return;
            }

            if (mSkillLevel != null)
            {
                // The level label is filled even when the skill lookup below fails.
                mSkillLevel.text = API.Text.GetUIString("HeroCardInfoPanel_Level", skillData.level.ToString());
            }      
            DAJSkillSer dajSer = API.Serial.GetXmlSerializer<DAJSkillSer>();
            if (dajSer != null)
            {
                // The lookup uses the skill id as a string together with the job type. A missing
                // entry leaves the previous icon and name in place.
                DAJSkillInfo skillInfor = dajSer.Get(skillData.skillId.ToString(), skillData.ajJob);
                if (skillInfor != null)
                {                  
                    API.UITools.SetAJSkillImage(mSkillIcon, skillInfor.Icon);
                    if (mSkillName != null)
                    {
                        // The name label ends with the same level text as the level label,
                        // separated by a space.
                        mSkillName.text = API.StringHelper.StringBuilder(API.Text.GetNameString(skillInfor.Name), " ", API.Text.GetUIString("HeroCardInfoPanel_Level", skillData.level.ToString()));
                    }
                  
                }                
            }
        }

        public void Destroy()
        {
            if (mBtn != null)
            {
                // This removes every click listener, including a callback passed to Init.
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
            }
            mSkillIcon = null;
            mSkillName = null;
            mskillData = null;
        }

        /// <summary>
        /// 点击当前技能
        /// </summary>
        private void OnShowPropDetail()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The detail panel reads this object from slot 0, so it must be the first value added.
            varStore.AddObject(mskillData);

            API.UIService.Open<AssistSkillInfoPanelService>(varStore);

        }
    }
    

}
