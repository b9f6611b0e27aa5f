using System.Collections.Generic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationSer : XmlSerializer
    {
        [SerializeField]
        private DFormationInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("Formation");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DFormationInfo[iMaxRows];
            }
            mArrays[iRow] = new DFormationInfo(table);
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

        public DFormationInfo GetFormationById(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public List<DFormationInfo> GetShowFormation(int key)
        {
            List<DFormationInfo> list = new List<DFormationInfo>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    list.Add(mArrays[i]);
                }
            }
            return list;
        }
    }
}
