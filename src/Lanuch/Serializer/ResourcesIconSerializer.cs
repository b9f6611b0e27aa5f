/*
 * Holds the ResourcesIcon rows and finds one by ID. Two helpers read its Name or Icon and give an
 * empty string for an unknown id.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResourcesIconSerializer : Serializer
    {
        public const string FileName = "ResourcesIcon";

        [SerializeField]
        private ResourcesIconInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public ResourcesIconInfo GetResourcesIconInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // The first row with the id wins, and null entries are skipped.
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public string GetResName(int id)
        {
            ResourcesIconInfo info = GetResourcesIconInfo(id);
            // Only a missing row becomes an empty string. A found row's Name is passed back as
            // stored, even if that is null or empty.
            return info == null ? string.Empty : info.Name;
        }

        public string GetResSpriteName(int id)
        {
            ResourcesIconInfo info = GetResourcesIconInfo(id);
            // Works like GetResName but returns the Icon field, with the same empty string for an
            // unknown id.
            return info == null ? string.Empty : info.Icon;
        }
    }
}
