/*
 * Holds RedeployTips rows and finds one by ID with a forward scan. The earliest matching row wins,
 * and a null result covers both an unknown id and missing rows.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RedeployTipsSerializer : Serializer
    {
        public const string FileName = "RedeployTips";

        [SerializeField]
        private RedeployTipsInfo[] mArrays = null;

        /// <summary>
        /// After this, GetTipsInfo returns null for every id.
        /// </summary>
        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public RedeployTipsInfo GetTipsInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
