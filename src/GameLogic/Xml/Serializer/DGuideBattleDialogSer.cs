/*
 * Loads the GuideBattleDialog table as DGuideBattleDialogInfo rows. The file name is built by
 * GetXMLName. OnLogicExportXml fills one slot per call, and lookups scan in table order for the
 * first row that matches. GetData needs both ID and Style to match, while the other lookups use a
 * single field.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{

    public class DGuideBattleDialogSer : XmlSerializer
    {

        [SerializeField]
        private DGuideBattleDialogInfo[] mArrays;


         public DGuideBattleDialogSer()
        {
        }

             public string FileName
        {

            get
            {
                return GetXMLName("GuideBattleDialog");
            }

        }


    
        /// <summary>
        /// The array is sized by the first call's iMaxRows, and every iRow must fit within it.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DGuideBattleDialogInfo[iMaxRows];
            }

            mArrays[iRow] = new DGuideBattleDialogInfo(table);
           
        }


        public override void Destroy()
        {

            mArrays = null;

            base.Destroy();
        }

        /// <summary>
        /// A row must match both the string ID and the Style, so rows with the same ID but a
        /// different Style are passed over.
        /// </summary>
        public DGuideBattleDialogInfo GetData(string id, int style)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id && mArrays[i].Style == style)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores ID, so it returns whichever row with this Style comes first in the table.
        /// </summary>
        public DGuideBattleDialogInfo GetByStyle(int style)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Style == style)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// == compares list references, so only the row's own HeroDialog list instance will match.
        /// </summary>
        public DGuideBattleDialogInfo GetByHeroDialog(List<SS_ItemInfo> herodialog)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].HeroDialog == herodialog)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }

}
