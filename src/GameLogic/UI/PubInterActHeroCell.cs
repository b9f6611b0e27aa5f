/*
 * Shows a General as a prop icon inside a scroll-list cell. Init adds a PropItemBase to the
 * "PropItem" child. SetData stores the general and hands it to that item along with a click
 * callback. A click then dispatches a UIEvent with OnClickPropItemID that carries the stored
 * general. A value that isn't a General goes only to the base cell.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class PubInterActHeroCell : ScrollCellBase
    {
        private PropItemBase mPropItem;
        public const int OnClickPropItemID = 20007;
        private General mGeneral;
        public override void Init()
        {
            var iconGo = GetChild("PropItem");
            if (iconGo != null)
            {
                mPropItem = iconGo.AddComponent<PropItemBase>();
            }
        }

        private void OnClickPropItem()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mGeneral);
            DispatchEvent(new UIEvent(OnClickPropItemID, vs));
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            var data = value as General;
            if (data != null)
            {
                mGeneral = data;
                if (mPropItem != null)
                {

                    // The callback reads mGeneral when it fires, so it reports whichever general
                    // this cell was last given.
                    mPropItem.Init(OnClickPropItem);
                    mPropItem.SetData(data, true);
                }
            }
        }

        public override void Destroy()
        {
            // Tears down the added prop item before the base cell is destroyed.
            if (mPropItem != null)
                mPropItem.Destroy();
            base.Destroy();
        }
    }
}
