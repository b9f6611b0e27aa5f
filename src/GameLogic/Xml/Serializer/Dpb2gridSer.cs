/*
 * Holds pb2grid rows, one Dpb2gridInfo per row index, read from the file that GetXMLName resolves
 * for "pb2grid". Rows can be found by building type or by their list of grid values.
 */
using Civilization.Lanuch.XML;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class Dpb2gridSer : XmlSerializer
    {
        /// <summary>
        /// Resolved through GetXMLName on each read rather than stored.
        /// </summary>
        public string FileName
        {
            get
            {
                return GetXMLName("pb2grid");
            }
        }
        [SerializeField]
        private Dpb2gridInfo[] mArrays;

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                // The array is created on the first row with iMaxRows slots.
                mArrays = new Dpb2gridInfo[iMaxRows];
            }
            mArrays[iRow] = new Dpb2gridInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Returns the first row with a matching BuildingType. Returns null when nothing is loaded
        /// or no row matches.
        /// </summary>
        public Dpb2gridInfo GetByBuildingType(int buildingtype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BuildingType == buildingtype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public Dpb2gridInfo GetByGridInfo(List<int> gridinfo)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // A row matches if it holds the same list reference, which includes both being
                // null. It also matches if both lists are non-null and have equal elements in the
                // same order. For example, [1,2] matches [1,2] but not [2,1].
                if (mArrays[i].GridInfo == gridinfo || (mArrays[i].GridInfo != null && gridinfo != null && mArrays[i].GridInfo.SequenceEqual(gridinfo)))
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }
}
