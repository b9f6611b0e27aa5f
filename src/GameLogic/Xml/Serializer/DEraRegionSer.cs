/*
 * Keeps the EraRegion rows in an array filled row by row on export, and serves them either all at
 * once or by era. Rows that are never filled stay null.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEraRegionSer : XmlSerializer
    {
        [SerializeField]
        private DEraRegionInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("EraRegion");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DEraRegionInfo[iMaxRows];
            }
            mArrays[iRow] = new DEraRegionInfo(table);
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

        public List<DEraRegionInfo> GetEraRegionInfo()
        {
            List<DEraRegionInfo> list = new List<DEraRegionInfo>();
            if (mArrays != null)
            {
                // A new list holds every slot in row order, null slots included, so changing the
                // list doesn't change the stored rows.
                list.AddRange(mArrays);
            }
            return list;
        }

        public DEraRegionInfo GetEraRegionInfoByEra(int era)
        {
            // Returns the first row with the era, or null when none matches or nothing is loaded.
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Era == era)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
