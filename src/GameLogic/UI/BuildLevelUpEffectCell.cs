/*
 * Shows one building level-up effect in a scroll cell, either as a stat row with name, current
 * value, arrow and next value, or as a free-text buff description. Init caches the four texts and
 * the arrow, and SetData switches between the two layouts and sizes the cell from the description
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Launch.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    public class BuildLevelUpEffectCell : ScrollCellBase
    {
        private CText mPropName;
        private CText mCurrent;
        private CText mNext;
        private CText mBuffDes;
        private GameObject Arrow;

        public override void Init()
        {
            this.mPropName = this.GetChild<CText>("txtProp");
            this.mCurrent = this.GetChild<CText>("txtNow");
            this.mNext = this.GetChild<CText>("txtNext");
            this.mBuffDes = GetChild<CText>("BuffDes");
            // Overflow lets a long buff description run past its box instead of being cut, so its
            // preferred height can drive the cell size.
            if (mBuffDes != null)
            {
                mBuffDes.verticalOverflow = VerticalWrapMode.Overflow;
            }
            this.Arrow = GetChild("imgArrow");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            float cellHeight = 0f;
            BuildLevelUpEffect info = value as BuildLevelUpEffect;

            if (info != null)
            {
                if (!info.IsBuffDes)
                {
                    this.mPropName.text = info.PropName;
                    this.mCurrent.text = info.Current;
                    this.mNext.text = info.Next;
                    this.Arrow.SetActive(true);
                    // Clearing the texts of the other layout means a cell that earlier showed the
                    // other kind of row keeps no stale text.
                    this.mBuffDes.text = string.Empty;
                    // Height always comes from the description text; here it is empty, so the cell
                    // gets the empty text's height plus 18.
                    cellHeight = mBuffDes.preferredHeight + 18;
                }
                else
                {
                    mBuffDes.text = info.PropName;
                    Arrow.SetActive(false);
                    this.mPropName.text = string.Empty;
                    this.mCurrent.text = string.Empty;
                    this.mNext.text = string.Empty;
                    // With the description filled, a three-line text measuring 60 gives a 78-unit
                    // cell.
                    cellHeight = mBuffDes.preferredHeight + 18;
                }

                RectTransform rect = GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, cellHeight);

                LayoutElement elem = GetComponent<LayoutElement>();
                elem.preferredHeight = cellHeight;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
