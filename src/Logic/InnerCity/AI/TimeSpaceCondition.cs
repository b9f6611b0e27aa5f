/*
 * Interval condition: Params gives a period, a one-second repeat timer counts ticks, and when the
 * count reaches the period it dispatches TriggerCondition and starts over. The timer is named
 * after the condition ID, and Destroy looks it up by the same name to remove it.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity.AI
{
    /// <summary>
    /// 时间间隔
    /// </summary>
    public class TimeSpaceCondition : ConditionBase
    {
        //触发间距
        private float mSpaceTime;
        //已经流逝时间
        private float mSetTime;
        public TimeSpaceCondition():base(ConditionType.TimeSpace)
        {
        }

        public override bool Init(int conditionID, VarStore varStore = null)
        {
            base.Init(conditionID, varStore);
            mSetTime = 0;
            if(varStore != null && varStore.GetCount() > 0)
            {
                NpcConditionInfo npcConditionInfo = varStore.GetObject(0) as NpcConditionInfo;
                if(npcConditionInfo != null)
                {
                    mSpaceTime = API.Tools.FloatParse(npcConditionInfo.Params);
                    // A period of zero or less starts no timer, so the condition never fires and
                    // Condition stays false.
                    if(mSpaceTime > 0)
                    {
                        Helper.Timer.CreateRepeatTimer("TimeSpaceCondition" + ConditionID, 1.0f, OnUpdate);
                    }
                }
            }
            return true;
        }

        private void OnUpdate(VarStore varStore)
        {
            if (bInit)
            {
                // Counts ticks, not measured time; with a period of 2.5 the count goes 1, 2, 3 and
                // fires on the third tick.
                mSetTime += 1.0f;
                if (mSetTime >= mSpaceTime)
                {
                    VarStore triggerData = VarStore.CreateVarStore();
                    triggerData.AddInt(ConditionID);
                    DispatchEvent(new BubbleEvent(TriggerCondition, triggerData));
                    // Reset after dispatching, so a listener calling Condition during this tick
                    // sees it met.
                    mSetTime = 0;
                }
            }
        }

        public override bool Condition(VarStore varStore = null)
        {
            // Zero elapsed time reads as not met; the interval counts as met from the tick it
            // elapses until that tick's dispatch is over.
            if(bInit && mSetTime !=0 && mSpaceTime != 0)
            {
                return mSetTime >= mSpaceTime; 
            }
            return false;
        }

        public override void Destroy()
        {
            string strTime = "TimeSpaceCondition" + ConditionID;
            // Checked first because no timer exists when the period was zero or less.
            if (Helper.Timer.IsHaveTimer(strTime))
            {
                Helper.Timer.DestroyTimer(strTime);
            }
            mSetTime = 0;
            mSpaceTime = 0;
            base.Destroy();
        }
    }
}
