/*
 * Loads the ShopWaresUnlock table into an array of rows through OnLogicExportXml and returns the
 * rows of one world type. The array is sized once, from iMaxRows on the first call. Destroy drops
 * it, so DataIsEmpty turns true again.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopWaresUnlockSer : XmlSerializer
    {
        [SerializeField]
        private DShopWaresUnlockInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ShopWaresUnlock");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DShopWaresUnlockInfo[iMaxRows];
            }
            mArrays[iRow] = new DShopWaresUnlockInfo(table);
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
        /// The rows of the world type.
        /// </summary>
        public List<DShopWaresUnlockInfo> GetShopWaresUnlockInfoList(int worldType)
        {
            // A new list is returned on each call, empty rather than null when nothing is loaded
            // or no row matches. Matches keep their table order, and null slots are skipped.
            List<DShopWaresUnlockInfo> list = new List<DShopWaresUnlockInfo>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].WorldType == worldType)
                {
                    list.Add(mArrays[i]);
                }
            }
            return list;
        }
    }
}
