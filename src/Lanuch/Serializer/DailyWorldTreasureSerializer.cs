/*
 * Keeps the daily world treasure rows in a serialized array and gives callers that array itself,
 * with no lookup of its own.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DailyWorldTreasureSerializer : Serializer
    {
        public const string FileName = "DailyWorldTreasure";

        [SerializeField]
        private DailyWorldTreasureInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public DailyWorldTreasureInfo[] GetData()
        {
            return mArrays;
        }
    }
}
