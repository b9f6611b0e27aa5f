/*
 * Shows a region marker over a world position. OnStart finds its button and unlock label under the
 * root. OnShow fills the label from a name and level and stores the region id. A click passes that
 * id to the one registered callback.
 */
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class RegionHeadItem : BaseHeadItem
    {

        private CText mUnLockLevel;

        private Button mLockBtn;

        public delegate void OnRegionItemClick(int RegionID);

        /// <summary>
        /// -1 means no region is assigned yet; clicks are ignored until OnShow sets an id.
        /// </summary>
        private int RegionID = -1;

        private OnRegionItemClick mItemClick;


        public RegionHeadItem(RectTransform go, Canvas canvas, Transform worldPos, Vector3 offset) : base(go, canvas, worldPos, offset)
        {
            mWorldPos = worldPos;
        }

        public override void OnStart()
        {
            base.OnStart();
            // If the base setup left no root, the button and label stay unassigned.
            if (mRoot == null)
            {
                return;
            }
            mLockBtn = API.UITools.GetChild<Button>("CImage", mRoot.gameObject);
            mLockBtn.onClick.AddListener(OnClickRegion);
            mUnLockLevel = API.UITools.GetChild<CText>("CText", mRoot.gameObject);
        }

        /// <summary>
        /// Fires only when both a region id and a callback are present.
        /// </summary>
        void OnClickRegion()
        {
            if (RegionID > -1 && mItemClick != null)
            {
                mItemClick(RegionID);
            }
        }

        /// <summary>
        /// Holds one callback; each call replaces the previous one.
        /// </summary>
        public void RegisterCallBack(OnRegionItemClick Call)
        {
            mItemClick = Call;
        }

        public override void OnShow(VarStore varstore = null)
        {
            base.OnShow(varstore);
            if (varstore != null)
            {
                // Values are read by index: 0 is the name, 1 the unlock level and 2 the region id.
                // The sender must use that order.
                var name = varstore.GetString(0);
                var Level = varstore.GetInt(1);
                RegionID = varstore.GetInt(2);
                // The key is "UI" followed by the name, with the level passed as an argument.
                mUnLockLevel.text = API.Text.GetUIString(API.StringHelper.StringBuilder("UI", name), Level);
            }
        }

        /// <summary>
        /// Clears the callback and id first so a late click does nothing, then unhooks the button.
        /// </summary>
        public override void Destroy()
        {
            mItemClick = null;
            RegionID = -1;
            if (mUnLockLevel != null)
            {
                mUnLockLevel = null;
            }
            if (mLockBtn != null)
            {
                mLockBtn.onClick.RemoveListener(OnClickRegion);
                mLockBtn = null;
            }
            base.Destroy();
        }
    }
}
