using System.Collections.Generic;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// One team of an army as the battle json lists it: its hero, its place in the formation and
    /// its soldier kind.
    /// </summary>
    public class TeamData
    {
        public string heroId = string.Empty;

        public int armyPos;

        public int subSoldierType;
    }

    /// <summary>
    /// The teams of one side of a battle, read from the side's json
    /// ({"team":[{"heroId":..,"armyPos":..,"subSoldierType":..},..]}). The battle creates the
    /// side's teams in this order, so GetTeamData hands them out one after another.
    /// </summary>
    public class ArmyData
    {
        public TeamData[] teams;

        /// <summary>
        /// Index of the next team GetTeamData hands out; set to 0 to start over.
        /// </summary>
        public int Position { get; set; }

        public ArmyData(string json)
        {
            List<TeamData> list = new List<TeamData>();
            if (!string.IsNullOrEmpty(json))
            {
                LitJson.JsonData army = LitJson.JsonMapper.ToObject(json);
                if (army != null && army.IsObject && army.ContainsKey("team"))
                {
                    LitJson.JsonData team = army["team"];
                    for (int i = 0; i < team.Count; i++)
                    {
                        LitJson.JsonData item = team[i];
                        TeamData data = new TeamData();
                        data.heroId = item.ContainsKey("heroId") ? item["heroId"].ToString() : string.Empty;
                        data.armyPos = item.ContainsKey("armyPos") ? API.StringHelper.IntParse(item["armyPos"].ToString(), 0) : 0;
                        data.subSoldierType = item.ContainsKey("subSoldierType") ? API.StringHelper.IntParse(item["subSoldierType"].ToString(), 0) : 0;
                        list.Add(data);
                    }
                }
            }
            teams = list.ToArray();
        }

        /// <summary>
        /// The next team not yet handed out, or null once all were.
        /// </summary>
        public TeamData GetTeamData()
        {
            if (teams == null || Position >= teams.Length)
            {
                return null;
            }
            return teams[Position++];
        }
    }

    /// <summary>
    /// A talent a hero plays at the start of the battle; teamID is the hero's team (army position
    /// + 10000).
    /// </summary>
    public class FreeTalentData
    {
        public string heroId;

        public string talentConfigID;

        public int teamID;

        public FreeTalentData(string heroId, string talentConfigID, int teamID)
        {
            this.heroId = heroId;
            this.talentConfigID = talentConfigID;
            this.teamID = teamID;
        }
    }

    /// <summary>
    /// What the action list adds to both armies: each side's war flag and level, and the talents
    /// played before the fight.
    /// </summary>
    public class ArmyDataPlus
    {
        public int atkFlagType;

        public int atkFlagLv;

        public int defFlagType;

        public int defFlagLv;

        public List<FreeTalentData> attackFreeTalentList = new List<FreeTalentData>();

        public List<FreeTalentData> defenceFreeTalentList = new List<FreeTalentData>();
    }
}
