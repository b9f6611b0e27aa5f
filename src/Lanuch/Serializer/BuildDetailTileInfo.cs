/*
 * Holds one build detail row as Unity serializes it: an ID and an array of BuildtileInfo entries,
 * both read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class BuildDetailTileInfo
    {
        [SerializeField]
        private BuildtileInfo[] mArrays;
        [SerializeField]
        private int mID;

        /// <summary>
        /// Arrays returns the serialized array itself, so changes made through it change the loaded
        /// row.
        /// </summary>
        public BuildtileInfo[] Arrays { get { return mArrays; } }
        public int ID { get { return mID; } }
    }
}
