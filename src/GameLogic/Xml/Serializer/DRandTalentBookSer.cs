/*
 * Loads the RandTalentBook table, where a single call reads every RandBook child of the given node
 * instead of one row per call, and looks the entries up by string ID. Each child is wrapped in a
 * DRandBookNode and then given its own OnLogicExportXml call. Lookups return null before loading
 * or after Destroy.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRandTalentBookSer : XmlSerializer
    {
        [SerializeField]
        DRandBookNode[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("RandTalentBook");
            }
        }


        /// <summary>
        /// iMaxRows and iRow are not used here; a null table is ignored, and the array is sized
        /// from the child count on the first call.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (table == null) return;

            XMLNodeList talentNode = table.GetNodeList("RandBook");
            if (talentNode != null)
            {
                int length = talentNode.Count;
                if (mArrays == null)
                {
                    mArrays = new DRandBookNode[length];
                }

                int index = 0;
                foreach (Lanuch.XML.XMLNode node in talentNode)
                {
                    mArrays[index] = new DRandBookNode(node);
                    // The same node is passed first to the constructor and then to
                    // OnLogicExportXml, in that order, for every child.
                    mArrays[index].OnLogicExportXml(node);
                    ++index;
                }
            }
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
        /// Compares IDs with string equality and returns the first match in child order, or null.
        /// </summary>
        public DRandBookNode GetRandBookInfo(string id)
        {
            if (mArrays == null)
            {
                return null;
            }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }

            return null;
        }

    }
}
