namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Marks an object made by a ScrollRectPool, and names the pool it goes back to.
    /// </summary>
    public class PoolObject : MonoBehaviour
    {
        public ScrollRectPool pool;
    }
}
