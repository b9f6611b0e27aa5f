/*
 * Holds the SystemBroadCast rows and finds one by string ID. The GM variant delegates to the same
 * search, so both follow the same first-match and null rules.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SystemBroadCastSerializer : Serializer
    {
        public const string FileName = "SystemBroadCast";

        [SerializeField]
        private SystemBroadCastInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public SystemBroadCastInfo GetSystemBroadCastInfo(string key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // String == compares content ordinally. The first row with the key wins, and null
                // entries are skipped.
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The GM broadcast row with the ID; the message is shown in its place by the caller.
        /// </summary>
        public SystemBroadCastInfo GetGMCCBroadCastInfo(string id, string message)
        {
            // Delegates straight to GetSystemBroadCastInfo, so the row found depends only on id.
            return GetSystemBroadCastInfo(id);
        }
    }
}
