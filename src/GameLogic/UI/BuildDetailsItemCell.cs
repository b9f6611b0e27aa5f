/*
 * Scroll list cells for a table of building details, one row per cell. Init hides a template text
 * child; SetData clones it once per column given by the row data's TileInfo list, reusing earlier
 * clones by index, and places each at its tile's position and width with the matching string from
 * the Content VarStore. Rows alternate between two background sprites by index parity and show a
 * marker on the current row.
 */
using Civilization.Core.Var;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using Civilization.GameLogic.BuildDetailsLogic;

namespace Civilization.GameLogic.UI
{
    public class BuildDetailsItemCell : ScrollCellBase
    {
        private CText text;
        private CImage bg;
        private GameObject mSelect;

        private List<CText> list;
        private float Start = -240;
        public BuildDetailsItemCell()
        {
        }

        public override void Init()
        {
            text = this.GetChild<CText>("CText");
            text.gameObject.SetActive(false);
            bg = this.GetChild<CImage>("CImage");
            mSelect = GetChild("imgCurrent");
            list = new List<CText>();
            RectTransform rectangle = bg.GetComponent<RectTransform>();
            if (rectangle != null)
            {
                Start = -rectangle.sizeDelta.x / 2;
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // A direct cast, so data passed here must be a BuildDetailsItemData or null.
            BuildDetailsItemData data = (BuildDetailsItemData)value;
            if (data != null)
            {
                // Column i takes string i from Content and the position and width of tile i, so
                // both must hold at least Count entries.
                for (int i = 0; i < data.Count; i++)
                {
                    CText text = GetCText(i);
                    text.text = data.Content.GetString(i);
                    text.transform.rotation = Quaternion.identity;
                    text.transform.transform.localScale = Vector3.one;
                    SetTransform(text, data.TileInfo[i].Position, data.TileInfo[i].Width);
                }

                // Even indices use one background sprite and odd ones the other, giving striped
                // rows.
                if (data.Index % 2 == 0)
                {
                    bg.ChangeSprite("di");
                }
                else
                {
                    bg.ChangeSprite("jinbidi");
                }

                mSelect.SetActive(data.IsCurrent);
            }
        }

        /// <summary>
        /// Centers the anchors on the parent so the position is an offset from the cell's center;
        /// the height is fixed at 30 and the width comes from the tile.
        /// </summary>
        private void SetTransform(CText cText,Vector3 postion,float width)
        {
            if (cText != null)
            {
                RectTransform rectTransform = cText.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    rectTransform.anchoredPosition3D = postion;
                    rectTransform.sizeDelta = new Vector2(width, 30);
                }
            }
        }

        /// <summary>
        /// Returns the pooled text at index, cloning the hidden template into this cell when the
        /// pool is shorter; SetParent with false keeps the clone's local layout. A negative index
        /// returns null.
        /// </summary>
        private CText GetCText(int index)
        {
            if (index < 0) return null;
            CText t = null;
            if (list.Count > index)
            {
                t = list[index];
            }
            else
            {
                t = GameObject.Instantiate<CText>(text);
                t.transform.SetParent(this.transform, false);
                list.Add(t);
            }
            if (t != null)
            {
                t.gameObject.SetActive(true);
            }
            return t;
        }

        /// <summary>
        /// Destroys pooled clones one at a time from the front until the pool is empty, then hands
        /// over to the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            while (list.Count > 0)
            {
                GameObject.DestroyImmediate(list[0]);
                list.RemoveAt(0);
            }
            list.Clear();
            base.Destroy();
        }
    }

    public class BuildDetailsItemData
    {
        /// <summary>
        /// Count mirrors the tile list length, or 0 when it is null, and sets how many columns
        /// SetData fills.
        /// </summary>
        public BuildDetailsItemData(bool _iscurrent,int index, VarStore content, List<TileInfo> tileInfo)
        {
            Index = index;
            Content = content;
            TileInfo = tileInfo;
            if (tileInfo != null)
            {
                Count = tileInfo.Count;
            }
            else
            {
                Count = 0;
            }
            IsCurrent = _iscurrent;
        }

        public int Index { get; private set; }

        public VarStore Content { get; private set; }

        public List<TileInfo> TileInfo { get; private set; }

        public int Count { get; private set; }

        public bool IsCurrent { get; private set; }

    }
}
