/*
 * Holds the alliance activity rows sent by the server and answers queries over them. The base
 * Record fills one AllianceActivity per row through ReadItemData. The lookup and red-dot methods
 * then scan the Data list in row order.
 */
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
  
    public class AllianceActivity
    {
        public int nID;  //活动ID 
        public long EndTime;  //结束时间
        /// <summary>
        /// Only the value 1 counts as showing a red dot in HasRedPoint and IsRedPoint; any other
        /// value counts as no dot.
        /// </summary>
        public int bRed;   //是否显示红点
    }

    public  class AllianceActivityRecord : Record<AllianceActivity>
    {
        public AllianceActivityRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.DYNAMICACTIVITYREC)
        {
        }

        /// <summary>
        /// Columns are read by position: 0 is the activity ID, 1 is a 64-bit end time and 2 is the
        /// red-dot flag. Reordering these reads would put values into the wrong fields.
        /// </summary>
        protected override void ReadItemData(int row, AllianceActivity item, VarStore varStore)
        {
            int index = 0;
            item.nID= varStore.GetInt(index++);
            item.EndTime = varStore.GetInt64(index++);
            item.bRed = varStore.GetInt(index++);
        }

        /// <summary>
        /// 获取指定ID的所有行
        /// </summary>
        public List<AllianceActivity> GetAllActivity(int id)
        {
            // Several rows may share one ID, so every match is collected in row order. If nothing
            // matches, the result is an empty list, not null.
            List<AllianceActivity> list = new List<AllianceActivity>();
            for (int i = 0; i < Data.Count; i++)
            {
                AllianceActivity item = Data[i];
                if (item != null && item.nID == id)
                {
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Returns the first row whose ID matches, or null when none does. Later rows with the same
        /// ID are never returned.
        /// </summary>
        public AllianceActivity GetActivityByID(int id)
        {
            AllianceActivity activity = null;
            for (int i = 0; i < Data.Count; i++)
            {
                AllianceActivity item = Data[i];
                if (item != null && item.nID == id)
                {
                    return item;
                }
            }
            return activity;
        }
        /// <summary>
        /// Scans every row without stopping early and reports true if any row has bRed equal to 1.
        /// An empty record gives false.
        /// </summary>
        public bool HasRedPoint()
        {
            bool result = false;//是否有红点 

            for (int i = 0; i < Data.Count; i++)
            {
                AllianceActivity item = Data[i];
                if (item != null && item.bRed == 1)
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Like HasRedPoint, but only rows with the given ID count. For example, if ID 5 appears
        /// twice with flags 0 and 1, the result is true.
        /// </summary>
        public bool IsRedPoint(int id)
        {
            bool result = false;//是否有红点 

            for (int i = 0; i < Data.Count; i++)
            {
                AllianceActivity item = Data[i];
                if (item != null && item.nID == id && item.bRed == 1)
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
