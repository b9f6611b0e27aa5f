/*
 * Holds the InnerSeaTrade table rows, exposes the raw array through Datas, and finds a row by
 * level or by description text. Lookups scan in table order and return the first match or null.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DInnerSeaTradeSer : XmlSerializer
    {
        [SerializeField]
        private DInnerSeaTradeInfo[] mArrays;
        public string FileName { get { return GetXMLName("InnerSeaTrade"); } }
        /// <summary>
        /// Returns the stored array itself, so callers see null before loading and after Destroy.
        /// Writes to its slots change what the lookups find.
        /// </summary>
        public DInnerSeaTradeInfo[] Datas { get { return mArrays; } }

        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DInnerSeaTradeInfo[iMaxRows];

            mArrays[iRow] = new DInnerSeaTradeInfo(table);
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

        /// <summary>
        /// Levels are matched exactly; a level with no row gives null.
        /// </summary>
        public DInnerSeaTradeInfo GetByLevel(int level)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Level == level)
                    return mArrays[i];
            }
            return null;
        }

        public DInnerSeaTradeInfo GetByDes(string des)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Des == des)
                    return mArrays[i];
            }
            return null;
        }
    }
}
