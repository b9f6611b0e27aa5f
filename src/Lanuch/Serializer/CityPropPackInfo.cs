/*
 * A pack keyed by ID that holds a serialized list of PropInfo; the getter returns that list
 * itself, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CityPropPackInfo
    {
        [SerializeField]
        private List<PropInfo> mPropList;
        [SerializeField]
        private int mID;

        public List<PropInfo> PropList { get { return mPropList; } }
        public int ID { get { return mID; } }
    }
}
