/*
 * Loads the FormationUp table, in which each row pairs a BaseFormation with an UpFormation, and
 * answers queries in both directions. GetInfoByBaseFormation gathers every row for a base, while
 * GetInfoByUpFormation returns the first row for an upgraded formation.
 * GetSibilingUpInfoByUpFormationId chains the two: it finds the base of one upgrade, then lists
 * the other upgrades of that base. GetResetSilver reads ResetSilver from the row whose ID is 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{

    public class DFormationUpSer : XmlSerializer
    {
        public const string FileName = "FormationUp";

        [SerializeField]
        private DFormationUpInfo[] mArrays;


         public DFormationUpSer()
        {
        }



    
        /// <summary>
        /// The first call sizes the array from iMaxRows, and every later iRow must fall inside that
        /// size.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DFormationUpInfo[iMaxRows];
            }

            mArrays[iRow] = new DFormationUpInfo(table);
           
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {

            // Nulling the array makes every query below return its empty result until rows are
            // loaded again.
            mArrays = null;

            base.Destroy();
        }
        /// <summary>
        /// 根据默认阵法找强化后的阵法信息
        /// </summary>
        /// <param name="formationId"></param>
        /// <returns></returns>
        public List<DFormationUpInfo> GetInfoByBaseFormation(int formationId)
        {
            // Returns null rather than an empty list when nothing is loaded, but an empty list
            // when rows are loaded and none match.
            if (mArrays == null)
            {
                return null;
            }

            List<DFormationUpInfo> alistFormationUpInfo = new List<DFormationUpInfo>();
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if(mArrays[i].BaseFormation== formationId)
                {
                    alistFormationUpInfo.Add(mArrays[i]);
                }
            }

            return alistFormationUpInfo;
        }
        /// <summary>
        /// 根据强化后的阵法找默认阵法信息
        /// </summary>
        /// <param name="formationId"></param>
        /// <returns></returns>
        public DFormationUpInfo GetInfoByUpFormation(int formationId)
        {
            if (mArrays == null)
            {
                return null;
            }
            // Only the first row with this UpFormation is returned, so each upgraded formation is
            // expected to appear once.
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].UpFormation == formationId)
                {
                    return mArrays[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Returns 0 both when no row has ID 0 and when nothing is loaded, so 0 cannot tell missing
        /// data apart from a zero value.
        /// </summary>
        public int GetResetSilver()
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == 0)
                {
                    return mArrays[i].ResetSilver;
                }
            }
            return 0;
        }
        /// <summary>
        /// For example, if upgrade 102 has base 100, and rows with base 100 have upgrades 101, 102
        /// and 103, the result is the rows for 101 and 103. An unknown formationId gives an empty
        /// list, never null.
        /// </summary>
        public List<DFormationUpInfo> GetSibilingUpInfoByUpFormationId(int formationId)
        {
            List<DFormationUpInfo> alistFormationUpInfo = new List<DFormationUpInfo>();
            DFormationUpInfo upInfo = GetInfoByUpFormation(formationId);
            if (upInfo != null)
            {
                List<DFormationUpInfo> upAllInfo = GetInfoByBaseFormation(upInfo.BaseFormation);
                if (upAllInfo != null)
                {
                    for (int i = 0; i < upAllInfo.Count; ++i)
                    {
                        // Skips the queried upgrade itself, so that only the other upgrades
                        // remain.
                        if (formationId != upAllInfo[i].UpFormation)
                        {
                            alistFormationUpInfo.Add(upAllInfo[i]);
                        }
                    }
                }
            }

            return alistFormationUpInfo;
        }

    }

}
