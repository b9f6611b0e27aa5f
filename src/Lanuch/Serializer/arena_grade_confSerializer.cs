using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class arena_grade_confSerializer : Serializer
    {
        public const string FileName = "arena_grade_conf";

        [SerializeField]
        private arena_grade_confInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public arena_grade_confInfo[] GetArenaGradeConfInfos()
        {
            return mArrays;
        }
    }
}
