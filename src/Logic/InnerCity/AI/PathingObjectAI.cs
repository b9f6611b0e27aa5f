/*
 * Runs the rules of one moving NPC: Init builds a condition object for each condition ID in the AI
 * config and listens for its trigger event. When any condition fires, the handler asks every other
 * condition through Condition and, if all hold, runs each configured action in order against the
 * NPC. Conditions are keyed by their config ID and live until Destroy unsubscribes and destroys
 * them.
 */
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using System;
using System.Collections.Generic;

namespace Civilization.Logic.InnerCity.AI
{
    public class PathingObjectAI : ObejctAI
    {
        /// <summary>
        /// 条件列表
        /// </summary>
        private Dictionary<int, ConditionBase> conditions;

        public PathingObjectAI(NpcAIConfInfo npcAIConfInfo, PathingObject pathing) : base(npcAIConfInfo)
        {
            this.pathingObject = pathing;
            this.conditions = new Dictionary<int, ConditionBase>();
        }

        public PathingObject pathingObject { get; private set; }
        public override bool  Init (NpcAIHelper helper)
        {
            if(base.Init (helper))
            {
                SetCondition();
                return true;
            }
            return false;
        }

        protected override void SetCondition()
        {
            if (npcAIConfInfo != null && npcAIConfInfo.Conditions != null && npcAIConfInfo.Conditions.Count > 0)
            {
                NpcConditionInfo npcInfo = null;
                ConditionBase cb = null;
                for (int i = 0; i < npcAIConfInfo.Conditions.Count; i++)
                {
                    // Config IDs with no condition record or an unknown type are skipped rather
                    // than stopping the whole setup.
                    npcInfo = npcAIHelper.GetNpcConditionInfo(npcAIConfInfo.Conditions[i]);
                    if (npcInfo != null)
                    {
                        cb = npcAIHelper.CreateCondition(npcInfo.Type);
                        if (cb != null)
                        {
                            conditions.Add(npcInfo.ID, cb);
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(npcInfo);
                            varStore.AddObject(pathingObject);
                            // The listener is attached before Init because a condition such as the
                            // position check can dispatch from inside Init.
                            cb.AddEventListener(ConditionBase.TriggerCondition, OnTriggerHandler);
                            cb.Init(npcInfo.ID, varStore);
                        }
                    }
                }
            }
        }

        private void OnTriggerHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent bevent = bEvent is BubbleEvent ? bEvent as BubbleEvent : null;
                if(bevent != null && bevent.data != null && bevent.data.GetCount() > 0)
                {
                    // The firing condition is exempt from the check and every other one must
                    // report true. Example: with a click and a position condition, a click runs
                    // the actions only while the NPC stands at the position, since the click's own
                    // Condition is always false but is skipped here.
                    int id = bevent.data.GetInt(0);
                    bool isAllTri = true;
                    // With a single condition nothing else is checked, so every trigger runs the
                    // actions.
                    foreach (KeyValuePair<int, ConditionBase> cd in conditions)
                    {
                        if (cd.Key.Equals(id))
                        {
                            continue;
                        }
                        else
                        {
                            if (!cd.Value.Condition())
                            {
                                isAllTri = false;
                                break;
                            }
                        }
                    }
                    if (isAllTri)
                    {
                        if (npcAIConfInfo != null && npcAIConfInfo.Actions != null && npcAIConfInfo.Actions.Count > 0)
                        {
                            NpcActionInfo npcInfo = null;
                            for (int i = 0; i < npcAIConfInfo.Actions.Count; i++)
                            {
                                npcInfo = npcAIHelper.GetNpcActionInfo(npcAIConfInfo.Actions[i]);
                                if (npcInfo != null)
                                {
                                    // Actions are shared instances from the helper; each call gets
                                    // a fresh VarStore with the action record in slot 0 and the
                                    // NPC in slot 1.
                                    ActionBase action = npcAIHelper.CreateAction(npcInfo.Type);
                                    if (action != null)
                                    {
                                        VarStore varStore = VarStore.CreateVarStore();
                                        varStore.AddObject(npcInfo);
                                        varStore.AddObject(pathingObject);
                                        action.DoAction(npcInfo.ID, varStore);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void Destroy()
        {
            if(conditions != null)
            {
                foreach (KeyValuePair<int, ConditionBase> cd in conditions)
                {
                    // Each condition is unsubscribed and destroyed; the base then clears the
                    // config, so GetAIConfID returns 0 afterwards.
                    cd.Value.RemoveEventListener(ConditionBase.TriggerCondition, OnTriggerHandler);
                    cd.Value.Destroy();
                }
                conditions.Clear();
            }
            base.Destroy();
        }

    }
}
