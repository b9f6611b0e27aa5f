/*
 * Week-reward page: Open repacks the caller's store with its slot-0 object and the WeekReward
 * sub-panel code, then has WeekMonthRewardUIBase show the week list.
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
    public class WeekRewardUI:WeekMonthRewardUIBase
    {
        public WeekRewardUI(GameObject go)
            : base(go)
        {
           
        }

        public override void Open(VarStore store)
        {
            // A null or empty store skips everything, including base.Open. Setting ShowType after
            // base.Open fills the list a second time.
            if (store != null && store.GetCount() > 0)
            {
                VarStore newStore =VarStore.CreateVarStore();
                newStore.AddObject(store.GetObject(0));
                newStore.AddInt((Int32)WelfarePanel.SubPanel.WeekReward);
                base.Open(newStore);
                ShowType = WelfarePanel.SubPanel.WeekReward;
            }
        }
    }
}
