/*
 * Fills a single-text scroll cell from a BuildLevelUpEffect and resizes the cell to fit that text.
 * Init must run first to find the "txt" child; SetData then writes either the bare description or
 * the property name followed by its current value, and gives the RectTransform and the
 * LayoutElement the same height.
 */
using System.Text;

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
    public class BuildEffectCell : ScrollCellBase
    {
        private CText mTxt;

        public override void Init()
        {
            this.mTxt = this.GetChild<CText>("txt");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            float cellHeight = 0f;
            // Any value that is not a BuildLevelUpEffect, including null, leaves the cell's text
            // and size unchanged.
            BuildLevelUpEffect info = value as BuildLevelUpEffect;

            if (info != null)
            {
                if (info.IsBuffDes)
                {
                    this.mTxt.text = info.PropName;
                    // The 18 is fixed padding added to the measured text height; a text measuring
                    // 40 gives a 58-unit cell.
                    cellHeight = mTxt.preferredHeight + 18;
                }
                else
                {
                    this.mTxt.text = API.StringHelper.StringBuilder(info.PropName, " ", info.Current);
                    cellHeight = mTxt.preferredHeight + 18;
                }

                RectTransform rect = GetComponent<RectTransform>();
                // The rect and the LayoutElement get the same height so the scroll layout and the
                // drawn cell agree.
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
