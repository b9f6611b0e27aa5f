using UnityEngine;

namespace Civilization.Launch.Helpers
{
    /// <summary>
    /// Keeps the game's long-lived objects across scene loads.
    /// </summary>
    public class GameDontDestroys
    {
        private static GameDontDestroys mInstance;

        public static GameDontDestroys Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GameDontDestroys();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// A component keeps its whole object.
        /// </summary>
        public void DontDestroyOnLoad(Object target)
        {
            if (target != null)
            {
                Object.DontDestroyOnLoad(target);
            }
        }
    }
}
