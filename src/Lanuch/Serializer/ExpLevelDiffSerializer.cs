using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ExpLevelDiffSerializer : Serializer
    {
        public const string FileName = "ExpLevelDiff";

        [SerializeField]
        private ExpLevelDiffInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The share of experience for a level difference: the ExpRatio (in percent) of the row
        /// whose StartLevel..EndLevel holds it, as a fraction; 1 when no row holds it.
        /// </summary>
        public float GetExpPercent(int levelDifference)
        {
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    if (mArrays[i] != null && levelDifference >= mArrays[i].StartLevel && levelDifference <= mArrays[i].EndLevel)
                    {
                        return mArrays[i].ExpRatio / 100f;
                    }
                }
            }
            return 1f;
        }
    }
}
