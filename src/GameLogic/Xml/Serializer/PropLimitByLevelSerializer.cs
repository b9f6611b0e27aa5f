/*
 * Loads the prop limit by level table into an array of PropLimitByLevelInfo rows and finds rows by
 * their Level value with a linear scan. OnLogicExportXml sizes the array on its first call and
 * stores each row at its index. Destroy drops the array, so lookups return null until the table is
 * loaded again.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class PropLimitByLevelSerializer : XmlSerializer
    {

        public const string FileName = "PropLimitByLevel";
        [SerializeField]
        private PropLimitByLevelInfo[] mArrays;
        public PropLimitByLevelSerializer() : base()
        {
        }


        /// <summary>
        /// iMaxRows counts only on the first call; later calls reuse that array.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new PropLimitByLevelInfo[iMaxRows];
            }
            mArrays[iRow] = new PropLimitByLevelInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the first row whose Level equals level and skips null rows. Returns null when
        /// no row holds the level or the table is not loaded.
        /// </summary>
        public PropLimitByLevelInfo GetPropLimitByLevelInfoByLevel(int level)
        {
            PropLimitByLevelInfo PropLimitByLeveinfo = null;
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    // The loop variable doubles as the result holder, so the trailing return null
                    // is needed. After a full scan without a match it still holds the last row.
                    PropLimitByLeveinfo = mArrays[i];
                    if (null != PropLimitByLeveinfo)
                    {
                        if (PropLimitByLeveinfo.Level == level)
                        {
                            return PropLimitByLeveinfo;
                        }
                    }
                }
            }
            return null;
        }
    }
}
