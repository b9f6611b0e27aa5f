/*
 * Scroll-list cell for assistant skills that hands drawing to an AssistSkillItem component it adds
 * to its own GameObject. Init hides the level-up effect and creates that item once. SetData
 * forwards each AssistSkillItemData to the item. When the data's showEffect flag is set, SetData
 * also restarts the effect and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.View.Item;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.View;

namespace Civilization.GameLogic.UI
{
    public class AssistSkillItemCell : ScrollCellBase
    {
        /// <summary>
        /// 技能Item
        /// </summary>
        private AssistSkillItem mAssistSkillItem;
        /// <summary>
        /// 数据 
        /// </summary>
        private AssistSkillItemData mCellData;

        private EffectWatcher effectWatcher;

        public override void Init()
        {
            effectWatcher = GetChild<EffectWatcher>("Effect");
            if (effectWatcher != null) 
            {
                // The effect starts hidden, so it appears only after PlayEffect.
                effectWatcher.gameObject.SetActive(false);
            }
            // Z is reset to 0 while x and y are kept.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,0);
            mAssistSkillItem = gameObject.AddComponent<AssistSkillItem>();
            // No callback is passed, so tapping the icon opens the skill detail panel.
            mAssistSkillItem.Init();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            mCellData = value as AssistSkillItemData;
            // A value of another type, or a missing item, leaves the previous display as it was.
            if (mCellData == null || mAssistSkillItem == null)
            {
                return;
            }
            mAssistSkillItem.SetData(mCellData);

            if (mCellData.showEffect)
            {
                PlayEffect();
            }
        }

        public override void Destroy()
        {
            if (mAssistSkillItem != null)
            {
                mAssistSkillItem.Destroy();
                mAssistSkillItem = null;
            }
            mCellData = null;          
            base.Destroy();
        }
        public void PlayEffect()
        {
            if (effectWatcher != null)
            {
                // ResetEffect runs before the object is shown again. The sound plays only when the
                // effect object exists.
                effectWatcher.ResetEffect();
                effectWatcher.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_SoliderLvlUp");
            }
        }

    }
}
