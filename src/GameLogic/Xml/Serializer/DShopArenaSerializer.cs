/*
 * Loads the ShopArena table row by row into an array and finds a row by its Index value. Destroy
 * clears the array, after which DataIsEmpty is true and lookups return null.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopArenaSerializer : XmlSerializer
    {
        [SerializeField]
        private DShopArenaInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ShopArena");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DShopArenaInfo[iMaxRows];
            }
            mArrays[iRow] = new DShopArenaInfo(table);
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
        /// The argument is matched against each row's Index field, not the array position. The
        /// first match in table order is returned, or null when there is none.
        /// </summary>
        public DShopArenaInfo GetShopExploitInfo(int index)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Index == index)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
