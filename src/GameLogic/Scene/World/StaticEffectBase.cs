/*
 * Gives every static effect its own named GameObject in the constructor, before any subclass body
 * runs, and adds the abstract CheckMutex spacing test.
 */
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public abstract class StaticEffectBase :EffectBase
    {
        public StaticEffectBase(string name)
        {
            this.gameObject = new GameObject(name);
        }
        public abstract bool CheckMutex(Vector3 cameraPos);
    }
}
