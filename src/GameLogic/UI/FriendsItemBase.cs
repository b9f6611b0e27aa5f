/*
 * Makes one row of a vertical friends list slide sideways under the finger between a closed x of 5
 * and an open x of -92, while vertical drags go on to the list. The first non-zero pointer move of
 * each drag fixes whether it is a row drag or a list drag. In both cases, rows in the grandparent
 * group that are off their rest position are told to slide back: all rows on a list drag, all but
 * this one on a row drag. OnEndDrag decides whether a half-dragged row finishes opening or
 * closing, and Update animates that and the slide-back each frame. A click fires onClick only when
 * no drag is flagged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FriendsItemBase : Selectable, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent {}
        /// <summary>
        /// True once the row has been pulled to the open limit or released left of x -45. Cleared
        /// when the row closes or is told to slide back. Outside code reads it only through
        /// IsStrength.
        /// </summary>
        private bool mIsStrength = false;
        public bool IsStrength { get { return mIsStrength; } }
        /// <summary>
        /// List that receives the begin, drag and end events, so it keeps scrolling when a drag is
        /// not a row drag.
        /// </summary>
        public LoopVerticalScrollRect anotherScrollRect;
        /// <summary>
        /// Pointer positions for the drag delta are converted into this rectangle's local space.
        /// </summary>
        public RectTransform rectTrans;
        private RectTransform selfRectTrans;
        
        /// <summary>
        /// Set on the first non-zero move of a drag so the direction test runs once per drag;
        /// OnEndDrag clears it.
        /// </summary>
        private bool m_FixedDir = false;
        private bool mDragging = false;
        /// <summary>
        /// mNeedTween makes Update ease the row to open or closed after release; mInitPos makes
        /// Update slide it back to closed, and the slide-back takes priority.
        /// </summary>
        private bool mNeedTween = false;
        private bool mInitPos = false;
        [SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
        /// <summary>
        /// Row position at drag start; the new x is this plus the pointer delta.
        /// </summary>
        private Vector2 m_ContentStartPosition = Vector2.zero;
        private Vector2 m_PointerStartLocalCursor = Vector2.zero;
        private Vector2 mPointerDelta = Vector2.zero;
        /// <summary>
        /// 1 means the drag belongs to the list, 0 that it moves the row; it is reset to 1 after
        /// each drag.
        /// </summary>
        private int m_dragDir = 1;
        protected override void Awake()
        {
            base.Awake();
            selfRectTrans = GetComponent<RectTransform>();
            m_ContentStartPosition = selfRectTrans.anchoredPosition;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // The list is told first so it can scroll if this turns out to be a vertical drag.
            if(anotherScrollRect != null)
            {
                anotherScrollRect.OnBeginDrag(eventData);
            }
            mDragging = true;
            m_PointerStartLocalCursor = Vector2.zero;
            // The start point is taken in rectTrans space, matching OnDrag. The row's current
            // position is stored so the drag is relative to where the row already sits, open or
            // closed.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = selfRectTrans.anchoredPosition;
        }
        
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }     
            Vector2 localCursor;
            // Positions that can't be mapped onto the rectangle's plane skip this frame.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, eventData.position, eventData.pressEventCamera, out localCursor))
                return; 
            
            mPointerDelta =  localCursor - m_PointerStartLocalCursor; 
            // A zero delta is ignored so the direction isn't fixed from a pointer that hasn't
            // moved yet.
            if(mPointerDelta == Vector2.zero)
            {
                return;
            }

            if(!m_FixedDir)
            {
                m_FixedDir = true;
                // The angle to straight up decides the direction, and 50 to 130 degrees counts as
                // sideways. For example, a delta of (10, 2) gives about 79 degrees and a row drag,
                // while (3, 10) gives about 17 degrees and a list drag.
                float angle = Vector2.Angle(mPointerDelta.normalized, Vector2.up);
                if(angle > 50 && angle < 130)
                {
                    m_dragDir = 0;
                }
                else
                {
                    m_dragDir = 1;
                }
            }

            if(m_dragDir == 1)
            {
                if(anotherScrollRect != null)
                {
                    anotherScrollRect.OnDrag(eventData);
                }

                // Each child of the grandparent is expected to hold an "Item" child carrying this
                // component, and both are dereferenced without a check. On a list drag this row is
                // included, so scrolling closes every open row.
                Transform group = transform.parent.parent;
                for(int i = 0;i<group.childCount;++i)
                {
                    Transform child = group.GetChild(i).Find("Item");
                    FriendsItemBase item = child.GetComponent<FriendsItemBase>();
                    
                    // Any row not exactly at (5, 0) is marked to slide back in Update and loses
                    // mIsStrength.
                    if(item.selfRectTrans.anchoredPosition != new Vector2(5,0))
                    {
                        item.mInitPos = true;
                        item.mIsStrength = false;
                    }
                }
                return;
            }

            {
                Transform group = transform.parent.parent;
                for(int i = 0;i<group.childCount;++i)
                {
                    Transform child = group.GetChild(i).Find("Item");
                    FriendsItemBase item = child.GetComponent<FriendsItemBase>();
                    // On a row drag the dragged row is skipped, so only the others close.
                    if(item != this)
                    {
                        if(item.selfRectTrans.anchoredPosition != new Vector2(5,0))
                        {
                            item.mInitPos = true;
                            item.mIsStrength = false;
                        }
                    }
                }

            }

            // Example: starting at x 5 and dragging 120 to the left gives -115, which is clamped
            // to -92 with mIsStrength set. Dragging 60 gives -55, which is kept and leaves
            // mIsStrength unchanged until release.
            Vector2 pos = m_ContentStartPosition + mPointerDelta;
            //设置拖拽的
            if (pos.x < -92)
            {
                pos = new Vector2(-92,pos.y);
                mIsStrength = true;
            }
            else if (pos.x > 5 )
            {
                pos = new Vector2(5,pos.y);
                mIsStrength = false;
            }
            // Only x follows the pointer; y stays as it was.
            selfRectTrans.anchoredPosition = new Vector2(pos.x,selfRectTrans.anchoredPosition.y);
        }

        public void Update()
        {
            // The slide-back moves right at 240 units per second and snaps to (5, 0) once x
            // reaches 5. The release tween below waits while this flag is set.
            if(mInitPos)
            {
                if(selfRectTrans.anchoredPosition.x != 5)
                {
                    if(selfRectTrans.anchoredPosition.x >= 5)
                    {
                        selfRectTrans.anchoredPosition = new Vector2(5,0);
                        mInitPos = false;
                    }
                    else
                    {
                        selfRectTrans.anchoredPosition += new Vector2(240 * Time.deltaTime,0);
                    }
                }
                return;
            }

            if(mNeedTween)
            {
                // Below x -45 the row finishes opening at 155 units per second and snaps to (-96,
                // 0) once x is at or below -92. Otherwise it closes at 88 per second and snaps to
                // (5, 0). Example: released at -55, it reaches -92 after about 0.24 seconds.
                if(selfRectTrans.anchoredPosition.x < -45)
                {
                    if(selfRectTrans.anchoredPosition.x <= -92)
                    {
                        selfRectTrans.anchoredPosition = new Vector2(-96,0);
                        mNeedTween = false;
                    }
                    else
                    {
                        selfRectTrans.anchoredPosition += new Vector2(-155 * Time.deltaTime,0);
                    }
                }
                else  if(selfRectTrans.anchoredPosition.x != 5)
                {
                    if(selfRectTrans.anchoredPosition.x >= 5)
                    {
                        selfRectTrans.anchoredPosition = new Vector2(5,0);
                        mNeedTween = false;
                    }
                    else
                    {
                        selfRectTrans.anchoredPosition += new Vector2(88 * Time.deltaTime,0);
                    }
                }
                else
                {
                    // Already at 5, so there is nothing to animate.
                    mNeedTween = false;
                }
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // Every drag end is forwarded to the list, so its own drag state ends here too.
            if (anotherScrollRect != null)
            {
                anotherScrollRect.OnEndDrag(eventData);
            }
            // Only a row drag picks an end state, with -45 as the split: a row released at -50
            // opens and one at -30 closes. A row already at 5 starts no tween.
            if(m_dragDir == 0)
            {
                if (selfRectTrans.anchoredPosition.x < -45)
                {
                    mNeedTween = true;
                    mIsStrength = true;
                }
                else if (selfRectTrans.anchoredPosition.x != 5)
                {
                    mNeedTween = true;
                    mIsStrength = false;
                }
            }

            // Reset so the next drag fixes its direction afresh.
            m_dragDir = 1;
            m_FixedDir = false;
            mDragging = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click that arrives while a drag is still flagged is dropped, so releasing a slide
            // doesn't also fire onClick.
            if(mDragging)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // Marks the click for Unity's UI profiler before the listeners run.
            UISystemProfilerApi.AddMarker("FriendsItemBase.onClick", this);
			m_OnClick.Invoke();
        }
    }
}
