/*
 * Collects the ItemPic table rows, finds one by string ID with a first-match scan, and hands out
 * the whole array through GetData.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DItemPicSer : XmlSerializer
    {
        [SerializeField]
        private DItemPicInfo[] mArrays;
        public const string FileName = "ItemPic";

        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DItemPicInfo[iMaxRows];

            mArrays[iRow] = new DItemPicInfo(table);
        }

        override public void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns null when nothing is loaded or no row has that ID.
        /// </summary>
        public DItemPicInfo GetByID(string id)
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
        /// Returns the stored array itself, or null when nothing is loaded or after Destroy.
        /// </summary>
        public DItemPicInfo[] GetData()
        {
            return mArrays;
        }
    }
}
