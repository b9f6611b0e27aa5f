/*
 * Pairs a path string with a Vector3 position, both serialized fields with read-only getters.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CityconfigInfo
    {
        [SerializeField]
        private string mPath;
        [SerializeField]
        private Vector3 mPosition;

        public string Path { get { return mPath; } }
        public Vector3 Position { get { return mPosition; } }
    }
}
