/*
 * Stores red point flags as bit sets, 64 flags per row, with each row's 64-bit value read from
 * column 0. GetRedFlag maps a flag id to a row and a bit, and the two list builders call it for
 * every id the loaded rows can hold.
 */
using System;
using Civilization.Core.Net;
using Civilization.Core.Var;
using System.Collections.Generic;

namespace Civilization.GameLogic.ServerData
{
    /*
* 客户端获取红法数据  
*/
    /// <summary>
    /// 红法数据
    /// </summary>
    public class RedPointRData
    {
        public RedPointRData()
        {
            
        }

        /// <summary>
        /// 从服务器填充数据
        /// </summary>
        /// <param name="varStore"></param>
        public void SetDate(VarStore varStore)
        {
            int index = 0;
            redFlag = varStore.GetInt64(index++);
        }

        public long redFlag { get; private set; }
    }

    public class RedPointRecord : Record<RedPointRData>
    {
        /// <summary>
        /// 每一个字段记录64个红点的状态
        /// </summary>
        private const int UNIT_TYPE_MAXBIT = 64;

        public RedPointRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_Red_Point)
        {

        }

        protected override void ReadItemData(int row, RedPointRData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// 获取红点状态
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetRedFlag(int index)
        {
            if (m_data == null)
                return false;

            // Id 130, for example, reads bit 130 % 64 = 2 of row 130 / 64 = 2, while ids 0 to 63
            // all live in row 0.
            var i = index % UNIT_TYPE_MAXBIT; //坐标
            var j = index / UNIT_TYPE_MAXBIT; //记录集序号

            // An id past the last loaded row reads as off rather than throwing.
            if (j >= m_data.Count)
                return false;

            // The shift is done on a long so bits 32 to 63 can be reached; bit 63 is the sign bit,
            // and the nonzero test still handles it.
            var bit = 1L << i;
            var bits = m_data[j].redFlag;

            return (bits & bit) != 0;
        }

        /// <summary>
        /// 获取红点状态包含的列表
        /// </summary>
        /// <returns></returns>
        public List<int> GetEnableRedList()
        {
            var idlist = new List<int>();

            if (m_data == null)
                return idlist;

            var id = 0;
            // Walks every id from 0 to 64 × row count − 1, so two rows give ids 0 to 127, and
            // keeps only the ids whose flag is set.
            for (var k = 0; k < UNIT_TYPE_MAXBIT * m_data.Count; k++)
            {
                if (GetRedFlag(id))
                {
                    idlist.Add(id);
                }
                id++;
            }

            return idlist;
        }

        /// <summary>
        /// 获取红点目录字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, bool> GetRedStateDic()
        {
            var iddict = new Dictionary<int, bool>();

            if (m_data == null)
                return iddict;

            var id = 0;
            // Adds every id in that same range with its state, set or not, so the dictionary holds
            // 64 entries per row.
            for (var k = 0; k < UNIT_TYPE_MAXBIT * m_data.Count; k++)
            {
                var temp = GetRedFlag(id);
                iddict.Add(id, temp);
                id++;
            }

            return iddict;
        }
    }
}
