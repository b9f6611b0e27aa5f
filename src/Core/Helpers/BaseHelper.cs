/*
 * Holds one ISystem handler that a subclass sets through Init, and forwards Prior and the load,
 * unload and destroy calls to it. Without a handler each call does nothing and Prior is 0.
 */
using Civilization.Core.Interface;

/// <summary>
/// 基类监听器(所有其他类的基类)
/// </summary>

namespace Civilization.Core.Helpers
{
    public abstract class BaseHelper
    {
        private ISystem m_handler;
        public virtual int Prior { get { if (m_handler != null) { return m_handler.GetPriorValue(); } return 0; } }

        protected BaseHelper()
        {

        }

        protected virtual void Init(ISystem handler)
        {
            m_handler = handler;
        }

        public virtual void OnSystemDestroy()
        {
            if (m_handler != null)
            {
                m_handler.OnSystemDestroy();
                // Cleared after destroy, so any later load, unload or destroy call does nothing.
                m_handler = null;
            }
        }

        public virtual void OnSystemLoad()
        {
            if (m_handler != null)
            {
                m_handler.OnSystemLoad();
            }
        }

        public virtual void OnSystemUnload()
        {
            if (m_handler != null)
            {
                m_handler.OnSystemUnload();
            }
        }

    }
}
