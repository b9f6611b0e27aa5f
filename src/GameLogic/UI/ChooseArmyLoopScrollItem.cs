/*
 * ArmyItem holds one candidate army for a march, with a display string for travel time or
 * reachability worked out at construction. ChooseArmyLoopScrollItem is a scroll cell that wraps a
 * ChooseArmyItem view. When given an ArmyItem, it shows a copy of the army's general with soldier
 * capacity and stamina computed for the march destination. A click on the view is forwarded as
 * bubble event 2001, carrying the cell's data. Init must run before SetData and clicks, because it
 * creates the wrapped view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.ServerData;
using UnityEngine.UI.Extends;
using UnityEngine.UI;

using Civilization.GameLogic.Scene.World;
using UnityEngine;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;


namespace Civilization.GameLogic.UI
{ 
    /// <summary>
    /// Row model for the army chooser; the march-context flags are copied from the
    /// ChooseArmyLogicBase that is passed in.
    /// </summary>
    public class ArmyItem
    {


        public string ArmyPos
        {
            get;
            private set;
        }

        public long Timer
        {
            get;
            private set;
        }

        public int CanReach
        {
            get;
            private set;
        }
        /// <summary>
        /// 行军时间战报。用户显示
        /// </summary>
        public string StrTimer
        {
            get;
            private set;
        }

        public List<IntVector2> areaList
        {
            get; private set;
        }
        
        /// <summary>
        /// Total soldier figure, filled in by ChooseArmyLoopScrollItem.SetData rather than by the
        /// constructors.
        /// </summary>
        public int Siege;

        public bool bInnerCity {get;private set;}

        public bool RealArmy { get; private set; }
        public ArmyForbidden ArmyForbidden{ get; protected set; }
        public int CanMarch = 1;

        public IntVector2 TargetPos { get; protected set; }
        public MarchType MarchT { get; protected set; }
        public ArmyInfo army;

        public ArmyItem() { }

        /// <summary>
        /// CanReach 1 with a known timer formats the time. CanReach -1 shows the can't-reach text.
        /// A timer of long.MaxValue otherwise shows "???". Any other case also shows the
        /// can't-reach text. A null logicBase leaves the context flags at their defaults.
        /// </summary>
        public ArmyItem(ArmyInfo info, int canreach, long timer, List<IntVector2> areas,IntVector2 targetPos, ChooseArmyLogicBase logicBase)
        {
            TargetPos = targetPos;
            army = info;
            ArmyPos = info.strPosCityName;
            CanReach = canreach;
            Timer = timer;
            areaList = areas;
            if (logicBase != null)
            {
                bInnerCity = logicBase.bInnerCity;
                RealArmy = logicBase.RealArmy;
                ArmyForbidden = logicBase.ArmyForbidden;
                MarchT = logicBase.MarchT;
            }

            if (CanReach == 1 && Timer != long.MaxValue)
            {
                // Seconds are added to a midnight DateTime and only hours, minutes and seconds are
                // printed, e.g. 3725 gives 01:02:05. Whole days are dropped, so 90000 seconds also
                // gives 01:00:00.
                DateTime date = new DateTime().AddSeconds(Timer);

                string str = API.StringHelper.StringBuilder(date.Hour.ToString("00"), ":" , date.Minute.ToString("00") , ":" , date.Second.ToString("00"));
                StrTimer = str;
            }
            else if (CanReach == -1)     //不能到达
            {
                StrTimer = API.Text.GetUIString("ChooseArmyPanel_CantReach");
            }
            else if (timer == long.MaxValue)   //没发送测试
            {
                StrTimer = "???";
            }
            else
            {
                StrTimer = API.Text.GetUIString("ChooseArmyPanel_CantReach");
            }

            
        }

        /// <summary>
        /// Same rules without a path or target: areaList stays null, so SetData uses TargetPos as
        /// the destination.
        /// </summary>
        public ArmyItem(ArmyInfo info, int canreach, long timer, ChooseArmyLogicBase logicBase)
        {
            army = info;
            ArmyPos = info.strPosCityName;
            CanReach = canreach;
            Timer = timer;
            if (logicBase != null)
            {
                bInnerCity = logicBase.bInnerCity;
                RealArmy = logicBase.RealArmy;
                ArmyForbidden = logicBase.ArmyForbidden;
                MarchT = logicBase.MarchT;
            }

            if (CanReach == 1 && Timer != long.MaxValue)
            {
                DateTime date = new DateTime().AddSeconds(Timer);

                string str = API.StringHelper.StringBuilder(date.Hour.ToString("00"), ":" , date.Minute.ToString("00") , ":" , date.Second.ToString("00"));
                StrTimer = str;
            }
            else if (CanReach == -1)     //不能到达
            {
                StrTimer = API.Text.GetUIString("ChooseArmyPanel_CantReach");
            }
            else if (timer == long.MaxValue)   //没发送测试
            {
                StrTimer = "???";
            }
            else
            {
                StrTimer = API.Text.GetUIString("ChooseArmyPanel_CantReach");
            }


        }
    }

    

    /// <summary>
    /// Scroll cell that turns a click on its army view into a bubble event other handlers can
    /// catch.
    /// </summary>
    public class ChooseArmyLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event id dispatched when an army row is clicked.
        /// </summary>
        public const int ChooseArmyPanel_ChooseArmy = 2001;

        private ChooseArmyItem mchooseArmyItem;
        public ChooseArmyLoopScrollItem()
        {

        }

        /// <summary>
        /// The wrapped view is created only once; the click listener is attached only when that
        /// view reports it is not null.
        /// </summary>
        public override void Init()
        {
            if (mchooseArmyItem == null)
            {
                mchooseArmyItem = new ChooseArmyItem(base.gameObject);
            }

            if (mchooseArmyItem != null && !mchooseArmyItem.IsNull())
            {
                mchooseArmyItem.AddEventListener(ChooseArmyItem.ArmyItemOnClick, OnClickArmyItemHanlder);
                mchooseArmyItem.OnStart();
            }

        }

        /// <summary>
        /// The cell's current data, set by SetData, is packed into a VarStore and bubbled up under
        /// ChooseArmyPanel_ChooseArmy.
        /// </summary>
        private void OnClickArmyItemHanlder(BubbleEventBase bEvent)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(GetData());
           
            BubbleEvent armyEvent = new BubbleEvent(ChooseArmyPanel_ChooseArmy, vs);
            DispatchEvent(armyEvent);
        }

        /// <summary>
        /// Unhooks the click listener before destroying the view, then runs base cleanup.
        /// </summary>
        public override void Destroy()
        {
            if (mchooseArmyItem != null && !mchooseArmyItem.IsNull())
            {
                mchooseArmyItem.RemoveEventListener(ChooseArmyItem.ArmyItemOnClick, OnClickArmyItemHanlder);
                mchooseArmyItem.Destroy();
            }

            base.Destroy();
        }

        public override void ClearData()
        {
            if (mchooseArmyItem != null)
            {
                mchooseArmyItem.OnHide();
            }

            base.ClearData();
        }

        public override void SetData(object value)
        {
            // Base SetData runs first so that GetData in the click handler returns this item even
            // if validation below stops early.
            base.SetData(value);

            ArmyItem item = value as ArmyItem;

            if (item == null || item.army == null || string.IsNullOrEmpty(item.army.generalUID))
            {
                LogHelper.LogWarning("ArmyItem is NULL at ChooseArmyLoopScrollItem.SetData()");
                return;
            }

            GeneralInfoService GeneralService = API.DataService.Get<GeneralInfoService>();
            ArmyInfoService ArmyService = API.DataService.Get<ArmyInfoService>();
            if (GeneralService != null && ArmyService!=null)
            {
                General General = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(item.army.generalUID);

                if (General == null)
                {
                    LogHelper.LogWarning("General is NULL at ChooseArmyLoopScrollItem.SetData()");
                    return;
                }
                int posX = 0;
                int posY = 0;

                // The destination is the last cell of the area list when there is one, otherwise
                // the target position.
                if (item.areaList != null && item.areaList.Count > 0)
                {
                    posX= item.areaList[item.areaList.Count - 1].x;
                    posY = item.areaList[item.areaList.Count - 1].y;
                }
                else
                {
                    posX = item.TargetPos.x;
                    posY = item.TargetPos.y;
                }
                
                if (mchooseArmyItem != null && !mchooseArmyItem.IsNull())
                {

                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddObject(item);
                    // A clone is changed so the general held by the service is not touched. Its
                    // current soldiers come from the army, and its max soldiers and stamina come
                    // from GetMaxMaxSoldiers for the destination, which also returns the total
                    // written to Siege.
                    General couldGeneral = General.Clone();
                    couldGeneral.nCurSoldiers = item.army.nSoldiers;

                    int totalSolider=0;
                    float sta=0f;
                    int maxSta=0;
                    couldGeneral.nMaxSoldiers = ArmyService.GetMaxMaxSoldiers(General.strArmyID, posX, posY, ref totalSolider, ref sta, ref maxSta);
                    couldGeneral.nStamina = sta;
                    couldGeneral.nMaxStamina = maxSta;
                    item.Siege = totalSolider;
                    mchooseArmyItem.OnShow(couldGeneral, vs);
                }
            }
        }
    }
}
