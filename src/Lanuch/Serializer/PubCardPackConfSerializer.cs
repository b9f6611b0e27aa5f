/*
 * Holds the card pack rows and finds one by scanning the array in order for a matching CardPackID.
 * A null array, from never loading or from Destroy, gives null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// The tavern's card packs (PubCardPackConfInfo rows), looked up by pack id.
    /// </summary>
    public class PubCardPackConfSerializer : Serializer
    {
        public const string FileName = "PubCardPackConf";

        [SerializeField]
        private PubCardPackConfInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public PubCardPackConfInfo GetInfoByID(int cardPackID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Null entries are skipped. With duplicate pack ids, only the first row in array
                // order is ever returned.
                if (mArrays[i] != null && mArrays[i].CardPackID == cardPackID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
