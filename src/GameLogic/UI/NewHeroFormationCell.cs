/*
 * Defines the row data and the row cell for a general's formation tab list.
 * NewHeroFormationCellClass carries a formation plus two flags: whether its row starts selected
 * and whether it plays the upgrade effect. NewHeroFormationCell draws that data onto a toggle row
 * that has a normal label and a selected label.
 */
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.UI.Extends;
using UnityEngine.UI;


namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 兵种阵形界面数据封装
    /// </summary>
    public class NewHeroFormationCellClass
    {
        /// <summary>
        /// Set by the owner when the row's index equals the current tab. SetData copies it into the
        /// toggle's isOn.
        /// </summary>
        public bool mSelect;
        /// <summary>
        /// When true, SetData plays the upgrade effect and sound for this row.
        /// </summary>
        public bool mShowEffect;
        /// <summary>
        /// 兵种阵形信息
        /// </summary>
        public DFormationInfo mCurrentInfo;

        public NewHeroFormationCellClass(DFormationInfo current, bool select, bool showEffect)
        {
            mCurrentInfo = current;
            mShowEffect = showEffect;
            mSelect = select;
        }
    }
    /// <summary>
    /// 兵种阵型
    /// </summary>
    public class NewHeroFormationCell : ScrollCellBase
    {
        /// <summary>
        /// Bubble event id 1001, raised by OnClickButtonHandler with the row's formation as object
        /// 0.
        /// </summary>
        public const int NewHeroFormationCell_Selected = 1000 + 1;

        private CText mText1;
        private CText mText2;
        private CToggle mToggle;

        private NewHeroFormationCellClass mData;
        EffectWatcher mEffectWatcher;
        public override void Init()
        {
            mToggle = GetComponent<CToggle>();
            // Both labels get the same name, so the text matches whether or not the selected image
            // is showing.
            mText1 = this.GetChild<CText>("Text");
            mText2 = this.GetChild<CText>("imgSelected/Text");
            // The effect starts hidden and is shown only by PlayEffect.
            mEffectWatcher = GetChild<EffectWatcher>("Effect");
            if (mEffectWatcher != null)
            {
                mEffectWatcher.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 升级成功特效 
        /// </summary>
        public void PlayEffect()
        {
            if (mEffectWatcher != null)
            {
                // The effect is reset and then activated, and the level-up sound played, only when
                // the Effect child exists.
                mEffectWatcher.ResetEffect();
                mEffectWatcher.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_SoliderLvlUp");
            }
        }

        public override void SetData(object value)
        {
            mData = value as NewHeroFormationCellClass;
            if (mData != null && mData.mCurrentInfo != null)
            {
                string name = API.Text.GetUIString(mData.mCurrentInfo.Name);
                mText1.text = name;
                mText2.text = name;
                if (mData.mShowEffect)
                    PlayEffect();
                if (mToggle != null)
                {
                    //设置脚本中的toggle序号
                    mToggle.SetToogleIndex(index);
                    // The index given above is what the toggle group reports to the panel as
                    // ToggleIndex. isOn mirrors the row's initial selection.
                    mToggle.isOn = mData.mSelect;
                }
            }
            // The base SetData runs even when value is not row data.
            base.SetData(value);
        }

        private void OnClickButtonHandler()
        {
            if (mData == null || mData.mCurrentInfo == null)
                return;
            VarStore vars = VarStore.CreateVarStore();
            vars.AddObject(mData.mCurrentInfo);
            DispatchEvent(new BubbleEvent(NewHeroFormationCell_Selected, vars));
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

}
