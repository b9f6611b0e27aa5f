using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AchievementSerializer : Serializer
    {
        public const string FileName = "Achievement";

        [SerializeField]
        private AchievementInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
