using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RecruitingRedifSerializer : Serializer
    {
        public const string FileName = "RecruitingRedif";

        [SerializeField]
        private RecruitingredifInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
