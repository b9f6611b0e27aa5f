/*
 * Loads the TalentBookConfig table into an array of DFreeTalenBookConfigInfo rows.
 * OnLogicExportXml fills one row per call, and callers read either one row by ID with a
 * first-match scan or the whole array through GetData.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalentBookConfigSer : XmlSerializer
    {
        public const string FileName = "TalentBookConfig";

        [SerializeField]
        private DFreeTalenBookConfigInfo[] mArrays;


         public DFreeTalentBookConfigSer()
        {
        }



    
        /// <summary>
        /// iRow must stay below the iMaxRows of the first call, which fixes the array length.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DFreeTalenBookConfigInfo[iMaxRows];
            }

            mArrays[iRow] = new DFreeTalenBookConfigInfo(table);
           
        }


        public override void Destroy()
        {

            mArrays = null;

            base.Destroy();
        }

        /// <summary>
        /// Returns null both when nothing is loaded and when no ID matches.
        /// </summary>
        public DFreeTalenBookConfigInfo GetByID(int id)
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

        /// <summary>
        /// Hands out the stored array reference, which is null before loading and after Destroy, so
        /// a caller that edits it edits the table.
        /// </summary>
        public DFreeTalenBookConfigInfo[] GetData()
        {
            return mArrays;
        }
    }

}
