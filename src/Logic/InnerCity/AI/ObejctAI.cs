/*
 * Abstract base for a per-object AI that holds one AI config record and the helper it was
 * initialised with. Subclasses build their conditions in SetCondition, which the base never calls
 * itself; PathingObjectAI calls it from Init after the base has stored the helper.
 */
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using Civilization.Core.Interface;

namespace Civilization.Logic.InnerCity.AI
{
    /// <summary>
    /// 对象ai
    /// 就近搜寻配置信息来根据情况响应事件
    /// </summary>
    public abstract class ObejctAI : IDestroy
    {
        protected abstract void SetCondition();

        public ObejctAI(NpcAIConfInfo confInfo)   
        {
            this.npcAIConfInfo = confInfo;
        }


        /// <summary>
        /// 配置表信息
        /// </summary>
        protected NpcAIConfInfo npcAIConfInfo { get; private set; }

        public bool bInit { get; private set; }

        protected NpcAIHelper npcAIHelper { get; private set; }


        public virtual bool Init(NpcAIHelper helper)
        {
            this.npcAIHelper = helper;
            bInit = true;
            return true;
        }

        public int GetAIConfID()
        {
            // Returns 0 before Init or after Destroy, since Destroy clears both the flag and the
            // config.
            if (bInit && npcAIConfInfo != null)
            {
                return npcAIConfInfo.ID;
            }
            return 0;
        }

        public virtual void Destroy()
        {
            bInit = false;
            this.npcAIConfInfo = null;
        }
    }
}
