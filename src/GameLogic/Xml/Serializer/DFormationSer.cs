/*
 * Holds the formation table as an array of DFormationInfo rows, filled one row at a time through
 * OnLogicExportXml, and answers lookups on it. GetFormationById is a linear scan by ID, and the
 * other two lookups build on it. GetShowFormation joins this table with the formation upgrade
 * table, and GetFormationStationName reads one station out of a found row. Destroy drops the rows,
 * so DataIsEmpty reports true again.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationSer : XmlSerializer
    {
        [SerializeField]
        private DFormationInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("Formation");
            }
        }

        /// <summary>
        /// The array is sized from iMaxRows on the first call only. Every later call just stores
        /// its row at iRow, so slots for rows never delivered stay null, and every lookup here
        /// skips nulls.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DFormationInfo[iMaxRows];
            }
            mArrays[iRow] = new DFormationInfo(table);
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
        /// Scans in table order and returns the first row whose ID matches. Returns null before any
        /// row is loaded or when no row matches.
        /// </summary>
        public DFormationInfo GetFormationById(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The formations that the formation upgrades into, in the order of the upgrade table.
        /// </summary>
        public List<DFormationInfo> GetShowFormation(int formationId)
        {
            List<DFormationInfo> list = new List<DFormationInfo>();
            DFormationUpSer upSer = API.Serial.GetXmlSerializer<DFormationUpSer>(string.Empty);
            if (upSer == null)
            {
                return list;
            }
            List<DFormationUpInfo> upInfos = upSer.GetInfoByBaseFormation(formationId);
            if (upInfos == null)
            {
                return list;
            }
            // The result keeps the order of the upgrade rows. An upgrade target that has no row in
            // this table is left out rather than added as null.
            for (int i = 0; i < upInfos.Count; i++)
            {
                DFormationInfo info = GetFormationById(upInfos[i].UpFormation);
                if (info != null)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// The name key of the station at the position in the formation; empty when either is
        /// unknown.
        /// </summary>
        public string GetFormationStationName(int formationId, int position)
        {
            DFormationInfo info = GetFormationById(formationId);
            if (info == null || info.Arrays == null)
            {
                return string.Empty;
            }
            // The first station whose Position equals the argument wins. A known formation with no
            // such station gives an empty string, the same as an unknown formation.
            for (int i = 0; i < info.Arrays.Length; i++)
            {
                if (info.Arrays[i].Position == position)
                {
                    return info.Arrays[i].StationName;
                }
            }
            return string.Empty;
        }
    }
}
