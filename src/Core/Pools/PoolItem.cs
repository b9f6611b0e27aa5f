namespace Civilization.Core.Pools
{
    /// <summary>
    /// One object kept by a pool.
    /// </summary>
    public class PoolItem
    {
        public UnityEngine.Object ItemObejct { get; private set; }

        public PoolItem(UnityEngine.Object item)
        {
            ItemObejct = item;
        }
    }
}
