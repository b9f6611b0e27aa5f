/*
 * Month-reward page: Open keeps the caller's slot-0 object, adds the MonthReward sub-panel code at
 * slot 1 and hands that store to WeekMonthRewardUIBase.Open, which shows the month list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using System;
using Civilization.GameLogic.Delegate;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    public class MonthRewardUI : WeekMonthRewardUIBase
    {
        public MonthRewardUI(GameObject go)
            : base(go)
        {
           
        }


        public override void Open(VarStore store)
        {
            // A null or empty store does nothing, not even base.Open. Setting ShowType below
            // repeats the fill the base class already did.
            if (store != null && store.GetCount() > 0)
            {
                VarStore newStore = VarStore.CreateVarStore();
                newStore.AddObject(store.GetObject(0));
                newStore.AddInt((Int32)WelfarePanel.SubPanel.MonthReward);
                base.Open(newStore);
                ShowType = WelfarePanel.SubPanel.MonthReward;
            }
        }


    }
}
