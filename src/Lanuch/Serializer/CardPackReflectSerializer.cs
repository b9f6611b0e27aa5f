using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CardPackReflectSerializer : Serializer
    {
        public const string FileName = "CardPackReflect";

        [SerializeField]
        private CardPackReflectInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The pack that a card pack stands for; a pack with no row stands for itself.
        /// </summary>
        public int GetRealPackID(int packID)
        {
            if (mArrays == null)
            {
                return packID;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].PackID == packID)
                {
                    return mArrays[i].RealPackID;
                }
            }
            return packID;
        }
    }
}
