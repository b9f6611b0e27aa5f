/*
 * Keeps the EquItemComprise rows in an array filled one row per OnLogicExportXml call, and looks
 * up the ways to make an item. The array is sized by iMaxRows when the first row arrives; slots
 * never filled stay null, and lookups skip them.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEquItemCompriseSer : XmlSerializer
    {
        [SerializeField]
        private DEquItemCompriseInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("EquItemComprise");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DEquItemCompriseInfo[iMaxRows];
            }
            mArrays[iRow] = new DEquItemCompriseInfo(table);
        }

        /// <summary>
        /// Returns true until the first row arrives, and again after Destroy.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public List<DEquItemCompriseInfo> GetComWay(string key)
        {
            // Collects every row whose GetItem equals the key, in row order. The result is an
            // empty list, never null, when nothing matches or no data is loaded.
            List<DEquItemCompriseInfo> list = new List<DEquItemCompriseInfo>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].GetItem == key)
                {
                    list.Add(mArrays[i]);
                }
            }
            return list;
        }
    }
}
