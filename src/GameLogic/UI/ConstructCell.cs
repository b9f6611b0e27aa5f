/*
 * Shows one building type as a selectable row in a scroll list, with its icon, its localized name
 * and a selection highlight, all filled from a ConstructCellData in SetData. A click on the icon
 * packs the cell's m_data into a VarStore and dispatches a bubble event with ID 10001.
 * ConstructPanel listens for that ID on its scroll rect and reads the data back from slot 0.
 */
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ConstructCell : ScrollCellBase
    {
        public const int OnConstructCellClick = 10001;
        private CRawImage mItemIcon;
        private Button mButton;
        private CImage mSelect;
        private CText mItemName;
        public override void Init()
        {
            mItemIcon = GetChild<CRawImage>("Icon");
            // The "Icon" child provides both the raw image and the button, so a click on the icon
            // is what selects the cell.
            mButton = GetChild<Button>("Icon");
            mButton.onClick.AddListener(OnClickItem);
            mSelect = GetChild<CImage>("Select");
            mItemName = GetChild<CText>("Text");
        }
        private void OnClickItem()
        {
            Civilization.Core.Var.VarStore store = Civilization.Core.Var.VarStore.CreateVarStore();
            store.AddObject(m_data);
            DispatchEvent(new Civilization.Launch.Event.BubbleEvent(OnConstructCellClick, store));
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // The value must be a ConstructCellData or null; a null value returns after the base
            // call and leaves the previous texts shown.
            ConstructCellData data = (ConstructCellData)value;
            if (data == null)
                return;
            LoadModel(data.strItemIcon);
            mItemName.text = API.Text.GetUIString(data.strItemName);
            // The highlight is only toggled here, so a change to Selected is drawn once the cell
            // is filled with data again.
            mSelect.gameObject.SetActive(Selected);
        }

        private void LoadModel(string strmodelPath)
        {
            if (mItemIcon != null)
            {
                API.UITools.SetRawImage(mItemIcon, API.StringHelper.StringBuilder(ResourceDefine.BuildPath,"Building/"), strmodelPath, "default");
            }
        }
        public override bool Selected
        {
            get { return base.Selected; }
            set
            {
                if (base.Selected != value)
                {
                    base.Selected = value;
                }
            }
        }
        public override void Destroy()
        {
            mItemIcon = null;
            mSelect = null;
            mItemName = null;
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickItem);
                mButton = null;
            }
        }
    }
    public class ConstructCellData
    {
        /// <summary>
        /// mCurIndex is the row's position in the panel's list, and mIndex is the build type taken
        /// from the chunk info.
        /// </summary>
        public int mCurIndex;
        public int mIndex;
        public string strItemIcon;
        public string strItemName;
        public string mItemDes;
        public int mCurCount;
        public int mMaxCount;
    }
}
