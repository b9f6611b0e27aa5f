/*
 * Stores the FamousUpgrade rows in an array built row by row on export, and finds the upgrade step
 * for a level. The array is sized from iMaxRows when the first row arrives; DataIsEmpty reports
 * true until then and again after Destroy.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// Famous-city upgrade steps, one row per current level.
    /// </summary>
    public class DFamousUpgradeSer : XmlSerializer
    {
        [SerializeField]
        private DFamousUpgradeInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("FamousUpgrade");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DFamousUpgradeInfo[iMaxRows];
            }
            mArrays[iRow] = new DFamousUpgradeInfo(table);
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
        /// The first row whose CurrentLvl is the level, or null.
        /// </summary>
        public DFamousUpgradeInfo GetInfo(int nCurLevel)
        {
            // For example, with rows at CurrentLvl 1, 2 and 3, level 2 gives the second row and
            // level 4 gives null.
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].CurrentLvl == nCurLevel)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
