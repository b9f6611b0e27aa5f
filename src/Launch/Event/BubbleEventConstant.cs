using Civilization.Core.Pools;

namespace Civilization.Launch.Event
{
    public class BubbleEventConstant
    {
        public enum BubbleEventConstantEnum : uint
        {
            /// <summary>
            /// An AutoPrefabPools has loaded its prefab.
            /// </summary>
            PREFAB_CREATE_COMPLETE = AutoPrefabEvent.POOL_CREATE_COMPLETE,
        }
    }
}
