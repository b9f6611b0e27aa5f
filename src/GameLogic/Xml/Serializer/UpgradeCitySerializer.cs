/*
 * Loads the city upgrade table row by row into an array and finds a row by its ID. Rows arrive
 * through OnLogicExportXml, and Destroy drops them.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class UpgradeCitySerializer : XmlSerializer
    {

        public const string FileName = "UpgradeCity";
        [SerializeField]
        private UpgradeCityInfo[] mArrays;
        public UpgradeCitySerializer() : base()
        {
        }


        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new UpgradeCityInfo[iMaxRows];
            }
            mArrays[iRow] = new UpgradeCityInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The argument is compared with each row's ID field. The first matching non-null row in
        /// table order is returned, or null when none matches or nothing is loaded.
        /// </summary>
        public UpgradeCityInfo GetUpgradeCityInfoByID(int level)
        {
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    UpgradeCityInfo info = mArrays[i];
                    if (info != null && info.ID == level)
                    {
                        return info;
                    }
                }
            }
            return null;
        }
    }
}
