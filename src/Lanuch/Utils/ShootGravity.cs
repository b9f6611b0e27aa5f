/*
 * Moves the object along a 2D ballistic arc from initPos that is meant to arrive at targetPos
 * after a flight time of planar distance divided by speed. Start solves the launch velocity and
 * resets state. Each Update adds gravity, moves the object, turns it to face its motion, and
 * counts the flight time down in CheckTimeLine. When that time runs out, the object dispatches an
 * event and goes back to prefabPools if set, otherwise it is destroyed. Reset replays Start so a
 * reused instance flies again.
 */
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// 类似火箭的发射器
    /// </summary>
    public class ShootGravity : EffectInit
    {
        protected Vector3 SpeedVec;
        protected Vector3 GravityVec;
        protected float dTime;
        [HideInInspector]
        public Vector3 initPos;
        [HideInInspector]
        public Vector3 targetPos;
        public float speed = 1.0f;
        public float g = -10f;
        protected float time = 1;
        protected bool direction = true;

        public override void Destroy()
        {
            base.Destroy();
            if (gameObject != null)
            {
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

        public void Start()
        {
            dTime = 0;
            transform.position = initPos;
            // Vector2.Distance ignores z, so the flight time comes only from the x/y gap.
            float dis = Vector2.Distance(targetPos, transform.position);
            time = dis / speed;
            float xOffset = targetPos.x - transform.position.x;
            direction = xOffset < 0;
            // The vertical speed is picked so that vy·t + ½·g·t² equals the y gap. Example: from
            // (0,0) to (10,0) with speed 5, time is 2, vx is 5 and vy is 0 − 0.5·(−10)·2 = 10.
            SpeedVec = new Vector3(xOffset / time, (targetPos.y - transform.position.y) / time - 0.5f * g * time, 0);
            GravityVec = Vector3.zero;
        }
        public void Update()
        {
            // dTime keeps growing over the flight, so the gravity part of the velocity is g times
            // the elapsed time.
            GravityVec.y = g * (dTime += Time.deltaTime);
            Vector3 moveDir = (SpeedVec + GravityVec) * Time.deltaTime;
            transform.position += moveDir;

    
            Quaternion quaternion = Quaternion.LookRotation(moveDir);
           
            // direction is true when the target lies to the left. The pitch of the motion is
            // mapped onto a z rotation that differs for each side.
            if (direction)
            {
                transform.rotation = Quaternion.Euler(0, 0, quaternion.eulerAngles.x - 180);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, -quaternion.eulerAngles.x + 360);
            }

            CheckTimeLine();
        }

        public virtual void Reset()
        {
            Start();
        }

        public virtual void CheckTimeLine()
        {
            // time starts as the flight time from Start, so it goes below zero once the arc has
            // run its planned length.
            time -= Time.deltaTime;

            if (time < 0)
            {
                if (gameObject != null)
                {
                    DispatchEvent(new EffectInitEvent(1001, this));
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
