/*
 * A camera shake setting keyed by a string ID, holding a shake strength, a rate and a shake time,
 * all read-only through getters.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CameraEffectInfo
    {
        [SerializeField]
        private string mID;
        [SerializeField]
        private float mShakeStrenth;
        [SerializeField]
        private float mRate;
        [SerializeField]
        private float mShakeTime;

        public string ID { get { return mID; } }
        public float ShakeStrenth { get { return mShakeStrenth; } }
        public float Rate { get { return mRate; } }
        public float ShakeTime { get { return mShakeTime; } }
    }
}
