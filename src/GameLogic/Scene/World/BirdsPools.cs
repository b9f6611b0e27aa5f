/*
 * Pool of bird sprites whose extra PopItem overload can prepare a popped bird to fade in.
 */
using Civilization.Core.Pools;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class BirdsPools:PrefabPools
    {
        /// <summary>
        /// White with zero alpha, so a fresh bird starts invisible until its alpha tween raises it.
        /// </summary>
        public readonly Color color = new Color(1, 1, 1,0);
        public BirdsPools()
        {
        }
        /// <summary>
        /// With trans false the object is returned untouched. With trans true its sprite colour and
        /// sorting layer are reset, and any TweenAlpha is rewound and played forward.
        /// </summary>
        public GameObject PopItem(bool trans,string sortLayer)
        {
            GameObject obj = PopItem();
            if (obj!=null&&trans)
            {
                var spr = obj.GetComponent<SpriteRenderer>();
                spr.color = color;
                spr.sortingLayerName = sortLayer;
                TweenAlpha tween = obj.GetComponent<TweenAlpha>();
                if (tween!=null)
                {
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }
            return obj;
        }
    }
}
