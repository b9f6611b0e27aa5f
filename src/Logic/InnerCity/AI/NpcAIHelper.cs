/*
 * Central factory and registry for NPC AI: it looks up AI, condition and action config records
 * through serializers fetched lazily from the game API, builds condition objects by numeric type,
 * hands out shared action instances by ActionType, and creates one PathingObjectAI per NPC. Init
 * must run before CreateAction can return anything, since the action table starts empty. Every AI
 * it creates is kept in a list so Destroy can tear down all AIs first and then all shared actions.
 */
using Civilization.Core.Interface;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity.AI
{
    public class NpcAIHelper : IDestroy
    {
        /// <summary>
        /// 场景对象列表
        /// </summary>
        private List<ObejctAI> mSceneObject;
        /// <summary>
        /// One instance per ActionType; CreateAction returns this same object to every AI, so any
        /// state an action held would be seen by all callers.
        /// </summary>
        private Dictionary<ActionType, ActionBase> mActions;
        private NpcAIConfSerializer _AIconfSerializer;
        private NpcConditionSerializer _conditionSerializer;
        private NpcActionSerializer _actionSerializer;

        public NpcAIHelper()
        {
            mSceneObject = new List<ObejctAI>();
            mActions = new Dictionary<ActionType, ActionBase>();
        }

        /// <summary>
        /// Fetched on first use and cached; if the API returns null, the lookup is tried again on
        /// the next access.
        /// </summary>
        NpcAIConfSerializer AIconfSerializer
        {
            get
            {
                if (_AIconfSerializer == null)
                {
                    _AIconfSerializer = API.Serial.GetSerializer<NpcAIConfSerializer>();
                }
                return _AIconfSerializer;
            }
        }
        NpcConditionSerializer conditionSerializer
        {
            get
            {
                if(_conditionSerializer == null)
                {
                    _conditionSerializer = API.Serial.GetSerializer<NpcConditionSerializer>();
                }
                return _conditionSerializer;
            }
        }
        NpcActionSerializer actionSerializer
        {
            get
            {
                if(_actionSerializer == null)
                {
                    _actionSerializer = API.Serial.GetSerializer<NpcActionSerializer>();
                }
                return _actionSerializer;
            }
        }

        public void Init()
        {
            // Registers the animation action under PlayAnimation; calling Init twice on the same
            // helper makes Dictionary.Add throw, since the key already exists.
            mActions.Add(ActionType.PlayAnimation, new AnimationAction());
        }
        /// <summary>
        /// 根据条件类型创建条件
        /// </summary> 
        public ConditionBase CreateCondition(int type)
        {
            // Maps the config's numeric condition type to a new object: 0 time interval, 1
            // position, 2 click; any other value yields null, which PathingObjectAI skips. Each
            // call makes a fresh instance, unlike actions.
            switch (type)
            {
                case 0: return new TimeSpaceCondition();
                case 1: return new PositionCondition();
                case 2: return new OnClickCondition();
                default:
                    break;
            }
            return null;
        }

        public ActionBase CreateAction(int type)
        {
            if(mActions != null)
            {
                ActionBase actionBase = null;
                // The int is cast straight to ActionType, so config type numbers must match the
                // enum's values; an unregistered type returns null.
                if(mActions.TryGetValue((ActionType)type, out actionBase))
                {
                    return actionBase;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取对象ai配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NpcAIConfInfo GetNpcAIConfInfo(int id)
        {
            // Null when no serializer is available.
            if(AIconfSerializer != null)
            {
                return AIconfSerializer.GetNpcAIConfInfo(id);
            }
            return null;
        }

        public NpcConditionInfo GetNpcConditionInfo(int id)
        {
            if(conditionSerializer != null)
            {
                return conditionSerializer.GetNpcCondition(id);
            }
            return null;
        }

        public NpcActionInfo GetNpcActionInfo(int id)
        {
            if(actionSerializer != null)
            {
                return actionSerializer.GetNpcAction(id);
            }
            return null;
        }
        /// <summary>
        /// Every AI made here is kept until Destroy, so NPCs sharing one AI config ID each keep
        /// their own.
        /// </summary>
        public PathingObjectAI  CreatePathingObject(PathingObject pathing, int id)
        {
            // Returns null and registers nothing when the id has no AI config.
            NpcAIConfInfo aiconfinf = GetNpcAIConfInfo(id);
            if (aiconfinf != null)
            {
                PathingObjectAI pa = new PathingObjectAI(aiconfinf, pathing);
                // Init runs before the AI is stored and wires up its conditions through this
                // helper, so a condition can already fire during Init (a position condition whose
                // NPC already stands on its spot) before the caller gets the returned object.
                pa.Init(this);
                mSceneObject.Add(pa);
                return pa;
            }
            return null;
        }

        public void Destroy()
        {
            if(mSceneObject != null)
            {
                // AIs are destroyed first, which removes their condition listeners, then the
                // shared actions.
                foreach(ObejctAI sc in mSceneObject)
                {
                    sc.Destroy();
                }
                mSceneObject.Clear();
            }
            if(mActions != null)
            {
                foreach(KeyValuePair<ActionType, ActionBase> Kv in mActions)
                {
                    Kv.Value.Destroy();
                }
                mActions.Clear();
            }
        }
    }
}
