/*
 * Loads the language table, one DlanguageInfo per row, and offers first-match lookups on each
 * column: nation id, nation name, the two prefix fields, the file name list and the reward type.
 * Each lookup walks the rows in table order and returns null both when the table is not loaded and
 * when no row matches. Callers need DataIsEmpty to tell those cases apart.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DlanguageSer : XmlSerializer
    {
        [SerializeField]
        private DlanguageInfo[] mArrays;
        public string FileName { get { return GetXMLName("language"); } }

        /// <summary>
        /// Allocates once from the first call's iMaxRows and then fills slot iRow, so rows can
        /// arrive in any order within that size.
        /// </summary>
        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DlanguageInfo[iMaxRows];

            mArrays[iRow] = new DlanguageInfo(table);
        }
        
        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        override public void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// nationid is matched exactly, and the first row with that id is returned.
        /// </summary>
        public DlanguageInfo GetBynationid(int nationid)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].nationid == nationid)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison of the first prefix field.
        /// </summary>
        public DlanguageInfo GetByprefixion1(string prefixion1)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].prefixion1 == prefixion1)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// The name match is exact, so a difference in case or spacing finds nothing.
        /// </summary>
        public DlanguageInfo GetBynationname(string nationname)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].nationname == nationname)
                    return mArrays[i];
            }
            return null;
        }

        public DlanguageInfo GetByprefixion2(string prefixion2)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].prefixion2 == prefixion2)
                    return mArrays[i];
            }
            return null;
        }

        public DlanguageInfo GetByfilenamelist(string filenamelist)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].filenamelist == filenamelist)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// When several rows share a reward type, only the earliest is returned.
        /// </summary>
        public DlanguageInfo GetByRewardType(int rewardtype)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].RewardType == rewardtype)
                    return mArrays[i];
            }
            return null;
        }
    }
}
