/*
 * Holds build count rows loaded from the "BuildCount" table, one DPerBuildCountInfo per row index.
 * It offers lookup by building type and access to the whole set.
 */
using Civilization.Lanuch.XML;
using UnityEngine;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPerBuildCountInfoSer : XmlSerializer
    {
        public const string FileName = "BuildCount";

        [SerializeField]
        private DPerBuildCountInfo[] mArrays;

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                // The array is sized from iMaxRows on the first row, and later rows fill their own
                // slots.
                mArrays = new DPerBuildCountInfo[iMaxRows];
            }
            mArrays[iRow] = new DPerBuildCountInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        /// <summary>
        /// Returns the first row whose BuildingType equals type, or null if none does.
        /// </summary>
        public DPerBuildCountInfo GetByBuildingType(int type)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BuildingType == type)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored array reference rather than a copy, so callers share the same
        /// instances.
        /// </summary>
        public DPerBuildCountInfo[] GetAllBuildConfig()
        {
            return mArrays;
        }

        public override void Destroy()
        {
            mArrays = null;
        }
    }
}
