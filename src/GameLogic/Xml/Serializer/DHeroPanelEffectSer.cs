/*
 * Keeps the HeroPanelEffect table as an array of rows filled one at a time during loading. It
 * finds a row by ID or effect name with a linear scan that returns the first match. DataIsEmpty
 * and the lookups treat an unloaded table as empty, and Destroy releases the rows before the base
 * cleanup.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DHeroPanelEffectSer : XmlSerializer
    {
        [SerializeField]
        private DHeroPanelEffectInfo[] mArrays;
        public string FileName { get { return GetXMLName("HeroPanelEffect"); } }

        /// <summary>
        /// The first call allocates iMaxRows slots. Each call then stores row iRow, so a repeated
        /// index overwrites the earlier row.
        /// </summary>
        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DHeroPanelEffectInfo[iMaxRows];

            mArrays[iRow] = new DHeroPanelEffectInfo(table);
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

        public DHeroPanelEffectInfo GetByID(string id)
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

        public DHeroPanelEffectInfo GetByEffectName(string effectname)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].EffectName == effectname)
                    return mArrays[i];
            }
            return null;
        }
    }
}
