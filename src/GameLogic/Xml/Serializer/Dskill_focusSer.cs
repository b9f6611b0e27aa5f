/*
 * Keeps skill focus rows from an XML table and finds one by Level or by Add value.
 * OnLogicExportXml stores rows, sizing the array on the first call. Lookups scan in table order
 * and return the first match, or null when nothing is loaded or after Destroy.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class Dskill_focusSer : XmlSerializer
    {
        [SerializeField]
        private Dskill_focusInfo[] mArrays;

        public Dskill_focusSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("skill_focus"); } }

        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new Dskill_focusInfo[iMaxRows];
            }
            mArrays[iRow] = new Dskill_focusInfo(table);
        }
        /// <summary>
        /// True until the first row is stored and again after Destroy.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }
        public Dskill_focusInfo GetByLevel(int level)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Level == level)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// When several rows share an Add value, the earliest in table order is returned.
        /// </summary>
        public Dskill_focusInfo GetByAdd(int add)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Add == add)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
