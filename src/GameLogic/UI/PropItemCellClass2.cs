/*
 * A scroll cell that loads a prop item under its "ItemPos" child through
 * API.CommonUI.DynamicLoadPropItem. It accepts four data types: ItemInfo, its own ItemData,
 * ServerData.General or ServerData.MaterialCard. The loaded object arrives in OnLoadedPropItem,
 * which keeps its PropItemBase and turns on the frame. ClearData and Destroy both destroy that
 * object immediately, so the cell can be reused or discarded.
 */
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class PropItemCellClass2 : ScrollCellBase
    {
        /// <summary>
        /// A plain id and amount pair for callers without an ItemInfo; SetData loads it the same
        /// way as an ItemInfo.
        /// </summary>
        public class ItemData
        {
            public string strItemId = string.Empty;
            public int itemAmount = 0;

            public ItemData(string strItem, int amount)
            {
                strItemId = strItem;
                itemAmount = amount;
            }
        }
        #region Fields
        private PropItemBase mPropItemBase = null;
        #endregion

        #region Interface
        /// <summary>
        /// Nothing is created up front; the item exists only after a load hands it to
        /// OnLoadedPropItem.
        /// </summary>
        public override void Init()
        {
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            if (value is Lanuch.Serializer.ItemInfo)
            {
                var info = value as Lanuch.Serializer.ItemInfo;
                GameObject parentGo = GetChild("ItemPos");
                API.CommonUI.DynamicLoadPropItem(parentGo, info.ItemID, info.Count, null, OnLoadedPropItem);
                // Each branch resets the cell's local z to 0 after requesting the load.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            }
            else if (value is ItemData)
            {
                var info = value as ItemData;
                GameObject parentGo = GetChild("ItemPos");
                API.CommonUI.DynamicLoadPropItem(parentGo, info.strItemId, info.itemAmount, null, OnLoadedPropItem);
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            }
            else if (value is ServerData.General)
            {
                var info = value as ServerData.General;
                GameObject parentGo = GetChild("ItemPos");
                API.CommonUI.DynamicLoadPropItem(parentGo, info, null, OnLoadedPropItem);
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            }
            else if(value is ServerData.MaterialCard)
            {
                var info = value as ServerData.MaterialCard;
                GameObject parentGo = GetChild("ItemPos");
                API.CommonUI.DynamicLoadPropItem(parentGo, info, null, OnLoadedPropItem);
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            }
        }

        void OnLoadedPropItem(GameObject go)
        {
            // A missing object leaves mPropItemBase unchanged.
            if (Equals(go, null)) return;
            mPropItemBase = go.GetComponent<PropItemBase>();
            if (null != mPropItemBase)
            {
                mPropItemBase.ShowFrame(true);
            }
        }

        /// <summary>
        /// 清理道具数据，但是不销毁
        /// </summary>
        public override void ClearData()
        {
            // Destroys both the PropItemBase and its GameObject and clears the reference, so the
            // next SetData starts with no item.
            if (null != mPropItemBase)
            {
                mPropItemBase.Destroy();
                GameObject.DestroyImmediate(mPropItemBase.gameObject);
                mPropItemBase = null;
            }
            base.ClearData();
        }

        public override void Destroy()
        {
            if (null != mPropItemBase)
            {
                mPropItemBase.Destroy();
                GameObject.DestroyImmediate(mPropItemBase.gameObject);
                mPropItemBase = null;
            }
            base.Destroy();
        }
        #endregion
    }
}
