/*
 * Scroll-list cell for choosing a formation. SetData takes a HeroFormationCellClass, labels the
 * button with the formation's name, and plays a highlight effect when the data asks for it. A
 * click bubbles event 1001 with the DFormationInfo in slot 0. Init adds the click listener and
 * Destroy removes it.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.EventSystems;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 布阵-武将兵书选择-Cell
    /// </summary>
    public class HeroCardInfoCell : ScrollCellBase
    {
        public const int HeroCardInfoCell_Selected = 1001;

        Button mButton;
        CText mText;
        HeroFormationCellClass mData;
        EffectWatcher mEffectWatcher;
        public HeroCardInfoCell()
        {

        }

        public override void Init()
        {
            mButton = GetChild<Button>("Btn");
            mText = GetChild<CText>("Btn/Text");
            mButton.onClick.AddListener(OnClickButtonHandler);
            mEffectWatcher = GetChild<EffectWatcher>("Effect");
            if (mEffectWatcher != null)
            {
                // The effect starts hidden, and only PlayEffect makes it visible.
                mEffectWatcher.gameObject.SetActive(false);
            }
        }

        public void PlayEffect()
        {
            if (mEffectWatcher != null)
            {
                // ResetEffect runs before the object is shown, and the sound plays only when the
                // effect exists.
                mEffectWatcher.ResetEffect();
                mEffectWatcher.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_SoliderLvlUp");
            }
        }

        public override void SetData(object value)
        {
            mData = value as HeroFormationCellClass;
            // Without data or a formation the label keeps its old text, but base.SetData still
            // receives the value.
            if (mData != null && mData.mCurrentInfo != null)
            {
                mText.text = API.Text.GetUIString(mData.mCurrentInfo.Name);

                if(mData.mShowEffect)
                {
                    PlayEffect();
                }
            }
            base.SetData(value);
        }

        private void OnClickButtonHandler()
        {
            // Clicks made before valid data arrives send nothing.
            if (mData == null || mData.mCurrentInfo == null)
                return;
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mData.mCurrentInfo);
            DispatchEvent(new BubbleEvent(HeroCardInfoCell_Selected, var));
        }

        public override void Destroy()
        {
            base.Destroy();
            mButton.onClick.RemoveListener(OnClickButtonHandler);

            mButton = null;

        }
    }
}
