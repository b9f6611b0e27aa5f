using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TalentTreeSerializer : Serializer
    {
        public const string FileName = "TalentTree";

        [SerializeField]
        private TalentTreeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
