/*
 * Holds the SkillInfo rows and finds the first one whose string ID equals the key. It returns null
 * when none matches or the rows are cleared.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SkillInfoSerializer : Serializer
    {
        public const string FileName = "SkillInfo";

        [SerializeField]
        private SkillInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public SkillInfo GetSkillInfoById(string key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // String == compares content ordinally. A null key matches only a row whose ID is
                // null.
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
