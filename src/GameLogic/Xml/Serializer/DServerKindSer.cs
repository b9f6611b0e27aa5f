/*
 * Keeps the ServerKind table as an array of DServerKindInfo rows loaded by OnLogicExportXml. It
 * offers two list views of it, one filtered by channel and one of the whole table. Both views
 * build a new list on each call, so callers may change the list freely.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DServerKindSer : XmlSerializer
    {
        [SerializeField]
        private DServerKindInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ServerKind");
            }
        }

        /// <summary>
        /// Sized from iMaxRows on the first call only; rows never delivered stay null.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DServerKindInfo[iMaxRows];
            }
            mArrays[iRow] = new DServerKindInfo(table);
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

        public List<DServerKindInfo> GetListByChannel(int key)
        {
            // Without loaded data the result is an empty list, never null. Matching rows keep
            // their table order.
            List<DServerKindInfo> list = new List<DServerKindInfo>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Channel == key)
                {
                    list.Add(mArrays[i]);
                }
            }
            return list;
        }

        public List<DServerKindInfo> GetList()
        {
            List<DServerKindInfo> list = new List<DServerKindInfo>();
            if (mArrays != null)
            {
                // Every slot is copied as it is, null slots included, since this copy does no
                // filtering.
                list.AddRange(mArrays);
            }
            return list;
        }
    }
}
