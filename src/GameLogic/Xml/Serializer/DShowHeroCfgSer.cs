/*
 * Loads the ShowHeroCfg table into an array through OnLogicExportXml and answers two queries on
 * it. One returns a row by hero ID, and the other returns the IDs of heroes whose WorldType is
 * above a given one. Unfilled slots stay null, and both queries skip them.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShowHeroCfgSer : XmlSerializer
    {
        [SerializeField]
        private DShowHeroCfgInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ShowHeroCfg");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DShowHeroCfgInfo[iMaxRows];
            }
            mArrays[iRow] = new DShowHeroCfgInfo(table);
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
        /// IDs are compared as strings by value, so the first row with an equal ID wins. With no
        /// loaded data, the result is null.
        /// </summary>
        public DShowHeroCfgInfo GetByID(string id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The IDs of the heroes shown only from a later world type than this one.
        /// </summary>
        public List<string> GetHeroGreaterThanWorldType(int worldType)
        {
            List<string> list = new List<string>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // The test is strict and reads WorldType, not ShowWorldType. Example: for
                // worldType 2, rows with WorldType 3 are listed and rows with WorldType 2 are not.
                if (mArrays[i] != null && mArrays[i].WorldType > worldType)
                {
                    list.Add(mArrays[i].ID);
                }
            }
            return list;
        }
    }
}
