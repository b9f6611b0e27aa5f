/*
 * Renders one row of an equipment detail list as a title, a description paragraph or a horizontal
 * strip of hero cells, chosen by the row data's type. Init looks up the child widgets once and
 * wires the hero strip. SetData then shows one of the three parts, fills it and sizes the row to
 * its content. Drag, scroll and hero-click events from the inner strip are passed up through
 * DispatchEvent so the owning list can react to them.
 */
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class EquipDetailCell : ScrollCellBase
    {
        /// <summary>
        /// IDs under which the inner strip's begin-drag, end-drag, drag and scroll events are
        /// re-dispatched to listeners of this cell.
        /// </summary>
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;

        private CText mTitleTxt;
        private CText mDescText;
        private LoopScrollRect mHeroRect;

        public override void Init()
        {
            mTitleTxt = GetChild<CText>("TitlePart/Title");
            mDescText = GetChild<CText>("content");
            if (mDescText != null)
            {
                mDescText.lineSpacing = 1.1f;
            }

            mHeroRect = GetChild<LoopScrollRect>("HeroScroll");
            if (mHeroRect != null)
            {
                // Each hero in the strip is drawn by a PubInterActHeroCell, and its click ID is
                // listened for below so the click can bubble up through this cell.
                mHeroRect.SetCellClass<PubInterActHeroCell>();
                //拖动监听
                mHeroRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mHeroRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mHeroRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mHeroRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
                mHeroRect.AddEventListener(PubInterActHeroCell.OnClickPropItemID, OnClickHero);
            }
        }

        private void OnClickHero(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            // A click with no payload is dropped; otherwise the original event object is forwarded
            // unchanged, keeping its ID and data.
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }

            // 继续传递点击武将时间
            DispatchEvent(bEvent);
        }

        public override void Destroy()
        {
            mTitleTxt = null;
            mDescText = null;
            if (mHeroRect != null)
            {
                // Cells are cleared and listeners removed before the reference is dropped, so the
                // strip keeps no callbacks into this cell after destruction.
                mHeroRect.ClearCells(false);
                mHeroRect.RemoveEventListeners();
                mHeroRect = null;
            }

            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            float preferredHeight = 0f;
            // A value that is not EquipDetailData leaves visibility, text and height as the
            // previous use of this recycled cell set them.
            EquipDetailData data = value as EquipDetailData;
            if (data != null)
            {
                // Only the part matching the type stays visible, and the title's parent is toggled
                // so its surrounding part hides with it.
                mTitleTxt.transform.parent.gameObject.SetActive(data.type == EquipDetailData.Type.Title);
                mDescText.gameObject.SetActive(data.type == EquipDetailData.Type.Desc);
                if (mHeroRect != null)
                {
                    mHeroRect.gameObject.SetActive(data.type == EquipDetailData.Type.Hero);
                }
                switch (data.type)
                {
                    case EquipDetailData.Type.Desc:
                        mDescText.text = data.content;
                        // Row height is the text's own preferred height plus padding scaled by
                        // font size; e.g. preferredHeight 40 and fontSize 20 give 40 + 2 + 12 =
                        // 54.
                        preferredHeight = mDescText.preferredHeight + 2f + mDescText.fontSize * 0.6f;
                        // 只有替换了枚举值，才 Invoke OnValidate()
                        if (data.textAnchor != TextAnchor.UpperRight)
                        {
                            // Passing UpperRight leaves the text's current alignment unchanged.
                            mDescText.alignment = data.textAnchor;
                        }
                        break;
                    case EquipDetailData.Type.Title:
                        mTitleTxt.text = data.content;
                        mTitleTxt.alignment = TextAnchor.LowerCenter;
                        // Titles get larger padding; e.g. preferredHeight 30 and fontSize 24 give
                        // 30 + 5 + 28.8 = 63.8.
                        preferredHeight = mTitleTxt.preferredHeight + 5f + mTitleTxt.fontSize * 1.2f;
                        break;
                    case EquipDetailData.Type.Hero:
                        if (mHeroRect != null)
                        {
                            // The strip row has a fixed height of 103, kept even when the strip is
                            // hidden for an empty hero list, so the row still reserves that space.
                            preferredHeight = 103f;
                            if (data.generals == null || data.generals.Count == 0)
                            {
                                mHeroRect.gameObject.SetActive(false);
                            }
                            else
                            {
                                mHeroRect.gameObject.SetActive(true);
                                // Old cells are cleared before the list is replaced, then
                                // RefillCells(0) rebuilds from the first item and RefreshCells
                                // redraws them.
                                mHeroRect.ClearCells(false);
                                mHeroRect.SetObjectsToFill(new System.Collections.ArrayList(data.generals));
                                mHeroRect.RefillCells(0);
                                mHeroRect.RefreshCells();
                            }
                        }
                        break;
                }
                //更新item size
                RectTransform _item = GetComponent<RectTransform>();
                // The height goes to both the RectTransform and the LayoutElement so direct sizing
                // and a layout group agree on the row height.
                _item.sizeDelta = new Vector2(_item.sizeDelta.x, preferredHeight);
                LayoutElement _itemlayout = GetComponent<LayoutElement>();
                _itemlayout.preferredHeight = preferredHeight;
            }
        }

        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            // Only a BubbleEvent carrying data is forwarded; the new event keeps that data but
            // uses this cell's own ID so parents can tell the source apart.
            if(e != null && e.data != null)
            {
                BubbleEvent newE = new BubbleEvent(OnBeginDragEventID, e.data);
                DispatchEvent(newE);
            }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if(e != null && e.data != null)
            {
                BubbleEvent newE = new BubbleEvent(OnEndDragEventID, e.data);
                DispatchEvent(newE);
            }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if(e != null && e.data != null)
            {
                BubbleEvent newE = new BubbleEvent(OnDragEventID, e.data);
                DispatchEvent(newE);
            }
        }
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if(e != null && e.data != null)
            {
                BubbleEvent newE = new BubbleEvent(OnScrollEventID, e.data);
                DispatchEvent(newE);
            }
        }
    }
}
