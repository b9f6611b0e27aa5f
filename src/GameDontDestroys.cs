using System.Collections.Generic;
using UnityEngine;

namespace Civilization
{
    /// <summary>
    /// Marks the game's lasting objects to survive scene loads and keeps a list of them. A
    /// component given here keeps its whole GameObject, as Unity does.
    /// </summary>
    public class GameDontDestroys
    {
        private static GameDontDestroys mInstance = new GameDontDestroys();

        public static GameDontDestroys Instance
        {
            get { return mInstance; }
        }

        private List<Object> mObjects = new List<Object>();

        public void DontDestroyOnLoad(Object target)
        {
            if (target == null || mObjects.Contains(target))
            {
                return;
            }
            Object.DontDestroyOnLoad(target);
            mObjects.Add(target);
        }
    }
}
