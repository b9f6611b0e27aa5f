/*
 * Holds interaction type rows and finds one by InteractiveType, logging an error every time it
 * returns null.
 */
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class InteractiveTypeSerializer : Serializer
    {
        public const string FileName = "InteractiveType";

        [SerializeField]
        private InteractiveTypeInfo[] mArrays = null;

        public InteractiveTypeInfo GetInterActTypeByType(int InteractiveType)
        {
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    if (mArrays[i].InteractiveType.Equals(InteractiveType))
                    {
                        return mArrays[i];
                    }
                }
                // Reached when the array exists but no row matches; the requested type is included
                // in the log.
                LogHelper.LogError("InteractiveTypeSerializer::GetInterActTypeByType not found InteractiveType = ",InteractiveType);
                return null;
            }
            // A null array, as after Destroy, gets its own error message, separate from the
            // missing-type case.
            LogHelper.LogError("InteractiveTypeSerializer::GetInterActTypeByType mArrays is null");
            return null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
