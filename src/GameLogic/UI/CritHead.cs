/*
 * Empty class with only a no-argument constructor.
 */
using Civilization.GameLogic.Scene.Fight;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class CritHead
    {
        public CritHead()
        {
        }
    }
}
