/*
 * Loads the reward table into an array row by row through OnLogicExportXml and serves DRewardInfo
 * lookups by string ID. DSerMgr reaches it through API.Serial for its reward queries. Destroy
 * clears the rows, so DataIsEmpty is true again.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// The reward table: one DRewardInfo per reward ID.
    /// </summary>
    public class DRewardSer : XmlSerializer
    {
        [SerializeField]
        private DRewardInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("Reward");
            }
        }

        /// <summary>
        /// The array length is fixed by iMaxRows on the first call, and rows never delivered remain
        /// null slots.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DRewardInfo[iMaxRows];
            }
            mArrays[iRow] = new DRewardInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The first row with the ID, or null.
        /// </summary>
        public DRewardInfo GetByID(string id)
        {
            if (mArrays == null || string.IsNullOrEmpty(id))
            {
                return null;
            }
            // The scan compares ID strings by value in table order. With duplicate IDs, only the
            // earliest row is ever returned.
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
