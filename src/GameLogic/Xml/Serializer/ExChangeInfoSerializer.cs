/*
 * Stores exchange rows from the "ExChangeInfo" table and returns one by ID. OnLogicExportXml fills
 * the array row by row after creating it on the first call. Destroy drops it, so GetExChangeInfo
 * returns null until rows are loaded again.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class ExChangeInfoSerializer : XmlSerializer
    {
        public const string FileName = "ExChangeInfo";
        [SerializeField]
        private ExChangeInfo[] mArrays;

        public ExChangeInfoSerializer()
            : base()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new ExChangeInfo[iMaxRows];
            }
            mArrays[iRow] = new ExChangeInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Linear scan that skips empty slots; the first row with a matching ID wins.
        /// </summary>
        public ExChangeInfo GetExChangeInfo(int id)
        {
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    ExChangeInfo info = mArrays[i];
                    if (info != null && info.ID == id)
                    {
                        return info;
                    }
                }
            }
            return null;
        }
    }
}
