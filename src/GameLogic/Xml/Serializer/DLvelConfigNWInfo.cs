/*
 * Reads one guild level row from an XML node: level, experience (as a long), pack ID, garrison and
 * member limits and position settings. It also collects per-city-type building counts into
 * buildCount. The counts come from numbered "@GuildBuilding_" attributes scanned over a fixed
 * range of CityType values.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DLvelConfigNWInfo 
    {
        // ID
        public int ID { get; private set; }

        // 行会等级
        public int Level { get; private set; }

        // 升级经验
        public long Exp { get; private set; }

        // 建筑大礼包
        public string PackId { get; private set; }

        // 行会驻军数量
        public int FortMaxCount { get; private set; }

        // 可选坐标
        public string AvailablePos { get; private set; }

        // 自定义坐标
        public int CustomPosMax { get; private set; }

        // 成员数量
        public int MemberNum { get; private set; }

        //  占领城市数量
        public Dictionary<int, int> buildCount { get; private set; }

        public DLvelConfigNWInfo(Lanuch.XML.XMLNode table)
        {
            this.ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            this.Level = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            // Exp is a long, so experience totals beyond the int range are kept.
            this.Exp = API.StringHelper.LongParse(table.GetValue("@Exp"), 0);
            this.PackId = table.GetValue("@PackId");
            this.FortMaxCount = API.StringHelper.IntParse(table.GetValue("@FortMaxCount"), 0);
            this.AvailablePos = table.GetValue("@AvailablePos");
            this.CustomPosMax = API.StringHelper.IntParse(table.GetValue("@CustomPosMax"), 0);     
            this.MemberNum = API.StringHelper.IntParse(table.GetValue("@MemberNum"), 0);
            this.buildCount = new Dictionary<int, int>();
            // Walks every CityType from CONF_CITY_TYPE_MIN up to but not including 147, comparing
            // by integer value.
            for (CityType index = CityType.CONF_CITY_TYPE_MIN; (int)index < 147; index++)
            {

                // Builds the attribute name from the prefix and the numeric type, so type n reads
                // "@GuildBuilding_n".
                string value = table.GetValue(API.StringHelper.StringBuilder("@GuildBuilding_", (int)index));

                // Skipping empty values keeps absent types out of the dictionary instead of
                // storing 0 for them.
                if (!string.IsNullOrEmpty(value))
                {
                    int vap = API.Tools.IntParse(value, 0);
                    if (buildCount.ContainsKey((int)index))
                    {
                        buildCount[(int)index] = vap;
                    }
                    else
                    {
                        buildCount.Add((int)index, vap);
                    }
                }
             }
           
        }
        /// <summary>
        /// Clears the dictionary and drops the reference when the object is finalized.
        /// </summary>
        ~DLvelConfigNWInfo()
        {
            if (buildCount != null)
            {
                buildCount.Clear();
                buildCount = null;
            }
        }
    }
}
