/*
 * Holds the loaded PriorityConf table and turns an integer bit mask into the Desc names of the
 * rights it grants. The raw table is also exposed through Prioritis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PriorityConfSerializer : Serializer
    {
        public const string FileName = "PriorityConf";

        [SerializeField]
        private PriorityConfInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The names of the rights set in the bit mask: bit PriorityID - 1 stands for a row.
        /// </summary>
        public List<string> PriorityNamesByInt(int priority)
        {
            List<string> names = new List<string>();
            if (mArrays == null)
            {
                return names;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Rows with a PriorityID of 0 or below are skipped, which keeps the shift count
                // from going negative. For example, a priority of 5 (binary 101) selects the rows
                // with PriorityID 1 and 3. C# uses only the low five bits of an int shift count,
                // so only IDs 1 to 32 map to distinct bits. Rows that share an ID each add their
                // Desc, in table order.
                if (mArrays[i] != null && mArrays[i].PriorityID > 0 && (priority & (1 << (mArrays[i].PriorityID - 1))) != 0)
                {
                    names.Add(mArrays[i].Desc);
                }
            }
            return names;
        }

        /// <summary>
        /// Returns the stored array itself, which is null before loading or after Destroy.
        /// </summary>
        public PriorityConfInfo[] Prioritis
        {
            get { return mArrays; }
        }
    }
}
