/*
 * Implements LogicScrollRect along the y axis. The size and axis hooks read heights and build (0,
 * y) vectors. UpdateItems compares the bottom and top edges of the view with those of the content,
 * and on each call it may add or remove one item at each end. It returns whether anything changed.
 * Awake sets directionSign to -1 and logs an error for a grid whose constraint is not a fixed
 * column count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    [AddComponentMenu("UI/Extends/LogicVerticalScrollRect", 53), DisallowMultipleComponent]
    public class LogicVerticalScrollRect : LogicScrollRect
    {
        #region implement abstract methods
        /// <summary>
        /// An item's extent is the content spacing plus the shared grid cell height, or the item's
        /// own sizeDelta.y when there is no grid. With spacing 10 and cell height 80 the result is
        /// 90.
        /// </summary>
        protected override float GetSize(RectTransform item)
        {
            float size = contentSpacing;
            if (m_GridLayout != null)
                size += m_GridLayout.cellSize.y;
            else
            {
                RectTransform rect = item.GetComponent<RectTransform>();
                size += rect.sizeDelta.y;
            }
            return size;
        }
        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }
        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }
        #endregion

        #region implement protected methods
        protected override void Awake()
        {
            base.Awake();
            directionSign = -1;

            if (content != null)
            {
                GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
                if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
                    Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }
        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            // Adds an item at the end when the content bottom is less than 1 unit below the view
            // bottom. It removes one there only when the overhang exceeds threshold. Each add
            // raises threshold to 1.1 times the item size whenever threshold was smaller, so
            // threshold 100 and a 120 item give 132. Because threshold is then at least the item
            // size, a removal cannot pull the edge back into the add range.
            if (viewBounds.min.y < contentBounds.min.y + 1)
            {
                float size = NewItemAtEnd();
                if (size > 0)
                {
                    if (threshold < size)
                        threshold = size * 1.1f;
                    changed = true;
                }
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                float size = DeleteItemAtEnd();
                if (size > 0)
                    changed = true;
            }

            // The top edge mirrors this: add at the start when the content top is within 1 unit of
            // the view top, and remove there when it overhangs by more than threshold.
            if (viewBounds.max.y > contentBounds.max.y - 1)
            {
                float size = NewItemAtStart();
                if (size > 0)
                {
                    // adjust threshold
                    if (threshold < size)
                        threshold = size * 1.1f;
                    changed = true;
                }

            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                float size = DeleteItemAtStart();
                if (size > 0)
                    changed = true;
            }

            return changed;
        }
        #endregion
    }
}
