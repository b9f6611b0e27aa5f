/*
 * Holds one territory tile per row of the player grid record. ReadItemData copies each row's
 * columns into a PlayerGridInfo, and GetSumYield combines that tile's stored output figures into
 * one total. Coordinates, outputs and timestamps are plain public fields that callers read
 * directly.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 区域信息
    /// </summary>
    public class PlayerGridInfo
    {
        /// <summary>x坐标</summary>
        public short mX = 0;
        /// <summary>y坐标</summary>
        public short mY = 0;
        /// <summary>地块类型</summary>
        public short mCityType;
        /// <summary>是否可以攻击</summary>
        public short mIsCanAttack = 0;
        /// <summary>占领时间</summary>
        public long mOwnTime = 0;
        /// <summary>资源类型</summary>
        public short mResType = 0;
        /// <summary>基础产量</summary>
        public int mBaseOutput = 0;
        /// <summary>产量加成</summary>
        public int mAddOutput = 0;
        /// <summary>采集增加</summary>
        public int mAddPercentOutput = 0;
        /// <summary>放弃时间(不为0代表放弃状态)</summary>
        public long mAbandonTime = 0;
        /// <summary>领地等级</summary>
        public short mLevel = 0;
        ///<summary>冷却结束时间</summary>
        public long mDelayedTime = 0;
        /// <summary>
        /// 获取区域的总基础产出
        /// </summary>
        /// <returns></returns>
        public int GetSumYield()
        {
            // A tile with zero base output yields 0 even when mAddOutput is set, so the flat bonus
            // only counts on tiles that already produce.
            if (mBaseOutput == 0)
            {
                return 0;
            }
            // The percent bonus applies to base output only, and the int cast drops its fraction:
            // base 205, flat 50 and percent 10 give 205 + 50 + (int)20.5 = 275.
            int sum = this.mBaseOutput + this.mAddOutput + (int)(this.mBaseOutput * this.mAddPercentOutput * 0.01f);
            return sum;
        }

        /// <summary>
        /// 是不是相等 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool EqualCoord(int x, int y)
        {
            // The short fields widen to int for the comparison, so an x or y outside the short
            // range never matches.
            return mX == x && mY == y;
        }

    }
    /// <summary>
    /// 领地数据 
    /// </summary>
    public class PlayerGridRecord : Record<PlayerGridInfo>
    {
        public PlayerGridRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_PLAYER_GRID)
        {

        }

        protected override void ReadItemData(int row, PlayerGridInfo item, VarStore varStore)
        {
            // Columns are read by position in this fixed order, so the order must match the row
            // layout exactly.
            int index = 0;
            item.mX = varStore.GetShort(index++);
            item.mY = varStore.GetShort(index++);
            item.mCityType = varStore.GetShort(index++);
            item.mIsCanAttack = varStore.GetShort(index++);
            item.mOwnTime = varStore.GetInt64(index++);
            item.mResType = varStore.GetShort(index++);
            item.mBaseOutput = varStore.GetInt(index++);
            item.mAddOutput = varStore.GetInt(index++);
            item.mAddPercentOutput = varStore.GetInt(index++);
            item.mAbandonTime = varStore.GetInt64(index++);
            item.mLevel = varStore.GetShort(index++);
            // Column 11 is stepped over without being read, so mDelayedTime comes from column 12.
            index++;
            item.mDelayedTime = varStore.GetInt64(index++);
        }
    }
}
