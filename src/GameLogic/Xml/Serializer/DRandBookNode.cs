/*
 * Builds a two-level tree from XML. Each OutColor child becomes a DOutColorNode, which in turn
 * loads its own OutBook children and reports their total weight.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRandBookNode : DInfoBase 
	{
        string mID;
        DOutColorNode[] mArrays;

		public DRandBookNode(XMLNode table) 
		{
            mID = table.GetValue("@ID");

		}

        public string ID
        {
            get { return mID; }
        }

        public DOutColorNode[] Arrays
        {
            get { return mArrays;}
        }

        #region Logic Methods

        /// <summary>
        /// Constructs each colour node and then immediately calls its OnLogicExportXml on the same
        /// child node. That call is what makes SubTotalWeight hold the colour's book weight sum;
        /// without it, the sum would stay 0 and the node's Arrays would stay empty.
        /// </summary>
        public void OnLogicExportXml(XMLNode table)
        {
            var list = table.GetNodeList("OutColor");
            if (list != null)
            {
                int total = list.Count;
                if (mArrays == null)
                {
                    mArrays = new DOutColorNode[total];
                }
                
                var index = 0;
                foreach (XMLNode item in list)
                {
                    mArrays[index] = new DOutColorNode(item);
                    mArrays[index].SubTotalWeight = mArrays[index].OnLogicExportXml(item);
                    index++;
                }
            }
        }
        #endregion
	}
}
