/*
 * Provides one row of a scrolling talent detail list. TalentLearnDetailData describes a row as a
 * title, a description with an optional alignment, or a list of heroes.
 * TalentLearnDetailCell.SetData shows only the matching child, fills it, and writes the row height
 * to both its RectTransform and its LayoutElement. The hero row holds a nested LoopScrollRect
 * whose drag and scroll events the cell re-dispatches under its own ids, so listeners on the cell
 * also get drags that start inside the nested scroll.
 */
using Civilization.Core.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    public class TalentLearnDetailData
    {
        /// <summary>
        /// Used for Title and Desc rows. The default UpperRight means SetData keeps the text's
        /// current alignment.
        /// </summary>
        public TalentLearnDetailData(Type t, string c, TextAnchor al = TextAnchor.UpperRight)
        {
            this.type = t;
            this.content = c;
            this.textAnchor = al;
        }

        /// <summary>
        /// Used for Hero rows; SetData reads neither content nor textAnchor for this type.
        /// </summary>
        public TalentLearnDetailData(List<General> g)
        {
            this.type = Type.Hero;
            this.generals = g;
        }
        /// <summary>
        /// 显示类型
        /// </summary>
        public enum Type
        {
            Title,
            Desc,
            Hero
        }
        /// <summary>
        /// 显示类型
        /// </summary>
        public Type type
        {
            get;
            private set;
        }
        /// <summary>
        /// 文字样式
        /// </summary>
        public TextAnchor textAnchor
        {
            get;
            private set;
        }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string content
        {
            get;
            private set;
        }
        /// <summary>
        /// 英雄信息
        /// </summary>
        public List<General> generals
        {
            get;
            private set;
        }
    }




    //天赋学习详情cell的逻辑
    public class TalentLearnDetailCell : ScrollCellBase
    {
        /// <summary>
        /// The ids under which the cell re-dispatches the nested scroll's begin-drag, end-drag,
        /// drag and scroll events.
        /// </summary>
        public const int OnBeginDragEventID = 20003;

        public const int OnEndDragEventID = 20004;

        public const int OnDragEventID = 20005;

        public const int OnScrollEventID = 20006;
        /// <summary>
        /// 标题
        /// </summary>
        private CText mTitleTxt;

        /// <summary>
        /// 内容
        /// </summary>
        private CText mDescText;

        /// <summary>
        /// 英雄Rect
        /// </summary>
        private LoopScrollRect mHeroRect;


        public override void Init()
        {
            // SetData uses all three children without null checks, so Init must run first and find
            // them.
            mTitleTxt = GetChild<CText>("TitlePart/Title");
            mDescText = GetChild<CText>("content");
            mHeroRect = GetChild<LoopScrollRect>("HeroScroll");
            if (mHeroRect != null)
            {
                // The nested scroll builds PubInterActHeroCell cells and forwards its four drag
                // and scroll events to the handlers below.
                mHeroRect.SetCellClass<PubInterActHeroCell>();
                mHeroRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mHeroRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mHeroRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mHeroRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            }
        }

        public override void Destroy()
        {
            mTitleTxt = null;
            mDescText = null;
            if (mHeroRect != null)
            {
                // Clears the nested cells and removes all listeners before dropping the reference.
                mHeroRect.ClearCells(false);
                mHeroRect.RemoveEventListeners();
                mHeroRect = null;
            }
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            //调整cell高度
            float height = 0;
            TalentLearnDetailData data = value as TalentLearnDetailData;
            // A null value, or one that is not TalentLearnDetailData, leaves the cell unchanged,
            // height included.
            if (data != null)
            {
                // Exactly one part is shown per row; for titles the parent TitlePart is toggled,
                // not the text itself.
                mTitleTxt.transform.parent.gameObject.SetActive(data.type == TalentLearnDetailData.Type.Title);
                mDescText.gameObject.SetActive(data.type == TalentLearnDetailData.Type.Desc);
                mHeroRect.gameObject.SetActive(data.type == TalentLearnDetailData.Type.Hero);
                switch (data.type)
                {
                    case TalentLearnDetailData.Type.Desc:
                        mDescText.text = data.content;
                        // For example, preferredHeight 40 with fontSize 20 gives 40 + 2 + 12 = 54.
                        height = mDescText.preferredHeight + 2 + mDescText.fontSize * 0.6f;
                        // UpperRight means "no change", so a recycled cell keeps the alignment set
                        // by its previous data.
                        if (data.textAnchor != TextAnchor.UpperRight)
                        {
                            mDescText.alignment = data.textAnchor;
                        }
                        break;
                    case TalentLearnDetailData.Type.Title:
                        mTitleTxt.text = data.content;
                        // For example, preferredHeight 30 with fontSize 24 gives 30 + 15 + 28.8 =
                        // 73.8.
                        height = mTitleTxt.preferredHeight + 15 + mTitleTxt.fontSize * 1.2f;
                        break;
                    case TalentLearnDetailData.Type.Hero:
                        // Hero rows are always 103 high, even when the list is empty and the
                        // scroll is hidden.
                        height = 103;
                        if (data.generals == null || data.generals.Count == 0)
                        {
                            mHeroRect.gameObject.SetActive(false);
                        }
                        else
                        {
                            mHeroRect.gameObject.SetActive(true);
                            // Rebuilds the scroll from a fresh ArrayList copy of the generals, in
                            // the order clear, fill, refill, refresh.
                            mHeroRect.ClearCells(false);
                            mHeroRect.SetObjectsToFill(new ArrayList(data.generals));
                            mHeroRect.RefillCells();
                            mHeroRect.RefreshCells();
                        }
                        break;
                    default:
                        break;
                }
                // The same height goes to the RectTransform and the LayoutElement, so the layout
                // and the rect agree.
                RectTransform rect = GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
                LayoutElement mLayout = GetComponent<LayoutElement>();
                mLayout.preferredHeight = height;
            }
        }

        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            // Forwards only BubbleEvents that carry data, rewrapped under the cell's own id; any
            // other event is dropped. The three handlers below follow the same rule.
            BubbleEvent mbEvent = bEvent as BubbleEvent;
            if (mbEvent != null && mbEvent.data != null)
            {
                BubbleEvent mEvent = new BubbleEvent(OnBeginDragEventID, mbEvent.data);
                DispatchEvent(mEvent);
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent mbEvent = bEvent as BubbleEvent;
            if (mbEvent != null && mbEvent.data != null)
            {
                BubbleEvent mEvent = new BubbleEvent(OnEndDragEventID, mbEvent.data);
                DispatchEvent(mEvent);
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent mbEvent = bEvent as BubbleEvent;
            if (mbEvent != null && mbEvent.data != null)
            {
                BubbleEvent mEvent = new BubbleEvent(OnDragEventID, mbEvent.data);
                DispatchEvent(mEvent);
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent mbEvent = bEvent as BubbleEvent;
            if (mbEvent != null && mbEvent.data != null)
            {
                BubbleEvent mEvent = new BubbleEvent(OnScrollEventID, mbEvent.data);
                DispatchEvent(mEvent);
            }
        }
    }
}
