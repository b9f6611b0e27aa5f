/*
 * Uses the same table name, "AncientCountry", as AncientCountrySerializer, but keeps the rows as a
 * plain array and finds them by region ID with a linear scan.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAncientCInfoSer : XmlSerializer
    {
        public const string FileName = "AncientCountry";
        [SerializeField]
        private DAncientCInfo[] mArrays;

        public DAncientCInfoSer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAncientCInfo[iMaxRows];
            }
            this.mArrays[iRow] = new DAncientCInfo(table);
        }

        /// <summary>
        /// Only null counts as empty, and the array exists only after the first row has loaded.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return (this.mArrays == null);
        }

        /// <summary>
        /// Returns the first row whose RegionID matches, or null.
        /// </summary>
        public DAncientCInfo GetData(int regionId)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].RegionID == regionId)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        public override void Destroy()
        {
            this.mArrays = null;
        }
    }
}
