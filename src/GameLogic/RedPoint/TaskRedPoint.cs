/*
 * Mirrors the task red-point event: each OnTaskRedPointChange carries the new state as its first
 * bool, which becomes Value. Init only subscribes and sets no value itself.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.RedPoint
{
    public class TaskRedPoint : BaseRedPoint
    {
        public TaskRedPoint() : base(RedPointType.RED_TYPE_TASK)
        {
            
        }

        public override bool Init()
        {
            API.Event.Add(EventDefine.OnTaskRedPointChange, OnTaskRecordChange);
            return true;
        }

        void OnTaskRecordChange(GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                // Events with null or empty data are ignored, so the previous state is kept.
                if (oEvent.data != null && oEvent.data.GetCount() > 0)
                {
                    Value = oEvent.data.GetBool(0);
                }
            }
        }

        public override void Destroy()
        {
            API.Event.Remove(EventDefine.OnTaskRedPointChange, OnTaskRecordChange);
            base.Destroy();
        }
    }
}
