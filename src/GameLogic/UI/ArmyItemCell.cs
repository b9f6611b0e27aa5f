/*
 * Holds a scroll-list cell for one army, plus a small holder for lists of forbidden soldier
 * subclasses and formation types. Each ArmyItemCell wraps one ArmyShowItem built over its game
 * object. SetData passes the ArmyItemCellData to it and ClearData hides it. Clicks on the show
 * item come back as events and leave the cell as ArmyPanel.QUERYARMYINFO or
 * ArmyPanel.DISSOLVEARMY, which ArmyPanel forwards to its owner.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 军队禁用的兵种与阵型
    /// </summary>
    public class ArmyForbidden
    {
        /// <summary>
        /// Stores the two list references as given; the caller's later changes to those lists show
        /// through.
        /// </summary>
        public ArmyForbidden(List<SoldierSubClassEnum> soldier,List<int> formation)
        {
            forbiddenSoldierSubClass = soldier;
            forbiddenFormationType = formation;
        }


        //禁止士兵类型
        public List<SoldierSubClassEnum> forbiddenSoldierSubClass
        {
            private set;
            get;
        }

        //禁止阵型类型
        public List<int> forbiddenFormationType
        {
            private set;
            get;
        }

    }

    public class ArmyItemCell : ScrollCellBase
    {

        private HeroItem heroItem;
        private CText mCityName;
        private CText mAreaName;

        private ArmyShowItem showItem;

        public ArmyItemCell() : base()
        {
        }

        public override void Init()
        {
            // Init may run again on a reused cell; the existing show item is kept, already
            // started and listened to.
            if (showItem != null)
            {
                return;
            }
            // The show item is started and listened to only when IsNull reports false; otherwise
            // SetData and Destroy skip it.
            showItem = new ArmyShowItem(gameObject);
            if (showItem != null && !showItem.IsNull())
            {
                showItem.OnStart();
                showItem.AddEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
                showItem.AddEventListener(ArmyShowItem.OnClickDissolveEventID, OnClickDissolveHandler);
            }
        }

        private void OnArmyClickHandler(BubbleEventBase bEvent)
        {
            // GetData returns what SetData last stored, so a click acts on the army this reused
            // cell currently shows.
            var cellData = GetData() as ArmyItemCellData;
            if (cellData != null && cellData.mGeneral != null)
            {
                // Payload order is city UID, army ID, a 0, and then the index only when it is not
                // -1, so a reader must accept three or four values.
                VarStore aVar = VarStore.CreateVarStore();
                aVar.AddString(cellData.CityUID);
                aVar.AddString(cellData.mGeneral.strArmyID);
                aVar.AddInt(0);
                if (cellData.index != -1)
                {
                    aVar.AddInt(cellData.index);
                }
                DispatchEvent(new UIEvent(ArmyPanel.QUERYARMYINFO, aVar));
            }
        }

        private void OnClickDissolveHandler(BubbleEventBase bEvent)
        {
            var cellData = GetData() as ArmyItemCellData;
            // Dissolving needs an army as well as a general; the whole cell data object is passed
            // on, so the receiver can read city, general and army.
            if (cellData != null && cellData.mGeneral != null && cellData.army != null)
            {
                VarStore aVar = VarStore.CreateVarStore();
                aVar.AddObject(cellData);
                DispatchEvent(new UIEvent(ArmyPanel.DISSOLVEARMY, aVar));
            }
        }

        public override void SetData(object value)
        {
            // The base stores the value first, so GetData in the click handlers matches what is
            // drawn.
            base.SetData(value);
            var data = value as ArmyItemCellData;
            if (data != null && data.mGeneral != null && showItem != null && !showItem.IsNull())
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(data);
                showItem.OnShow(data.mGeneral, var);
                // Selected is applied again on each SetData, since the same cell shows different
                // rows.
                showItem.SetSelectState(Selected);
            }
        }

        public override void ClearData()
        {
            base.ClearData();

            if (showItem != null)
                showItem.OnHide();
        }

        public override void Destroy()
        {
            // Listeners are removed before OnDestroy, so no click reaches this cell while the show
            // item is torn down.
            if (showItem != null && !showItem.IsNull())
            {
                showItem.RemoveEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
                showItem.RemoveEventListener(ArmyShowItem.OnClickDissolveEventID, OnClickDissolveHandler);
                showItem.OnDestroy();
            }
            base.Destroy();
        }
    }

}
