/*
 * Loads the GoTo table as DGoToInfo rows and looks them up by ID, TargetPos, ShowMsgBox or
 * ShowSystemText. The file name is built by the base helper GetXMLName from the base name. Rows
 * are filled one per OnLogicExportXml call into an array sized on the first call. Every lookup
 * scans in table order and returns the first row whose field equals the argument, or null when
 * none does or nothing is loaded.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{

    public class DGoToSer : XmlSerializer
    {

        [SerializeField]
        private DGoToInfo[] mArrays;


         public DGoToSer()
        {
        }

             /// <summary>
             /// Read on each access through GetXMLName, so the value can differ from the plain base
             /// name.
             /// </summary>
             public string FileName
        {

            get
            {
                return GetXMLName("GoTo");
            }

        }


    
        /// <summary>
        /// iRow must be below the first call's iMaxRows, because the array is never grown.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DGoToInfo[iMaxRows];
            }

            mArrays[iRow] = new DGoToInfo(table);
           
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

        public DGoToInfo GetByID(int id)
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
        /// String fields are compared by value, so two rows with the same TargetPos resolve to the
        /// earlier one.
        /// </summary>
        public DGoToInfo GetByTargetPos(string targetpos)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].TargetPos == targetpos)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule, keyed on the ShowMsgBox text.
        /// </summary>
        public DGoToInfo GetByShowMsgBox(string showmsgbox)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ShowMsgBox == showmsgbox)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule, keyed on the ShowSystemText text.
        /// </summary>
        public DGoToInfo GetByShowSystemText(string showsystemtext)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ShowSystemText == showsystemtext)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }

}
