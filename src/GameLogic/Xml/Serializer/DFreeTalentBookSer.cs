/*
 * Loads the TalentBook table as DFreeTalenBookInfo rows. Rows are filled one per OnLogicExportXml
 * call into an array sized on the first call. GetByID and GetByColor scan in table order and
 * return the first match or null. GetData exposes the whole array.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalentBookSer : XmlSerializer
    {
        public const string FileName = "TalentBook";

        [SerializeField]
        private DFreeTalenBookInfo[] mArrays;


         public DFreeTalentBookSer()
        {
        }



    
        /// <summary>
        /// Every iRow must be below the iMaxRows given on the first call, since that sets the array
        /// length.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DFreeTalenBookInfo[iMaxRows];
            }

            mArrays[iRow] = new DFreeTalenBookInfo(table);
           
        }


        public override void Destroy()
        {

            mArrays = null;

            base.Destroy();
        }

        public DFreeTalenBookInfo GetByID(int id)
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
        /// When several rows share a Color, only the earliest row is returned.
        /// </summary>
        public DFreeTalenBookInfo GetByColor(int color)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Color == color)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live array reference, which is null before any load and after Destroy.
        /// </summary>
        public DFreeTalenBookInfo[] GetData()
        {
            return mArrays;
        }
    }

}
