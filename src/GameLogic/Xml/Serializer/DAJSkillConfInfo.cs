/*
 * Reads skill configuration rows, but only the row whose ID is "Base" fills the per-job maximum
 * levels and MaxSkillCount. Every other row keeps a null dictionary and a MaxSkillCount of 0, so
 * MaxLevel returns 0 for any job on those rows.
 */
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.XML;
using System.Collections.Generic;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAJSkillConfInfo : DInfoBase
    {
        private Dictionary<HeroAssistDef.AssistJobType, int> MaxLevelDic;

        public DAJSkillConfInfo(XMLNode table)
        {
            ID = table.GetValue("@ID");
            if (ID == "Base")
            {
                List<int> lvlLst = ParseInt32List(table.GetValue("@MaxLevel"), ',');
                int lvl = 0;
                MaxLevelDic = new Dictionary<HeroAssistDef.AssistJobType, int>();
                // Job types from AJT_OFFICER up to AJT_MAX take list values in order, so "5,10,15"
                // gives the first job 5 and the next 10. The list must hold a value for every job
                // type, and any extra values are ignored.
                for (HeroAssistDef.AssistJobType jobTp = HeroAssistDef.AssistJobType.AJT_OFFICER; jobTp < HeroAssistDef.AssistJobType.AJT_MAX; jobTp++)
                {
                    MaxLevelDic.Add(jobTp, lvlLst[lvl++]);
                }
                MaxSkillCount = API.Tools.IntParse(table.GetValue("@MaxSkillCount"));
            }
        }

        public string ID { get; private set; }

        /// <summary>
        /// Returns 0 for rows other than Base and for job types that have no entry.
        /// </summary>
        public int MaxLevel(HeroAssistDef.AssistJobType jobType)
        {
            if(MaxLevelDic == null)
            {
                return 0;
            }

            if(MaxLevelDic.ContainsKey(jobType))
            {
                return MaxLevelDic[jobType];
            }

            return 0;
        }

        public int MaxSkillCount { get; private set; }
    }
}
