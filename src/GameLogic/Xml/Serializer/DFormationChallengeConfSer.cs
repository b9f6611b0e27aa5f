/*
 * Keeps the FormationChallengeConf rows in an array filled row by row on export, and finds the row
 * for a difficulty. Slots that are never filled stay null and are skipped.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeConfSer : XmlSerializer
    {
        [SerializeField]
        private DFormationChallengeConfInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("FormationChallengeConf");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DFormationChallengeConfInfo[iMaxRows];
            }
            mArrays[iRow] = new DFormationChallengeConfInfo(table);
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


        public DFormationChallengeConfInfo GetByDifficultID(int difficultID)
        {
            // Returns the first row with the difficulty id in row order, so a duplicate id later
            // in the table is never reached. Returns null when none matches or nothing is loaded.
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].DifficultID == difficultID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
