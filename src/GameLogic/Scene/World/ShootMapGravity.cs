/*
 * Flies its object from a start point to a target along a gravity arc and reacts on arrival. Init
 * must supply the endpoints and callbacks before Unity runs Start, which computes the flight time
 * and launch velocity. Each Update then applies gravity, moves and rotates the object and counts
 * down the remaining time. On arrival it refreshes a world-map range, leaves the shared list given
 * by SetPool, destroys itself, spawns an optional explosion and reports the target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class ShootMapGravity : MonoBehaviour
    {
        public  delegate void OnDestroy(Vector3 vec);

        Vector3 targetPos;
        Vector3 SpeedVec;
        Vector3 GravityVec;
        float dTime;
        Vector3 initPos;
        Vector2Int mQueryRan;
        List<GameObject> pools;
        public float speed = 6f;
        public float g = -10f;
        float time = 1f;
        bool direction = true;
        OnDestroy onDestroyHandler;
        GameObject explosionObj;
        public void Init(Vector3 initPos, Vector3 targetPos, Vector2Int queryRan, GameObject explosionobj=null, OnDestroy onDestroy = null)
        {
            this.mQueryRan = queryRan;
            this.initPos = initPos;
            this.targetPos = targetPos;
            this.onDestroyHandler = onDestroy;
            explosionObj = explosionobj;
        }
        public void SetPool(List<GameObject> list)
        {
            pools = list;
        }
        void Start()
        {
            transform.position = initPos;
            // Distance is measured in the x-y plane only, so z plays no part in the flight time.
            float distance = Vector2.Distance(targetPos, transform.position);
            time = distance / speed;  //计算飞行时间
            float x = targetPos.x - transform.position.x;
            direction = x < 0;
            // With t = distance / speed, the term -0.5 g t in vy cancels the gravity drop at time
            // t. Example: a level 12-unit shot at speed 6 gives t = 2, vx = 6 and vy = 10, which
            // peaks about 5 units up at t = 1 and returns to the target height at t = 2.
            SpeedVec = new Vector3(x/time, (targetPos.y - transform.position.y)/time - 0.5f * g * time);  //为了抛物线顶点在目标点部分，所以加了个抬高部分，可以自行注释本行，看看区分
            GravityVec = Vector3.zero;     //g*t
        }

        void Update()
        {
            Set();
        }

        void Set()
        {
            // dTime is advanced before use, so the gravity term is the velocity change accumulated
            // since launch, including this frame.
            GravityVec.y = g * (dTime += Time.deltaTime);
            Vector3 curVec = (SpeedVec + GravityVec) * Time.deltaTime;
            transform.position += curVec;
            Quaternion target = Quaternion.LookRotation(curVec);  //这串代码可以销毁，反正就是为了旋转
            if (direction)   //只是为了射向不同方向时，让弹弓旋转不会太奇怪
            {
                transform.rotation = Quaternion.Euler(0,0,target.eulerAngles.x - 180);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0,0,360 - target.eulerAngles.x);
            }
            time -= Time.deltaTime;   //时间改变
            if (time <= 0.02f)          //给个小误差
            {
                WorldMapManager.Instance.QueryRangInfo(mQueryRan.x, mQueryRan.y, false);
                if (pools!=null)
                {
                    pools.Remove(this.gameObject);
                }
                // Unity destroys the object at the end of the frame, so transform.position is
                // still valid for placing the explosion below.
                Destroy(this.gameObject);
                if (explosionObj != null)
                {
                    GameObject go = GameObject.Instantiate(explosionObj, transform.position, Quaternion.identity);
                    go.SetActive(true);
                }
                // The handler receives the planned target, not the final position reached by the
                // step-wise movement.
                if(onDestroyHandler!=null)
                {
                    onDestroyHandler(targetPos);
                }
            }
        }
    }
}
