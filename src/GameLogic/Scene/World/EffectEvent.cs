/*
 * Event that carries the effect it concerns; WORLDMAP_EFFECT_DEAD is the type raised by Dead and
 * handled by StaticEffectManager.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class EffectEvent : BubbleEventBase
    {
        public const int WORLDMAP_EFFECT_DEAD = 1001;
        public EffectBase coluds;
        public EffectEvent(int type,EffectBase coluds) :base(type)
        {
            this.coluds = coluds;
        }
    }
}
