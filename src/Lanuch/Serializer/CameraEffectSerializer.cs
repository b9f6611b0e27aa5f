/*
 * Keeps the camera effect rows in a serialized array and finds one by string ID with a linear
 * scan.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CameraEffectSerializer : Serializer
    {
        public const string FileName = "CameraEffect";

        [SerializeField]
        private CameraEffectInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Returns the first non-null row whose ID equals id, or null when the array is null or no
        /// row matches.
        /// </summary>
        public CameraEffectInfo GetCameraEffectInfo(string id)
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
