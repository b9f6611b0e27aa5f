/*
 * Flies the object at targetPos each frame and destroys it on arrival. It faces the target, tilts
 * the nose upward by an angle that shrinks as the object closes in, and moves forward at speed.
 */
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.Lanuch.Utils
{
    public class ShootArrow : MonoBehaviour
    {
       public Vector3 targetPos;
       
        private float distanceToTarget;
        public float speed = 10.0f;
        public float Angle = 45.0f;

        // Use this for initialization
        void Start()
        {
            distanceToTarget = Vector3.Distance(transform.position, targetPos);
        }

        // Update is called once per frame
        void Update()
        {
            transform.LookAt(targetPos);

            // The tilt is Angle scaled by remaining distance over starting distance. With Angle 45
            // at half the starting distance, this gives 22.5, which is negated so the pitch is
            // upward. The tilt falls toward 0 near the target.
            float zAngle = Mathf.Min(1, Vector3.Distance(transform.position, targetPos) / distanceToTarget) * Angle;
            zAngle = Mathf.Clamp(-zAngle, -Angle, Angle);
            Quaternion rot1 = Quaternion.Euler(zAngle, 0, 0);
            transform.rotation = transform.rotation * rot1;

            float dis = Vector3.Distance(transform.position, targetPos);
            // The step is capped at the remaining distance so one frame cannot carry the object
            // past targetPos.
            transform.Translate(Vector3.forward * Mathf.Min(speed * Time.deltaTime, dis));

            if (dis < 0.5)
            {
                Destroy(gameObject);
            }
        }

    }
}
