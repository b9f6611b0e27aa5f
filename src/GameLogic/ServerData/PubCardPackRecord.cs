/*
 * Keeps one PubCardPack per row of the pub card pack refresh record and lets callers pick out the
 * packs of one source. ReadItemData passes each row to SetData, which fills the private-set
 * properties, and GetCardBySource then filters the loaded list.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using System.Collections;
using System;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 卡包数据
    /// </summary>
    public class PubCardPack
    {
        /// <summary>
        /// 卡包ID
        /// </summary>
        public int nCardPackId { private set; get; }
        /// <summary>
        /// 刷新次数
        /// </summary>
        public int nRefreshCount { private set; get; }
        /// <summary>
        /// 每天免费使用次数
        /// </summary>
        public int nDailyFreeUse { private set; get; }
        /// <summary>
        /// CD开始时间
        /// </summary>
        public long nCoolDownStartTime { private set; get; }
        /// <summary>
        /// 卡包来源
        /// </summary>
        public int nSource { private set; get; }
		/// <summary>
		/// 卡包状态
		/// </summary>
		public int nCardState { private set; get; }
        /// <summary>
        /// 冷却时间
        /// </summary>
        public long CoolTimeInterval
        {
            private set;
            get;
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="varStore"></param>
        public void SetData(VarStore varStore)
        {
            // Rewinds the read cursor so the sequential reads below start at column 0 regardless
            // of earlier reads on the store; pack ID, refresh count, free uses, cooldown start,
            // source, state and interval must follow the row layout in that order.
            varStore.Position = 0;
            nCardPackId = varStore.GetShort();
            nRefreshCount = varStore.GetShort();
            nDailyFreeUse = varStore.GetShort();
            nCoolDownStartTime = varStore.GetInt64();
            nSource = varStore.GetShort();
            nCardState = varStore.GetShort();
            CoolTimeInterval = varStore.GetInt64();
        }
    }

    /// <summary>
    /// 卡包数据client
    /// </summary>
    public class PubCardPackRecord : Record<PubCardPack>
    {
        public PubCardPackRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_PUB_CARDPACK_REFRESH_RECORD)
        {
        }

        protected override void ReadItemData(int row, PubCardPack item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// 根据来源获取卡片
        /// </summary>
        public ArrayList GetCardBySource(int source)
        {
            // Returns the packs whose nSource equals source and whose nCardState is anything but
            // 1, in list order. For example, with sources 3, 3, 5 and states 0, 1, 0, asking for 3
            // returns only the first pack. The ArrayList is untyped, so callers cast each element
            // back to PubCardPack, and an unmatched source gives an empty list.
            ArrayList aList = new ArrayList(Data.Count);
            for(int nIdx = 0;nIdx < Data.Count;nIdx ++ )
            {
                if (source == Data[nIdx].nSource
				&&  Data[nIdx].nCardState != 1)
                {
                    aList.Add(Data[nIdx]);
                }
            }
            return aList;
        }
    }
}
