/*
 * Holds DResIdMapperValueInfo rows read from the ResIDMapperValue table and looks one up by ID.
 * OnLogicExportXml fills the array by row index, and Destroy clears it before the base cleanup.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMapperValueSer : XmlSerializer
    {
        public const string FileName = @"ResIDMapperValue";
        [UnityEngine.SerializeField]
        private DResIdMapperValueInfo[] mArrays;

        public DMapperValueSer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DResIdMapperValueInfo[iMaxRows];
            }
            mArrays[iRow] = new DResIdMapperValueInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A linear scan that skips null slots and returns the first row with the given ID. It
        /// returns null when the array is not loaded or no row matches.
        /// </summary>
        public DResIdMapperValueInfo Get(int id)
        {
            if (mArrays == null)
            {
                return null;
            }

            DResIdMapperValueInfo val = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                val = mArrays[i];
                if (val == null)
                {
                    continue;
                }

                if (val.ID == id)
                {
                    return val;
                }
            }

            return null;
        }
    }
}
