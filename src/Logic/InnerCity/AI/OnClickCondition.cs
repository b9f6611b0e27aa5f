/*
 * Click condition: on Init it subscribes to the global build-click event, and when the clicked
 * object is a character with the same NpcID as its own PathingObject it dispatches
 * TriggerCondition with its ID. Condition always returns false, so it only starts the AI through
 * the event and never counts as met when another condition asks.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using System;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity.AI
{
    /// <summary>
    /// 点击的条件
    /// </summary>
    public class OnClickCondition : ConditionBase
    {
        private PathingObject pathing;
        public OnClickCondition() : base(ConditionType.BeClick)
        {
        }

        public override bool Init(int conditionID, VarStore varStore = null)
        {
            base.Init(conditionID, varStore);
            // Slot 0 is the condition record and slot 1 the PathingObject, as PathingObjectAI
            // fills them; the handler is added only when both are present.
            if(varStore != null && varStore.GetCount() > 0)
            {
                NpcConditionInfo npcConditionInfo = varStore.GetObject(0) as NpcConditionInfo;
                pathing = varStore.GetObject(1) as PathingObject;
                if(npcConditionInfo != null && pathing != null)
                {
                    API.Event.Add(EventDefine.BuildOnClick, OnClickPathObject);
                }
            }
            return true;
        }

        private void OnClickPathObject(GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            // Rewinds the event data so the type int is read from the start; the clicked object
            // follows it.
            oEvent.data.Position = 0;
            BuildUintType buildUintType = (BuildUintType)oEvent.data.GetInt();
            if(buildUintType == BuildUintType.Character)
            {
                PathingObject pathingObj = oEvent.data.GetObject() as PathingObject;
                if(pathingObj != null)
                {
                    // Matches by NpcID, so any clicked character sharing this NPC's NpcID triggers
                    // it.
                    if (pathingObj.npcInfo.NpcID.Equals(pathing.npcInfo.NpcID))
                    {
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddInt(ConditionID);
                        DispatchEvent(new BubbleEvent(TriggerCondition, varStore));
                    }
                }
            }                       
        }

        public override bool Condition(VarStore varStore = null)
        {
            return false;
        }

        public override void Destroy()
        {
            // Removal runs even when Init never subscribed.
            API.Event.Remove(EventDefine.BuildOnClick, OnClickPathObject);
            base.Destroy();
        }
    }
}
