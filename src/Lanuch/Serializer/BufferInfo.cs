/*
 * Holds one buff row as Unity serializes it: its type, description, effect ID, name, icon, source
 * type name and buff ID. All of them are read-only through getters.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class BufferInfo
    {
        [SerializeField]
        private int mBuffType;
        [SerializeField]
        private string mBuffDes;
        [SerializeField]
        private string mEffectID;
        [SerializeField]
        private string mName;
        [SerializeField]
        private string mBuffIcon;
        [SerializeField]
        private string mBuffSourceTypeName;
        /// <summary>
        /// mBuffID is a string, and BufferSerializer looks rows up by this value and not by any
        /// int.
        /// </summary>
        [SerializeField]
        private string mBuffID;

        public int BuffType { get { return mBuffType; } }
        public string BuffDes { get { return mBuffDes; } }
        public string EffectID { get { return mEffectID; } }
        public string Name { get { return mName; } }
        public string BuffIcon { get { return mBuffIcon; } }
        public string BuffSourceTypeName { get { return mBuffSourceTypeName; } }
        public string BuffID { get { return mBuffID; } }
    }
}
