using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcSerializer : Serializer
    {
        public const string FileName = "Npc";

        [SerializeField]
        private NpcInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
