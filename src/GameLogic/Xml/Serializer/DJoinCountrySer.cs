/*
 * Keeps the JoinCountry table rows and answers lookups by ID, name or background image. Two
 * shortcuts return just the dialogue XML path or the battle guide path of the row with a given ID.
 * Every lookup scans from the first row, stops at the first match, and returns null when nothing
 * matches or no rows are loaded.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DJoinCountrySer : XmlSerializer
    {
        [SerializeField]
        private DJoinCountryInfo[] mArrays;
        public string FileName { get { return GetXMLName("JoinCountry"); } }

        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DJoinCountryInfo[iMaxRows];

            mArrays[iRow] = new DJoinCountryInfo(table);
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
        /// Gives the same null for an unknown ID as for an unloaded table.
        /// </summary>
        public string GetDialogueXMLPathByID(string id)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                    return mArrays[i].DialogueXml;
            }
            return null;
        }

        /// <summary>
        /// Same search as GetDialogueXMLPathByID, but returns BattleGuide from the matched row.
        /// </summary>
        public string GetBattleGuidePathByID(string id)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                    return mArrays[i].BattleGuide;
            }
            return null;
        }

        public DJoinCountryInfo GetByID(string id)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Uses an exact, case-sensitive name comparison.
        /// </summary>
        public DJoinCountryInfo GetByName(string name)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Name == name)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Exact match on BgImage; if several rows share an image, the earliest is returned.
        /// </summary>
        public DJoinCountryInfo GetByBgImage(string bgimage)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].BgImage == bgimage)
                    return mArrays[i];
            }
            return null;
        }
    }
}
