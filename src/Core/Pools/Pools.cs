namespace Civilization.Core.Pools
{
    /// <summary>
    /// Base of the named pools kept by PoolHelper; PoolHelper sets the name when it creates one.
    /// </summary>
    public abstract class Pools
    {
        public string PoolName { get; set; }

        public abstract void Destroy();
    }
}
