/*
 * Loads the HeroTrainingConfig table into an array and looks rows up by ID, training count or
 * silver cost. Each lookup scans from the first row and returns the first match, or null when none
 * matches or the table is not loaded.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DHeroTrainingConfigSer : XmlSerializer
    {
        [SerializeField]
        private DHeroTrainingConfigInfo[] mArrays;
        public string FileName { get { return GetXMLName("HeroTrainingConfig"); } }

        /// <summary>
        /// Allocation happens once, from the iMaxRows given with the first row, so every later iRow
        /// must fall below that size.
        /// </summary>
        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DHeroTrainingConfigInfo[iMaxRows];

            mArrays[iRow] = new DHeroTrainingConfigInfo(table);
        }
        
        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        override public void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public DHeroTrainingConfigInfo GetByID(int id)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// When several rows share a Times value, only the earliest is returned.
        /// </summary>
        public DHeroTrainingConfigInfo GetByTimes(int times)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Times == times)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Matching is by exact cost, so a cost that falls between two rows' values returns null.
        /// </summary>
        public DHeroTrainingConfigInfo GetByCostSilver(int costsilver)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].CostSilver == costsilver)
                    return mArrays[i];
            }
            return null;
        }
    }
}
