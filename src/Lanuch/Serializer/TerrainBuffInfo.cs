/*
 * One serialized terrain buff entry keyed by the integer ID that
 * TerrainBuffSerializer.GetTerrainBuffInfo matches; the buff id, icon, name and description are
 * strings, kept exactly as serialized.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TerrainBuffInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mBuffDes;
        [SerializeField]
        private string mBuffID;
        [SerializeField]
        private string mBuffIcon;
        [SerializeField]
        private string mBuffName;

        public string BuffDes { get { return mBuffDes; } }
        public string BuffID { get { return mBuffID; } }
        public string BuffIcon { get { return mBuffIcon; } }
        public string BuffName { get { return mBuffName; } }
        public int ID { get { return mID; } }
    }
}
