/*
 * Keeps rows of the wait-for-clean-map table and looks one up by BlackType or by Desc.
 * OnLogicExportXml stores the rows in an array sized on the first call. DataIsEmpty stays true
 * until then and becomes true again after Destroy, when lookups also return null.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWaitForCleanMapSer : XmlSerializer
    {
        [SerializeField]
        private DWaitForCleanMapInfo[] mArrays;

        public DWaitForCleanMapSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("WaitForCleanMap"); } }

        /// <summary>
        /// Fills slot iRow on each call; the array is created only when absent.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DWaitForCleanMapInfo[iMaxRows];
            }
            mArrays[iRow] = new DWaitForCleanMapInfo(table);
        }
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }
        /// <summary>
        /// Returns the first row with this BlackType in table order.
        /// </summary>
        public DWaitForCleanMapInfo GetByBlackType(int blacktype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].BlackType == blacktype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Exact, case-sensitive string comparison.
        /// </summary>
        public DWaitForCleanMapInfo GetByDesc(string desc)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Desc == desc)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
