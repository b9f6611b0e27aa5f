/*
 * Holds the Sounds rows and returns the first one whose string ID equals the given id. It returns
 * null when nothing matches or the rows are cleared.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoundsSerializer : Serializer
    {
        public const string FileName = "Sounds";

        [SerializeField]
        private SoundsInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public SoundsInfo GetSoundInfo(string id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // String == compares content exactly. A null id matches only a row whose ID is
                // null.
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
