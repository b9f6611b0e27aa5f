/*
 * Flies a projectile along a 2D parabola from initPos and lands it on targetPos, using the same
 * launch math as the gravity shooter. On landing, it removes itself from any shared pool list and
 * destroys itself. It can also spawn an explosion and report the target point to a callback. Init
 * must run before Start, that is, in the same frame the component is created, because Start places
 * the object and solves the velocity from what Init stored.
 */
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Utils
{
    public class ShootWorldMapGravity : MonoBehaviour
    {
        private Vector3 targetPos;
        private Vector3 SpeedVec;
        private Vector3 GravityVec;
        private float dTime;
        private Vector3 initPos;
        public float speed = 1.0f;
        public float g = -10f;
        private float time = 1;
        private bool direction = true;
        private List<GameObject> pools;
        private OnDestroy onDestroyHandler;
        private GameObject explosionObj;

        public delegate void OnDestroy(Vector3 vec);

        /// <summary>
        /// Only stores values. The explosion template and the callback may be null and are then
        /// skipped on landing.
        /// </summary>
        public void Init(Vector3 initPos, Vector3 targetPos, GameObject explosionobj= null, OnDestroy onDestroy = null)
        {
            this.initPos = initPos;
            this.targetPos = targetPos;
            this.onDestroyHandler = onDestroy;
            this.explosionObj = explosionobj;
        }

        /// <summary>
        /// The list is shared with the caller. This object removes itself from it when it lands, so
        /// the caller can track which projectiles are still in flight.
        /// </summary>
        public void SetPool(List<GameObject> list)
        {
            this.pools = list;
        }

        private void Start()
        {
            transform.position = initPos;
            float dis = Vector2.Distance(targetPos, transform.position);
            time = dis / speed;
            float xOffset = targetPos.x - transform.position.x;
            direction = xOffset < 0;
           
            // vy is chosen so the height lands on targetPos.y after time seconds. For example, a
            // gap of 0 in y with time 2 and g −10 gives vy 10.
            SpeedVec = new Vector3(xOffset / time, (targetPos.y - transform.position.y) / time - 0.5f * g * time, 0);
            GravityVec = Vector3.zero;
        }

        private void Update()
        {
            //抛物线运动轨迹  
            Set();
        }

        private void Set()
        {
            GravityVec.y = g * (dTime += Time.deltaTime);
            Vector3 moveDir = (SpeedVec + GravityVec) * Time.deltaTime;
            transform.position += moveDir;
            //火球方向变换
            Quaternion quaternion = Quaternion.LookRotation(moveDir);
            if (direction)
            {
                transform.rotation = Quaternion.Euler(0, 0, quaternion.eulerAngles.x - 180);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, -quaternion.eulerAngles.x + 360);
            }

            time -= Time.deltaTime;
            if (time < 0)
            {
                if (pools != null)
                {
                    pools.Remove(gameObject);
                }
                // Unity defers Destroy to the end of the frame, so the transform read on the next
                // lines still holds the landing position.
                Destroy(this.gameObject);
                if (explosionObj != null)
                {
                    //爆炸预设体
                    GameObject shootPrefab = Instantiate(explosionObj, transform.localPosition, Quaternion.identity);
                    shootPrefab.SetActive(true);
                }
                if (onDestroyHandler != null)
                {
                    // Passes the stored target point, not the position actually reached.
                    onDestroyHandler(targetPos);
                }
            }
        }
    }
}
