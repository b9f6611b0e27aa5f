/*
 * A scroll list cell that shows one General: name, portrait, level, soldier-type badge, selection
 * mark and a row of stars. Init caches the children and hooks the drag component, SetData fills
 * them from a General and runs again each time the cell is reused, and a drag bubbles an event
 * carrying the hero and both drag objects.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HeroBoardLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event id of the bubble event raised on drag; the VarStore holds the General, the clone
        /// and the drag object, in that order.
        /// </summary>
        public const int HeroBoardPanel_DragItem = 2001;

        CText mLvl;
        //专属兵种
        CImage mSodierType;
        GridLayoutGroup mLayout;
        CImage mStar;

        public CText lblName;
        public GameObject objSelected;
        public RawImage rawImageGeneral;
        public General mItem;
        public UGUISnailDrag drag;
        public override void Init()
        {
            lblName = this.GetChild<CText>("name");
            objSelected = GetChild("Selected");
            rawImageGeneral = this.GetChild<RawImage>("image");
            drag = GetComponent<UGUISnailDrag>();
            // Assigned here with = and removed in Destroy with -=.
            drag.OnDragCallBack = DragGeneralGridCallBak;
            mLvl = this.GetChild<CText>("LevelBG/Lv");
            mSodierType = this.GetChild<CImage>("SoldierType");
            mLayout = this.GetChild<GridLayoutGroup>("Stars");
            mStar = this.GetChild<CImage>("Stars/Image");
        }

        public override void Destroy()
        {
            base.Destroy();
            lblName = null;
            rawImageGeneral = null;
            mItem = null;
            drag.OnDragCallBack -= DragGeneralGridCallBak;
            mLvl = null;
            mSodierType = null;
            mLayout = null;
            mStar = null;
        }
        /// <summary>
        /// A value that is not a General returns early and leaves the widgets showing their
        /// previous data.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mItem = value as General;
            if (mItem == null)
            {
                return;
            }
            lblName.text = API.Text.GetNameString(mItem.strID);
            // The cell's GameObject is renamed to the hero's unique ID.
            name = mItem.strUID;
            if (mItem.bFlag)
            {
                objSelected.SetActive(true);
            }
            else
            {
                objSelected.SetActive(false);
            }
            if (rawImageGeneral != null)
            {
                API.UITools.SetRawImage(rawImageGeneral, ResourceDefine.HeroPhotoPath, mItem.strPicID, "default", false, null);
            }
            if (mLvl != null)
            {
                mLvl.text = API.Text.GetUIString("UI_Level", mItem.nLevel);
            }
            if (mSodierType != null)
            {
                // The sprite name joins "SoldierType" and the soldier number, e.g. 3 gives
                // "SoldierType3".
                string spriteStr = API.StringHelper.StringBuilder("SoldierType", mItem.nSoldier);
                mSodierType.ChangeSprite(spriteStr);
            }
            // Star images are only added, never removed. When a recycled cell shows a hero with
            // fewer stars, the extra children from the earlier hero are hidden.
            if (mLayout != null && mStar != null)
            {
                // Example: nColor 3 on a cell that already has 5 star children creates none and
                // shows the first 3; nColor 6 creates one more and shows all 6.
                int num = mItem.nColor;
                int chilNum = mLayout.transform.childCount;
                if (chilNum < num)
                {
                    for (int item = chilNum; item < num; item++)
                    {
                        CreatStarItem(mStar.gameObject, mLayout.transform);
                    }
                }
                for (int i = 0; i < mLayout.transform.childCount; i++)
                {
                    mLayout.transform.GetChild(i).gameObject.SetActive(i < num);
                }
            }
        }

        /// <summary>
        /// Clones the template star under the layout with unit scale and the template's local
        /// position, then activates it; a null clone is skipped.
        /// </summary>
        void CreatStarItem(GameObject item, Transform parent)
        {
            GameObject chilld = Helper.Asset.Instantiate(item.gameObject) as GameObject;
            if (chilld == null)
            {
                return;
            }
            chilld.transform.SetParent(parent);
            chilld.transform.localScale = Vector3.one;
            chilld.transform.localPosition = item.transform.localPosition;
            chilld.gameObject.SetActive(true);
        }

        /// <summary>
        /// Packs the hero, the clone and the drag object into a VarStore and bubbles it up with
        /// HeroBoardPanel_DragItem.
        /// </summary>
        private void DragGeneralGridCallBak(GameObject objClone, GameObject drag)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mItem);
            varStore.AddObject(objClone);
            varStore.AddObject(drag);
            BubbleEvent bubbleEvent = new BubbleEvent(HeroBoardPanel_DragItem, varStore);
            DispatchEvent(bubbleEvent);
        }
    }
}
