/*
 * A deserialized row mapping an integer ID to a Unity Color. Color is a struct, so the getter
 * returns a copy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class NationColorInfo
    {
        [SerializeField]
        private Color mColor;
        [SerializeField]
        private int mID;

        public Color Color { get { return mColor; } }
        public int ID { get { return mID; } }
    }
}
