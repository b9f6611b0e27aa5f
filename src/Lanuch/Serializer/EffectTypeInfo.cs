/*
 * Read-only serializable record for an effect type, holding an effect ID and type, a path, a
 * title, several description strings, and two strings named Packages and Skills.
 */
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class EffectTypeInfo
    {
        [SerializeField]
        private string mEffectPath;
        [SerializeField]
        private string mDes;
        [SerializeField]
        private int mEffectType;
        /// <summary>
        /// Packages and Skills are kept as raw strings; this class does not split them into parts.
        /// </summary>
        [SerializeField]
        private string mPackages;
        [SerializeField]
        private string mEffectTitle;
        [SerializeField]
        private string mEffectDes2;
        [SerializeField]
        private string mEffectDes3;
        [SerializeField]
        private int mEffectID;
        [SerializeField]
        private string mSkills;

        public string EffectPath { get { return mEffectPath; } }
        public string Des { get { return mDes; } }
        public int EffectType { get { return mEffectType; } }
        public string Packages { get { return mPackages; } }
        public string EffectTitle { get { return mEffectTitle; } }
        public string EffectDes1 { get { return mEffectDes2; } }
        public string EffectDes2 { get { return mEffectDes3; } }
        public int EffectID { get { return mEffectID; } }
        public string Skills { get { return mSkills; } }
    }
}
