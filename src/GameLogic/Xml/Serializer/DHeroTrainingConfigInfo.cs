/*
 * Holds one row of the training count table: an ID, a number of times and a silver cost. Each is
 * parsed as an integer when the object is built and never changed afterwards.
 */
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 武将特训次数配置
    /// </summary>
    public class DHeroTrainingConfigInfo : DInfoBase
    {
        private int mID;
        /// <summary>
        /// 特训次数
        /// </summary>
        private int mTimes;
        /// <summary>
        /// 消耗的银币数
        /// </summary>
        private int mCostSilver;
        public DHeroTrainingConfigInfo(XMLNode table)
        {
            // All three values come from IntParse with 0 as its second argument. No range check is
            // done, so zero or negative values pass through as read.
            this.mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            this.mTimes = API.StringHelper.IntParse(table.GetValue("@Times"), 0);
            this.mCostSilver = API.StringHelper.IntParse(table.GetValue("@CostSilver"), 0);
        }
        public int ID
        {
            get
            {
                return this.mID;
            }
        }
        public int Times
        {
            get
            {
                return this.mTimes;
            }
        }
        public int CostSilver
        {
            get
            {
                return this.mCostSilver;
            }
        }
    }
}
