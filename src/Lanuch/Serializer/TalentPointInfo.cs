/*
 * One talent row naming a point inside a tree, with its tree id, a text point name and a numeric
 * point id.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TalentPointInfo
    {
        [SerializeField]
        private int mTreeID;
        [SerializeField]
        private string mPointName;
        [SerializeField]
        private int mPointID;

        public int TreeID { get { return mTreeID; } }
        public string PointName { get { return mPointName; } }
        public int PointID { get { return mPointID; } }
    }
}
