/*
 * Tracks obtained levels, one level number per row. SetDate reads that number from column 0, and
 * Obtained checks whether a given level appears in any loaded row.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
namespace Civilization.GameLogic.ServerData
{
    /*
* 客户端获取QQ记事本等级数据  
*/
    /// <summary>
    /// QQ记事本等级数据
    /// </summary>
    public class QQNoteLVData
    {
        public QQNoteLVData()
        {
            
        }

        /// <summary>
        /// 从服务器填充数据
        /// </summary>
        /// <param name="varStore"></param>
        public void SetDate(VarStore varStore)
        {
            int index = 0;
            ObtainedLv = varStore.GetInt(index++);
        }

        public int ObtainedLv { get; private set; }
    }

    public class QQNoteLVRecord : Record<QQNoteLVData>
    {
        public QQNoteLVRecord(): base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_BJ_NoteLevelRecForQQ)
        {
            
        }

        protected override void ReadItemData(int row, QQNoteLVData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        public bool Obtained(int lv)
        {
            // Returns false both when m_data is null and when no row holds lv; rows are scanned in
            // order, and the first equal level ends the search.
            if (m_data == null)
                return false;

            for (var i = 0; i < m_data.Count; i++)
            {
                if (m_data[i].ObtainedLv == lv)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
