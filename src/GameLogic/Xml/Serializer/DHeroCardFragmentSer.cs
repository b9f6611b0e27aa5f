/*
 * Loads the HeroCardFragment table as DHeroCardFragmentInfo rows. Each row can also take nested
 * Group child nodes, which are handed on to the row's own OnLogicExportXml. Lookups by FragmentID,
 * Count or SkillCardID scan in table order and return the first match or null. DataIsEmpty reports
 * true until the first row arrives and again after Destroy.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{

    public class DHeroCardFragmentSer : XmlSerializer
    {

        [SerializeField]
        private DHeroCardFragmentInfo[] mArrays;


         public DHeroCardFragmentSer()
        {
        }

             public string FileName
        {

            get
            {
                return GetXMLName("HeroCardFragment");
            }

        }


    
        /// <summary>
        /// The first call sizes the array from iMaxRows, and every iRow must fit within it.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DHeroCardFragmentInfo[iMaxRows];
            }

            // The row must exist before its Group children are passed to it below.
            mArrays[iRow] = new DHeroCardFragmentInfo(table);

            // 扩展性标签转化，规则：Group 例 <Group/><Group/>
            XMLNodeList kGroupList = table.GetNodeList("Group");
            if (kGroupList != null)
            {
                int nGroupCount = kGroupList.Count;
                int idx = 0;
                // Each Group node is passed with the total count and a running index. For example,
                // three Group nodes arrive as indexes 0, 1 and 2 with count 3, the same pattern
                // this class uses for table rows.
                foreach (XMLNode kGroup in kGroupList)
                {
                    mArrays[iRow].OnLogicExportXml(nGroupCount, idx++, kGroup);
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

        public DHeroCardFragmentInfo GetByFragmentID(string fragmentid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].FragmentID == fragmentid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first row with this Count, whatever fragment it belongs to.
        /// </summary>
        public DHeroCardFragmentInfo GetByCount(int count)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Count == count)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// String IDs are compared by value, and the earliest matching row wins.
        /// </summary>
        public DHeroCardFragmentInfo GetBySkillCardID(string skillcardid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].SkillCardID == skillcardid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }

}
