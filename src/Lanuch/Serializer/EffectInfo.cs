/*
 * Read-only serializable record for one effect: an ID and type, a name and load path, a sound ID
 * with a float time, and three Vector3 values for position, rotation and scale.
 */
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class EffectInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mEffectType;
        [SerializeField]
        private string mEffectName;
        [SerializeField]
        private string mLoadPath;
        [SerializeField]
        private Vector3 mPosition;
        [SerializeField]
        private Vector3 mRotation;
        [SerializeField]
        private string mSoundId;
        [SerializeField]
        private float mSoundTime;
        [SerializeField]
        private Vector3 mScale;

        public int ID { get { return mID; } }
        public int EffectType { get { return mEffectType; } }
        public string EffectName { get { return mEffectName; } }
        public string LoadPath { get { return mLoadPath; } }
        /// <summary>
        /// Vector3 is a struct, so each Vector3 getter returns a copy; changing the returned value
        /// does not alter the record.
        /// </summary>
        public Vector3 Position { get { return mPosition; } }
        /// <summary>
        /// Rotation is kept as a plain Vector3, not a Quaternion, and this class sets no unit for
        /// it.
        /// </summary>
        public Vector3 Rotation { get { return mRotation; } }
        public string SoundId { get { return mSoundId; } }
        public float SoundTime { get { return mSoundTime; } }
        public Vector3 Scale { get { return mScale; } }
    }
}
