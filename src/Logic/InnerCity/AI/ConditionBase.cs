/*
 * Base for AI trigger conditions: each keeps its ConditionType, an ID and an init flag, and as an
 * event dispatcher it announces TriggerCondition to listeners such as PathingObjectAI, which also
 * polls Condition to see whether other conditions hold. Init must run before subclasses rely on
 * ConditionID or bInit, and Destroy clears both.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.Logic.InnerCity.AI
{
    public abstract class ConditionBase : EventDispatcher
    {
        /// <summary>
        /// Event code that subclasses dispatch when they fire; the event data carries the
        /// condition's ID as its first int.
        /// </summary>
        public const int TriggerCondition = 10001;
        private ConditionType conditionType;
        /// <summary>
        /// 条件判断
        /// </summary>
        public abstract bool Condition(VarStore varStore = null);
        public ConditionBase(ConditionType type)
        {
            this.conditionType = type;
        }

        protected int ConditionID { get; private set; }

        protected bool bInit { get; private set; }
        /// <summary>
        /// 条件初始化
        /// </summary>
        public virtual bool Init(int conditionID, VarStore varStore = null)
        {
            this.ConditionID = conditionID;
            bInit = true;
            return true;
        }

        public ConditionType GetConditionType()
        {
            return conditionType;
        }

        public override void Destroy()
        {
            bInit = false;
            this.ConditionID = 0;
            base.Destroy();
        }
    }
}
