/*
 * Maps a name to a per-world value using rows of the "WorldRelation" table. Each row has a Name
 * and a Relation list of pairs. GetXmlName finds the row for a name, then the pair whose ItemName
 * equals the world number, and returns its ItemVaule. When no pair fits, the name itself comes
 * back; only an unloaded table gives null.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWorldRelationSer : XmlSerializer
    {
        [SerializeField]
        private DWorldRelationInfo[] mArrays;

        public DWorldRelationSer()
            : base()
        {
        }

        public const string FileName = "WorldRelation";

        /// <summary>
        /// 读取 XML
        /// </summary>
        /// <param name="iMaxRows"></param>
        /// <param name="iRow"></param>
        /// <param name="table"></param>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new DWorldRelationInfo[iMaxRows];
            }
            mArrays[iRow] = new DWorldRelationInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        public override bool DataIsEmpty()
        {
            return null == mArrays;
        }

        /// <summary>
        /// Returns the first non-null row with this name, or null.
        /// </summary>
        public DWorldRelationInfo GetInfo(string name)
        {
            if (null == this.mArrays) { return null; }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].Name == name)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public string GetXmlName(string name, int world)
        {
            if (null == this.mArrays) { return null; }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].Name == name)
                {
                    // If a row with this name has no entry for the world, the scan goes on to any
                    // later row with the same name.
                    for (int j = 0; j < mArrays[i].Relation.Count; ++j)
                    {
                        if (null != mArrays[i].Relation[j] && mArrays[i].Relation[j].ItemName == world)
                        {
                            return mArrays[i].Relation[j].ItemVaule;
                        }
                    }
                }
            }
            // For example, a name with no entry for world 3 is returned unchanged.
            return name;
        }
    }
}
