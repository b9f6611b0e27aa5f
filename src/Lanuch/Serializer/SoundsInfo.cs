/*
 * One Sounds row: a bank name and a clip name under a string ID, read-only after Unity fills the
 * private fields.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class SoundsInfo
    {
        [SerializeField]
        private string mbank;
        [SerializeField]
        private string mclip;
        [SerializeField]
        private string mID;

        public string bank { get { return mbank; } }
        public string clip { get { return mclip; } }
        public string ID { get { return mID; } }
    }
}
