/*
 * One skill row made entirely of strings: names and texture, several description texts, a sound
 * and a camera effect. All are read-only once deserialized.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class SkillInfo
    {
        [SerializeField]
        private string mName;
        [SerializeField]
        private string mTextureName;
        /// <summary>
        /// ID is a string, so lookups compare it as text: case and exact characters matter.
        /// </summary>
        [SerializeField]
        private string mID;
        [SerializeField]
        private string mTypeDesc;
        [SerializeField]
        private string mTargetDesc;
        [SerializeField]
        private string mGrowDesc;
        [SerializeField]
        private string mDesc;
        [SerializeField]
        private string mSound;
        [SerializeField]
        private string mCameraEffect;

        /// <summary>
        /// Each property only returns its field, so nothing outside deserialization can change a
        /// loaded row.
        /// </summary>
        public string Name { get { return mName; } }
        public string TextureName { get { return mTextureName; } }
        public string ID { get { return mID; } }
        public string TypeDesc { get { return mTypeDesc; } }
        public string TargetDesc { get { return mTargetDesc; } }
        public string GrowDesc { get { return mGrowDesc; } }
        public string Desc { get { return mDesc; } }
        public string Sound { get { return mSound; } }
        public string CameraEffect { get { return mCameraEffect; } }
    }
}
