/*
 * Holds one colour entry read from an XML node. Its ID and weight come from attributes, and its
 * child OutBook nodes become DOutBookInfo entries whose weights are added up. The owner constructs
 * it first, then calls OnLogicExportXml with the same node and stores the returned sum in
 * SubTotalWeight.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DOutColorNode : DInfoBase 
	{
        string mID;
        float mWeight;
        /// <summary>
        /// Sum of the child book weights. It stays 0 until a caller assigns the result of
        /// OnLogicExportXml to it.
        /// </summary>
        public float SubTotalWeight = 0;
        DOutBookInfo[] mArrays;

		public DOutColorNode(XMLNode table) 
		{
            mID = table.GetValue("@ID");
            mWeight = API.StringHelper.FloatParse(table.GetValue("@Weight"));
		}

        public string ID
        {
            get { return mID; }
        }

        public float Weight
        {
            get { return mWeight; }
        }

        public DOutBookInfo[] Arrays
        {
            get { return mArrays;}
        }
        #region Logic Methods

        /// <summary>
        /// Fills Arrays from the OutBook children in document order and returns their total weight.
        /// For example, weights 2.5 and 1.5 give 4. When the node has no OutBook list, it returns 0
        /// and leaves Arrays untouched.
        /// </summary>
        public float OnLogicExportXml(XMLNode table)
        {
            float weight = 0;
            var list = table.GetNodeList("OutBook");
            if (list != null)
            {
                int total = list.Count;
                if (mArrays == null)
                {
                    mArrays = new DOutBookInfo[total];
                }

                var index = 0;
                foreach (XMLNode item in list)
                {
                    mArrays[index] = new DOutBookInfo(item);
                    weight += mArrays[index].Weight;
                    index++;
                }
            }
            return weight;
        }

        #endregion

        public class DOutBookInfo : DInfoBase
        {
            string mID;
            float mWeight;

            public DOutBookInfo(XMLNode table)
            {
                mID = table.GetValue("@ID");
                mWeight = API.StringHelper.FloatParse(table.GetValue("@Weight"));
            }

            public string ID
            {
                get { return mID; }
            }

            public float Weight
            {
                get { return mWeight; }
            }
        }

	}
}
