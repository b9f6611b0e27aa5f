/*
 * Empty event dispatcher subclass with only a default constructor.
 */
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class EffectBaseHead : EventDispatcher
    {
        public EffectBaseHead()
        {
        }
    }
}
