using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// Base of the config tables stored as assets. The table manager keeps a loaded table while it
    /// is used: each get calls Reset, and a table that Check finds idle is destroyed.
    /// </summary>
    public class Serializer : ScriptableObject
    {
        private float m_time = 0;
        private float DESTROY_TIME = 120f;

        /// <summary>
        /// True once more than 120 seconds have passed since the last Reset.
        /// </summary>
        public bool Check(float currentTime)
        {
            return (currentTime - m_time) > DESTROY_TIME;
        }

        public void Reset()
        {
            m_time = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Tables drop their rows, then call this to destroy the asset copy.
        /// </summary>
        public virtual void Destroy()
        {
            Object.Destroy(this);
        }
    }
}
