using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// Holds the loaded PointProp table and collects all rows that share a PointID.
    /// </summary>
    public class PointPropSerializer : Serializer
    {
        public const string FileName = "PointProp";

        [SerializeField]
        private PointPropInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Unlike the single-row lookups, this returns every matching row in table order. The
        /// result is always a new list, empty when nothing matches or the table is absent, and
        /// never null.
        /// </summary>
        public List<PointPropInfo> GetPointPropInfoByID(int key)
        {
            List<PointPropInfo> list = new List<PointPropInfo>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].PointID == key)
                {
                    list.Add(mArrays[i]);
                }
            }
            return list;
        }
    }
}
