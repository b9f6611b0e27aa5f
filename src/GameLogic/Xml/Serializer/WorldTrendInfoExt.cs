/*
 * Holds one era entry of the world trend config. The constructor reads every attribute once. Ints
 * and longs fall back to 0 through the parse helpers, while the text fields keep the raw attribute
 * strings, and the properties only return the stored values.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    [Serializable]
    public class WorldTrendInfoExt
    {
        [SerializeField]
        int eraIndex;
        [SerializeField]
        int param1;
        [SerializeField]
        int param2;
        [SerializeField]
        string ageName;
        [SerializeField]
        string agIcon;
        [SerializeField]
        string conditionTime;
        [SerializeField]
        string conditionNums;
        [SerializeField]
        string result;
        [SerializeField]
        long minTime;
        [SerializeField]
        long maxTime;
        [SerializeField]
        string conditionTitle;
        [SerializeField]
        string resultTitle;
        [SerializeField]
        int guildLevel;
        [SerializeField]
        string mAllianceActivity;
        public WorldTrendInfoExt(XMLNode table)
        {
            eraIndex = API.StringHelper.IntParse(table.GetValue("@EraIndex"), 0);
            // Param1 is parsed here, but Param2 is parsed further down. Both fall back to 0.
            param1 = API.StringHelper.IntParse(table.GetValue("@Param1"), 0);
            ageName = table.GetValue("@AgeName");
            agIcon = table.GetValue("@AgIcon");
            conditionTime = table.GetValue("@ConditionTime");
            conditionNums = table.GetValue("@ConditionNums");
            result = table.GetValue("@Result");
            param2 = API.StringHelper.IntParse(table.GetValue("@Param2"), 0);
            // Minimum and maximum times use LongParse, so values beyond the int range are kept,
            // with 0L as the fallback.
            minTime = API.StringHelper.LongParse(table.GetValue("@MinTime"), 0L);
            maxTime = API.StringHelper.LongParse(table.GetValue("@MaxTime"), 0L);
            conditionTitle = table.GetValue("@ConditionTitle");
            // This value is exposed through the ResultTile property.
            resultTitle = table.GetValue("@ResultTitle");
            guildLevel = API.StringHelper.IntParse(table.GetValue("@GuildLevel"), 0);
            // Stored as raw text; no parsing happens here.
            mAllianceActivity = table.GetValue("@AllianceActivity");
            // An auto-property without SerializeField, so Unity serialization does not include it.
            this.PlayerLevelLimitAdd = API.StringHelper.IntParse(table.GetValue("@PlayerLevelLimitAdd"), 0);
        }

        //时代
        public int EraIndex { get { return eraIndex; } }
        //条件模式
        public int Param1 { get { return param1; } }
        //条件时长
        public int Param2 { get { return param2; } }
        //时代名称
        public string AgeName { get { return ageName; } }
        //时代ICON
        public string AgIcon { get { return agIcon; } }
        //条件时间
        public string ConditionTime { get { return conditionTime; } }
        //条件数量
        public string ConditionNums { get { return conditionNums; } }
        //奖励
        public string Result { get { return result; } }
        //最小时间
        public long MinTime{ get { return minTime; } }
        //最大时间
        public long MaxTime { get { return maxTime; } }
        //条件描述
        public string ConditionTitle { get { return conditionTitle; } }
        //奖励描述
        public string ResultTile { get { return resultTitle; } }

        /// <summary>
        /// 联盟活动是否生效的联盟等级条件
        /// </summary>
        public int GuildLevel { get { return this.guildLevel; } }
        /// <summary>
        /// 联盟活动是否生效的联盟条件
        /// </summary>
        public string AllianceActivity
        {
            get { return mAllianceActivity; }
        }

        /// <summary>
        /// 提高
        /// </summary>
        public int PlayerLevelLimitAdd { get; private set; }
    }
}
