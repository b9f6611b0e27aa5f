/*
 * Scroll-list cell for a hero on the advance screen. SetData fills the name, portrait, level,
 * soldier-type icon, stars and a selection marker from a General. Dragging the cell bubbles event
 * 2001, which carries that hero. Init must run before SetData, because it resolves the child
 * widgets and registers the drag callback. Refresh applies the last stored General again to redraw
 * the cell.
 */
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HeroAdvanceCell : ScrollCellBase
    {
        /// <summary>
        /// The event ID carried by the BubbleEvent that DragGeneralGridCallBak dispatches;
        /// listeners match on this number.
        /// </summary>
        public const int HeroBoardPanel_DragItem = 2001;        //拖拽英雄
        CText lblName;
        GameObject objSelected;
        RawImage rawImageGeneral;
        General general;
        UGUISnailDrag drag;

        private CText mLvl;         //等级
        private CImage mSodierType; //兵种
        private GridLayoutGroup mLayout; //星级父物体
        private CImage mStar;       //星级物体
        public HeroAdvanceCell()
        {
        }

        public override void Init()
        {
            lblName = GetChild<CText>("name");
            objSelected = GetChild("Selected");
            rawImageGeneral = GetChild<RawImage>("image");
            //Drag
            drag = this.GetComponent<UGUISnailDrag>();
            // This plain assignment replaces any callback already on the drag component.
            drag.OnDragCallBack = DragGeneralGridCallBak;
            mLvl = GetChild<CText>("LevelBG/Lv");
            mSodierType = GetChild<CImage>("SoldierType");
            mLayout = GetChild<GridLayoutGroup>("Stars");
            mStar = GetChild<CImage>("Stars/Image");
        }


        public override void Destroy()
        {
            base.Destroy();
            lblName = null;
            rawImageGeneral = null;
            general = null;
            drag.OnDragCallBack -= DragGeneralGridCallBak;
            mLvl = null;
            mSodierType = null;
            mLayout = null;
            mStar = null;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            general = value as General;
            // A null or non-General value returns early and leaves the widgets showing the
            // previous hero.
            if (general == null) return;
            lblName.text = API.Text.GetNameString(general.strID);
            // Setting a component's name sets its GameObject's name, so the cell is named after
            // its hero's UID.
            this.name = general.strUID;

            if (general.bFlag)
            {
                objSelected.SetActive(true);
            }
            else
            {
                objSelected.SetActive(false);
            }

            if (rawImageGeneral != null)
            {
                API.UITools.SetHeroImage(rawImageGeneral, general.strID);
            }
            if (mLvl != null)
            {
                mLvl.text = API.Text.GetUIString("UI_Level", general.nLevel);
            }
            if (mSodierType != null)
            {
                // The sprite name is the SoldierType prefix followed by the soldier number.
                string spriteName = API.StringHelper.StringBuilder("SoldierType", general.nSoldier);
                mSodierType.ChangeSprite(spriteName);
            }
            if (mLayout != null)
            {
                // The star display depends on the hero's color and stage and is drawn in the
                // hero-card style.
                HeroManager.Instance.SetHereStar(mLayout, general.nColor, general.nStage, HeroManager.Card_Type.HeroCard);
            }
        }

        public void Refresh()
        {
            this.SetData(general);
        }

        private void CreatStarItem(GameObject item, Transform parent)
        {
            GameObject mItem = Helper.Asset.Instantiate(item.gameObject) as GameObject;
            if (mItem == null) return;
            mItem.transform.SetParent(parent);
            mItem.transform.localScale = Vector3.one;
            mItem.transform.localPosition = item.transform.localPosition;
            mItem.gameObject.SetActive(true);
        }

        /// <summary>
        /// 拖拽回调
        /// </summary>
        /// <param name="objClone">克隆出来的对象</param>
        /// <param name="drag">拖拽脚本对象</param>
        private void DragGeneralGridCallBak(GameObject objClone, GameObject drag)
        {
            // Listeners read slot 0 as the General, slot 1 as the dragged clone and slot 2 as the
            // drag object, so the order of the adds must stay fixed.
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(general);
            var.AddObject(objClone);
            var.AddObject(drag);
            BubbleEvent infoEvent = new BubbleEvent(HeroBoardPanel_DragItem, var);
            DispatchEvent(infoEvent);
        }
    }
}
