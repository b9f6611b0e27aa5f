/*
 * Bubble event that carries the AutoPrefabPools instance given at construction; the one event-type
 * code it defines is POOL_CREATE_COMPLETE.
 */
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.Core.Pools
{
    public class AutoPrefabEvent : BubbleEventBase
    {
        public const int POOL_CREATE_COMPLETE = 10001;

        public AutoPrefabPools pool
        { get; private set; }

        public AutoPrefabEvent(int eventtype, AutoPrefabPools pool)
            : base(eventtype)
        {
            this.pool = pool;
        }
    }
}
