/*
 * Holds button function rows read from the "PersonalBuildButtonFun" table, one DPersonalBtnFunInfo
 * per row index, and finds a row by city type.
 */
using Civilization.Lanuch.XML;
using UnityEngine;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPersonalBtnFunSer : XmlSerializer
    {
        public const string FileName = "PersonalBuildButtonFun";

        [SerializeField]
        private DPersonalBtnFunInfo[] mArrays;

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                // The first row allocates iMaxRows slots, and each later call fills the slot at
                // iRow.
                mArrays = new DPersonalBtnFunInfo[iMaxRows];
            }
            mArrays[iRow] = new DPersonalBtnFunInfo(table);
        }

        public override void Destroy()
        {
            // The rows are dropped before the base class does its own cleanup.
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the first row matching cityType. Returns null when nothing is loaded or no row
        /// matches.
        /// </summary>
        public DPersonalBtnFunInfo GetByCityType(int cityType)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].CityType == cityType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored array itself, or null before loading or after Destroy.
        /// </summary>
        public DPersonalBtnFunInfo[] GetData()
        {
            return mArrays;
        }
    }
}
