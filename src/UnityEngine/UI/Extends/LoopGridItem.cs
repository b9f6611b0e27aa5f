using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// One item of a LoopGrid: its object and its place in the grid's list.
    /// </summary>
    [AddComponentMenu("UI/Extends/LoopGridItem")]
    public class LoopGridItem : MonoBehaviour, IPointerClickHandler
    {
        [System.NonSerialized]
        public object oData;

        private LoopGrid mGrid;
        private int mIndex;

        internal void Set(LoopGrid grid, int index, object data)
        {
            mGrid = grid;
            mIndex = index;
            oData = data;
        }

        public int GetIndex()
        {
            return mIndex;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (mGrid != null)
            {
                mGrid.OnItemClick(this);
            }
        }
    }
}
