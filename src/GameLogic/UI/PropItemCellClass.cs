/*
 * A scroll cell that displays one item. Init zeroes the cell's local z and adds its own
 * PropItemBase, SetData passes an ItemInfo's id and count to it, and Destroy releases it.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    public class PropItemCellClass : ScrollCellBase
    {
        #region Fields
        private PropItemBase mPropItemBase = null;
        #endregion

        #region Interface
        public override void Init()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            mPropItemBase = gameObject.AddComponent<PropItemBase>();
            mPropItemBase.Init(null);
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // Any other value type reaches only base.SetData and leaves the shown item unchanged.
            if (value is Lanuch.Serializer.ItemInfo)
            {
                var info = value as Lanuch.Serializer.ItemInfo;
                mPropItemBase.SetData(info.ItemID, info.Count);
            }
        }

        public override void Destroy()
        {
            if (null != mPropItemBase)
            {
                mPropItemBase.Destroy();
                mPropItemBase = null;
            }
            base.Destroy();
        }
        #endregion
    }
}
