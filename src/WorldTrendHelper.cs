/**
 * @file     WorldTrendHelper.cs
 * @brief    世界大势数据和计算的辅助类
 * @date     2017.9.26
 * @version  v1.0
 */

using System;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Utils;
using UnityEngine;

/// <summary>
/// Enums for the world trend messages and era states, and the per-row data used by WorldTrendCell.
/// </summary>
public class WorldTrendHelper
{
    public enum SC_SUB_Info
    {
        SC_SUB_MSG_QUERY_DATA   = 1,            //查询数据
        SC_SUB_MSG_RECEIVE_REWARD = 2,          //领取奖励
        SC_SUB_MSG_QUERY_DAYS = 3,          //查看时代已用天数
    }
    /// <summary>
    /// 领奖状态
    /// </summary>
    public enum TrendAwardState
    {
        /// <summary>
        /// These values are cast straight from the server's reward state, so the numbers must
        /// match.
        /// </summary>
        None = -1,                     //无
        ERA_REWARD_NOT_RECEIVE = 0,    //未领取
        ERA_REWARD_RECEIVE = 1,        //已领取
    }
    /// <summary>
    /// 时代领奖的返回字段
    /// </summary>

    public enum SC_Award
    {
        ERA_REWARD_COL_ERA_INDEX = 0,  //时代枚举
        ERA_REWARD_COL_REWARD_ID = 1,  //奖励ID
        ERA_REWARD_COL_STATE = 2,      //是否已领取
    }
    /// <summary>
    /// 时代状态
    /// </summary>
    public enum AgeState
    {
        None = -1,  //无
        /// <summary>
        /// The implicit values are 0, 1 and 2, and the row code compares against these names.
        /// </summary>
        History,    //历史时代
        Now,        //进行中时代
        Future,     //未来时代
    }


    /// <summary>
    ///  时代枚举 对应 tab_u_DaShi_Events.XML 的 EraIndex 字段
    /// </summary>

    public enum EraIndex
    {
        /// <summary>
        /// The values from 0 upward match the era index from config and the mAgeID sent in claim
        /// requests, so the order must not change.
        /// </summary>
        ERA_INDEX_NONE = -1,        //无
        ERA_INDEX_PEACE,            //和平时代
        ERA_INDEX_WAR,              //战争时代
        ERA_INDEX_CASTLE,           //城主时代
        ERA_INDEX_KINGDOM,          //国王时代
        ERA_INDEX_EMPEROR,          //皇帝时期
        ERA_INDEX_HEGEMONY,         //新霸主
        ERA_INDEX_HEGEMONY2,        //霸主
        ERA_INDEX_MAX
    }

    public enum CS_Award
    {
        CS_SUB_MSG_QUERY_DATA   = 1, //查询时代信息
        CS_SUB_MSG_RECEIVE_REWARD = 2,//领取奖励
    }
    /// <summary>
    /// 期望年号的类型
    /// </summary>
    public enum GuildState
    {
        None = 0,                       //无
        ERA_GUILD_TYPE_ALLIANCE = 1,    //联盟
        ERA_GUILD_TYPE_DUCHY = 2,       //公爵
        ERA_GUILD_TYPE_KINDOM = 3,      //王国
        ERA_GUILD_TYPE_EMPIRE = 4       //帝国
    }


    /// <summary>
    /// 单个单元中用到的信息包装数据结构
    /// </summary>
    public class TrendCellData
    {
        /// <summary>
        /// id 
        /// </summary>
        public int mAgeID;
        public int mAwardID;

        /// <summary>
        /// 奖励领取状态
        /// </summary>
        public TrendAwardState mAwardState;

        /// <summary>
        /// 时间
        /// </summary>
        public Int64 mTimeCell;

        /// <summary>
        /// 时代记录的开始时间
        /// </summary>
        public Int64 mAgeBeginTime;

        /// <summary>
        /// The length of the era in seconds. The row divides it by 86400 to show days.
        /// </summary>
        public int mAgeDay;

      
      
        /// <summary>
        /// 依次从配置表中依次赋值
        /// </summary>
        public WorldTrendInfoExt mConfigInfo;

        public int mCurCityNums;

        public int mCurGuildNums;

        public AgeState mAgeState = AgeState.None;

        public void CloneRewardRecordInfo(WorldTrendRewardData rewardData)
        {
            this.mAwardID = rewardData.mAwardID;
            this.mAwardState = (TrendAwardState)rewardData.mAwardState;
        }

        public void CloneConfigInfo(WorldTrendInfoExt info)
        {
            if (info != null)
            {
                // Defaults: the era counts as past and its reward state as unknown until server
                // data overrides them.
                this.mAgeID = info.EraIndex;
                this.mConfigInfo = info;
                this.mAgeState = AgeState.History;
                this.mAwardState = TrendAwardState.None;
            }
            else
            {
                LogHelper.LogWarning("CloneConfigInfo  null !!!");
            }
        }
    }

    /// <summary>
    /// 联盟玩法随着时间和人数增删的   年号 ID--数量统计类
    /// </summary>
    public class GuildSumsInfo
    {
        public GuildState mGuildState;
        public int mNums;

        public GuildSumsInfo()
        {

        }
    }
}
