/*
 * Loads conquer shop rows into an array and hands them out as a list. The file name is built by
 * API.Role.WorldIndex from the base name on every read, rather than being a fixed constant.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using static Civilization.GameLogic.API;
    using Civilization.Lanuch.XML;
    using System.Collections.Generic;
    using UnityEngine;

    public class ConquerShopSerializer : XmlSerializer
    {
        [SerializeField]
        private ConquerShopInfo[] mArrays;

        public string FileName
        {
            get
            {
                return API.Role.WorldIndex("ConquerShop");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new ConquerShopInfo[iMaxRows];
            }
            this.mArrays[iRow] = new ConquerShopInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Builds a fresh list over the stored rows on each call, so callers may change the list
        /// without touching the array. Returns null, not an empty list, when no rows have loaded.
        /// </summary>
        public List<ConquerShopInfo> GetConquerShopInfo()
        {
            List<ConquerShopInfo> list = null;
            if (this.mArrays != null)
            {
                list = new List<ConquerShopInfo>();
                for (int i = 0; i < this.mArrays.Length; i++)
                {
                    list.Add(this.mArrays[i]);
                }
            }
            return list;
        }
    }
}
