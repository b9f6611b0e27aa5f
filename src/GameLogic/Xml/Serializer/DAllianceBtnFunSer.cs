/*
 * Loads alliance building button rows into an array and picks the row for a given city type. The
 * raw array is also exposed to callers.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAllianceBtnFunSer : XmlSerializer
    {
        [SerializeField]
        private DAllianceButtonFun[] mArrays;
        public const string FileName = "AllianceBuildButtonFun";

        public DAllianceBtnFunSer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAllianceButtonFun[iMaxRows];
            }
            this.mArrays[iRow] = new DAllianceButtonFun(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the first row with a matching integer CityType, or null when nothing has loaded
        /// or no row matches.
        /// </summary>
        public DAllianceButtonFun GetByCityType(int cityType)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].CityType == cityType)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Hands out the stored array itself rather than a copy.
        /// </summary>
        public DAllianceButtonFun[] GetData()
        {
            return this.mArrays;
        }
    }
}
