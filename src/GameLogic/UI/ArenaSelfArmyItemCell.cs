/*
 * Shows one of the player's own armies in an arena list through a general view built on the cell's
 * game object. SetData passes the army's general, plus the army and the cell's selection state, to
 * that view. A click on the view is re-sent as ARMYCLICKEVENT with the cell's current
 * SelfArmyInfo, and Destroy unhooks the click listener before destroying the view.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;
using Civilization.Core;

namespace Civilization.GameLogic.UI
{
    public class ArenaSelfArmyItemCell : ScrollCellBase
    {
        public const int ARMYCLICKEVENT = 2001;
        private BattleAreaSelfArmyItem showItem;

        public ArenaSelfArmyItemCell()
        {
        }

        public override void Init()
        {
            if (showItem == null)
            {
                showItem = new BattleAreaSelfArmyItem(gameObject);
            }

            if (showItem != null && !showItem.IsNull())
            {
                showItem.OnStart();
                showItem.AddEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
            }
        }

        private void OnArmyClickHandler(BubbleEventBase bEvent)
        {
            // Reads the cell's stored data instead of the event payload; data that is not a
            // SelfArmyInfo suppresses the event.
            SelfArmyInfo info = GetData() as SelfArmyInfo;
            if (info != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(info);

                DispatchEvent(new BubbleEvent(ARMYCLICKEVENT, store));
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            SelfArmyInfo info = value as SelfArmyInfo;
            // Data of another type, or a missing view, leaves the view showing whatever it held
            // before.
            if (info != null && showItem != null && !showItem.IsNull())
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(info);
                store.AddBool(Selected);

                showItem.OnShow(info.SelfGeneral, store);
            }
        }

        public override void Destroy()
        {
            if (showItem != null && !showItem.IsNull())
            {
                showItem.RemoveEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
                showItem.OnDestroy();
            }
            base.Destroy();
        }
    }
}
