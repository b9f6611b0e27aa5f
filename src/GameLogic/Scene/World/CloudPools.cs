/*
 * Pool of cloud sprites with a PopItem overload that can start a fade on the popped cloud.
 */
using Civilization.Core.Pools;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class CloudPools : PrefabPools
    {
        public CloudPools()
        {
        }
        /// <summary>
        /// With trans true it sets the sorting layer and restarts any TweenAlpha after setting its
        /// end value to 0.5. Unlike BirdsPools, it leaves the sprite colour alone.
        /// </summary>
        public GameObject PopItem(bool trans, string SortLayer)
        {
            GameObject obj=PopItem();
            if (obj!=null&&trans)
            {
                var spr = obj.GetComponent<SpriteRenderer>();
                spr.sortingLayerName = SortLayer;
                TweenAlpha tween = obj.GetComponent<TweenAlpha>();
                if (tween!=null)
                {
                    tween.to = 0.5f;
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }
            return obj;
        }
    }
}
