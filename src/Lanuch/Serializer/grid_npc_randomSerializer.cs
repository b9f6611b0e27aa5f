using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class grid_npc_randomSerializer : Serializer
    {
        public const string FileName = "grid_npc_random";

        [SerializeField]
        private grid_npc_randomInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
