/*
 * A ballistic projectile that, when its flight time runs out, spawns an explosionObj copy if one
 * is assigned. It then dispatches the same event as its base and returns to the pool or is
 * destroyed.
 */
using Civilization.Launch.Event;
using System;
using UnityEngine;

namespace Civilization.Lanuch.Utils
{
    public class ShootStone : ShootGravity
    {
        [SerializeField]
        public String explosion;
        [HideInInspector]
        public GameObject explosionObj;
        private GameObject shootPrefab;//爆炸预设体 

        public override void Destroy() {
            base.Destroy();
        }

        /// <summary>
        /// 回调触发逻辑
        /// </summary>
        public override void CheckTimeLine() {
            time -= Time.deltaTime;
            // This replaces the base countdown rather than extending it, so the explosion is
            // spawned before the event and pooling steps.
            if (time < 0)
            {
                if (explosionObj != null)
                {
                    // The explosion is placed at transform.localPosition with no rotation. It is
                    // activated explicitly in case the template object is inactive.
                    shootPrefab = Instantiate(explosionObj, this.transform.localPosition, Quaternion.identity);
                    shootPrefab.SetActive(true);

                }

                if (gameObject != null)
                {
                    DispatchEvent(new EffectInitEvent(1001, this));
                    //死亡后进对象池
                    if (prefabPools != null)
                    {
                        prefabPools.PushItem(gameObject);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }
}
