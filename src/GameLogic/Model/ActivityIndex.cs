using System;
using Civilization.GameLogic.RedPoint;

namespace Civilization.GameLogic.Model
{
    /// <summary>
    /// 活动列表索引信息
    /// </summary>
    public class ActivityIndex
    {
        /// <summary>
        /// A list-entry summary for one activity. BeRed combines a stored flag with the red-point
        /// system.
        /// </summary>
        public int Index;
        /// <summary>
        /// 活动ID(活动具体配置)
        /// </summary>
        public int ActivityID;
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName;
        /// <summary>
        /// 活动类型(玩法类型)
        /// </summary>
        public ACT_DYNAMIC_TYPE ActivityType;
        /// <summary>
        /// 是否显示红点标识(0:关闭 1:开启)
        /// </summary>
        public int BeOpenRed;
        /// <summary>
        /// 红点类型
        /// </summary>
        public RedPointType redpointType;
        /// <summary>
        /// 红点标识(是否有未领取奖励)
        /// </summary>
        private bool _beRed;
        public bool BeRed 
        {
            // Setting false clears only the stored flag, so the getter can still return true
            // through BeOpenRed or the red-point result.
            set 
            {
                this._beRed = value;
            }
            get 
            {
                //新的红点标识
                bool beRed = false;
                // The red-point system is queried on every read, so the value can change without
                // this object being touched.
                API.RedPoint.GetRedResult(redpointType, ref beRed);
                // Any one of the three sources turns the badge on: the stored flag, a non-zero
                // BeOpenRed, or the red-point result.
                return this._beRed || BeOpenRed != 0 || beRed;
            }
        }
    }
    
    /// <summary>
    /// 活动信息
    /// </summary>
    public class ActivityDetialInfo
    {
        /// <summary>
        /// 活动ID(唯一标识)
        /// </summary>
        public int ActivityID;
        /// <summary>
        /// 活动类型(玩法类型)
        /// </summary>
        public ACT_DYNAMIC_TYPE ActivityType;
        /// <summary>
        /// 活动归属类型(普通活动,联盟活动,资源中心)
        /// </summary>
        public ACT_BELONG_TYPE ActivityBelongType;
        /// <summary>
        /// 是否自动开启(0:否 1:是)
        /// </summary>
        public int IsAuto;
        /// <summary>
        /// 活动状态(0:未开启 1:已开启 2:已结束)
        /// </summary>
        public int Status;
        /// <summary>
        /// 是否可加入(进入弹窗)
        /// </summary>
        public int CanJoin;
        /// <summary>
        /// 活动名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 活动描述
        /// </summary>
        public string Desc;
        /// <summary>
        /// 活动开始时间
        /// </summary>
        public long BeginTime;
        /// <summary>
        /// 活动结束时间
        /// </summary>
        public long EndTime;
        /// <summary>
        /// 持续时间(分钟)
        /// </summary>
        public int OnLineTime;
    }
}
