/*
 * Wraps an army together with its general and area name for a sign-up list, and shows that wrapper
 * in a scroll cell. The cell passes the wrapper's general and the wrapper itself to a general
 * view. When the view is clicked, the cell bubbles ARMYCLICKEVENT with the same wrapper, so the
 * listener gets the army, city and area together.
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
    public class ArenaArmyItemCellData
    {
        /// <summary>
        /// City name and city UID are copied from the army here, so assigning a different army
        /// later through its setter does not update them; a null army throws at this point.
        /// </summary>
        public ArenaArmyItemCellData(ArmyInfo _army, General general, string areaName)
        {
            army = _army;
            mCityName = army.strPosCityName;
            mGeneral = general;
            AreaName = areaName;
            CityUID = army.strCityUID;
        }

        public string mCityName
        {
            get;
            private set;
        }
        public General mGeneral
        {
            get;
            private set;
        }
        public string AreaName
        {
            get;
            private set;
        }
        public string CityUID
        {
            get;
            private set;
        }
        public ArmyInfo army
        {
            get;
            set;
        }
        /// <summary>
        /// The constructor leaves this false; nothing in this class reads or sets it.
        /// </summary>
        public bool BChoosed;
    }

    public class ArenaSignArmyItemCell : ScrollCellBase
    {
        public const int ARMYCLICKEVENT = 2001;
        private BattleAreaSignArmyItem showItem;

        public ArenaSignArmyItemCell()
        {
        }

        public override void Init()
        {
            if (showItem == null)
            {
                showItem = new BattleAreaSignArmyItem(gameObject);
            }

            if (showItem != null && !showItem.IsNull())
            {
                showItem.OnStart();
                showItem.AddEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
            }
        }

        private void OnArmyClickHandler(BubbleEventBase bEvent)
        {
            // Sends the cell's own ArenaArmyItemCellData rather than the view's event, and sends
            // nothing if the cell holds other data.
            ArenaArmyItemCellData info = GetData() as ArenaArmyItemCellData;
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

            ArenaArmyItemCellData info = value as ArenaArmyItemCellData;
            if (info != null && showItem != null && !showItem.IsNull())
            {
                VarStore store = VarStore.CreateVarStore();
                // Only the wrapper goes into the store; unlike the self and enemy cells, no
                // selection flag is added.
                store.AddObject(info);

                showItem.OnShow(info.mGeneral, store);
            }
        }

        public override void Destroy()
        {
            // The handler is detached before the view is destroyed, then the base teardown runs.
            if (showItem != null && !showItem.IsNull())
            {
                showItem.RemoveEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
                showItem.OnDestroy();
            }

            base.Destroy();
        }
    }
}
