using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class Dskill_focusInfo
    {
        [SerializeField]
        private float mAdd;

        public float Add { get { return mAdd; } }
    }
}
