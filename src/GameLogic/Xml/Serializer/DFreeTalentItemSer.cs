/*
 * Loads the TalentBookEffect table as DFreeTalentItemInfo rows. While loading, it also tracks the
 * largest TalentType seen in TalentTypeCount. Rows are found by string ID with a first-match scan,
 * or read all together through GetData.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalentItemSer : XmlSerializer
    {
        public const string FileName = "TalentBookEffect";

        [SerializeField]
        private DFreeTalentItemInfo[] mArrays;

        /// <summary>
        /// Holds the highest TalentType among the loaded rows, starting from 0. If every type is 0
        /// or negative, it stays 0.
        /// </summary>
        public int TalentTypeCount { get; private set; }

         public DFreeTalentItemSer()
        {
        }



    
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DFreeTalentItemInfo[iMaxRows];
            }


            // The row has to be built first, so that its TalentType can be compared.
            mArrays[iRow] = new DFreeTalentItemInfo(table);
            // For example, rows with types 1, 3 and 2 leave TalentTypeCount at 3, whatever order
            // they arrive in.
            if(mArrays[iRow].TalentType> TalentTypeCount)
            {
                TalentTypeCount = mArrays[iRow].TalentType;
            }
        }


        public override void Destroy()
        {

            mArrays = null;

            base.Destroy();
        }

        /// <summary>
        /// The ID is a string compared by value, and only the first matching row is returned.
        /// </summary>
        public DFreeTalentItemInfo GetByID(string id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DFreeTalentItemInfo[] GetData()
        {
            return mArrays;
        }

    }
}
