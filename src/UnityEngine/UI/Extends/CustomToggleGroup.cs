using System;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Tabs made of the Toggles under it, in child order: one is on at a time, and the handler
    /// given to Register hears the index of each one switched on. Tabs from the limit count on
    /// cannot be used; each tab may show a red point (its child named RedPoint).
    /// </summary>
    [AddComponentMenu("UI/Extends/CustomToggleGroup")]
    public class CustomToggleGroup : MonoBehaviour
    {
        private const string RED_POINT = "RedPoint";

        private Toggle[] mToggles;
        private Action<int> mOnSelect;
        private int mCurentIndex = -1;

        public int CurentIndex
        {
            get { return mCurentIndex; }
        }

        public void Register(Action<int> onSelect)
        {
            mOnSelect = onSelect;
            Toggle[] toggles = GetToggles();
            for (int i = 0; i < toggles.Length; i++)
            {
                int index = i;
                toggles[i].onValueChanged.AddListener(isOn => OnToggleChanged(index, isOn));
            }
        }

        public void UnRegister()
        {
            mOnSelect = null;
            Toggle[] toggles = GetToggles();
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].onValueChanged.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Switches the tab at index on and the others off.
        /// </summary>
        public void SetIndex(int index)
        {
            Toggle[] toggles = GetToggles();
            if (index < 0 || index >= toggles.Length)
            {
                return;
            }
            for (int i = 0; i < toggles.Length; i++)
            {
                if (i != index)
                {
                    toggles[i].isOn = false;
                }
            }
            toggles[index].isOn = true;
        }

        /// <summary>
        /// Only the first count tabs can be used.
        /// </summary>
        public void SetLimtCount(int count)
        {
            Toggle[] toggles = GetToggles();
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].interactable = i < count;
            }
        }

        public void SetRedPoint(int index, bool show)
        {
            Toggle[] toggles = GetToggles();
            if (index < 0 || index >= toggles.Length)
            {
                return;
            }
            Transform redPoint = toggles[index].transform.Find(RED_POINT);
            if (redPoint != null)
            {
                redPoint.gameObject.SetActive(show);
            }
        }

        public void SetAllFlase()
        {
            Toggle[] toggles = GetToggles();
            for (int i = 0; i < toggles.Length; i++)
            {
                SetRedPoint(i, false);
            }
        }

        private void OnToggleChanged(int index, bool isOn)
        {
            if (!isOn || mCurentIndex == index)
            {
                return;
            }
            mCurentIndex = index;
            if (mOnSelect != null)
            {
                mOnSelect(index);
            }
        }

        private Toggle[] GetToggles()
        {
            if (mToggles == null)
            {
                mToggles = GetComponentsInChildren<Toggle>(true);
            }
            return mToggles;
        }
    }
}
