/*
 * Position condition: the target point is parsed from the condition record's Params, and on every
 * frame the NPC's distance to it is checked. Within 0.1 units it counts as met and dispatches
 * TriggerCondition, so it fires again on each frame the NPC stays there. Init also checks once at
 * once, and Destroy unregisters the frame callback and resets the target.
 */
using Civilization.Core.Var;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using UnityEngine;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity.AI
{
    public class PositionCondition : ConditionBase
    {
        private bool isTrigger;
        /// <summary>
        /// 位置初始为Vector3.max
        /// </summary>
        private Vector3 mPosition = GameDefine.VECOTR3_MAX;
        private PathingObject pathing;
        public PositionCondition() : base(ConditionType.SpecialPosition)
        {
        }

        public override bool Init(int conditionID, VarStore varStore = null)
        {
            base.Init(conditionID, varStore);
            if(varStore!=null && varStore.GetCount()>0)
            {
                NpcConditionInfo npcConditionInfo = varStore.GetObject(0) as NpcConditionInfo;
                pathing = varStore.GetObject(1) as PathingObject;
                if(npcConditionInfo != null && pathing != null)
                {
                    mPosition = API.StringHelper.Vector3Parse(npcConditionInfo.Params);
                    // Example: an NPC at (1, 0, 0.05) and a target at (1, 0, 0) are 0.05 apart,
                    // under 0.1, so it fires now rather than waiting for the first frame.
                    if(Vector3.Distance(pathing.transform.position, mPosition) < 0.1f)
                    {
                        isTrigger = true;
                        VarStore triggerData = VarStore.CreateVarStore();
                        triggerData.AddInt(ConditionID);
                        DispatchEvent(new BubbleEvent(TriggerCondition, triggerData));
                    }
                    // Registered whenever the record and object are present, even if it already
                    // fired above, so the per-frame check keeps isTrigger current as the NPC
                    // moves.
                    API.UpdateFrame.Add(this, OnUpdate);

                }
            }
            return true;
        }

        private void OnUpdate(BubbleEventBase bEvent)
        {
            if (bInit && pathing != null)
            {
                if (Vector3.Distance(pathing.transform.position, mPosition) < 0.1f)
                {
                    isTrigger = true;
                    VarStore triggerData = VarStore.CreateVarStore();
                    triggerData.AddInt(ConditionID);
                    DispatchEvent(new BubbleEvent(TriggerCondition, triggerData));
                }
                else
                {
                    // Leaving the spot clears the flag without any event, so Condition turns false
                    // for later checks.
                    isTrigger = false;
                }
            }
        }

        public override bool Condition(VarStore varStore = null)
        {
            if (bInit)
            {
                // Reflects the last check, from Init or the latest frame, not the NPC's position
                // at this instant.
                return isTrigger;
            }
            return false;
        }
        public override void Destroy()
        {
            API.UpdateFrame.Remove(this);
            isTrigger = false;
            mPosition = GameDefine.VECOTR3_MAX;
            base.Destroy();
        }
    }
}
