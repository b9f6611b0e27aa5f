/*
 * Keeps CardexpInfo rows in a serialized array; GetCardexpInfo scans them in order and returns the
 * first non-null row whose string ID equals key.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CardExpSerializer : Serializer
    {
        public const string FileName = "CardExp";

        [SerializeField]
        private CardexpInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public CardexpInfo GetCardexpInfo(string key)
        {
            // A null array, as left by Destroy, gives null just as an unmatched key does.
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
