/*
 * Reads one row of the FormationChallengeReward table: the difficulty, the reward type, the
 * threshold count and the reward ids as a string list.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeRewardInfo : DInfoBase
    {
        public DFormationChallengeRewardInfo(XMLNode table)
        {
            // DFormationChallengeRewardSer compares this threshold with the kill count for type 1
            // rows.
            ConditionNum = StringHelper.IntParse(table.GetValue("@ConditionNum"), 0);
            RewardID = ParseStringList(table.GetValue("@RewardID"));
            DifficultID = StringHelper.IntParse(table.GetValue("@DifficultID"), 0);
            RewardType = StringHelper.IntParse(table.GetValue("@RewardType"), 0);
        }

        public int ConditionNum { get; private set; }
        public List<string> RewardID { get; private set; }
        public int DifficultID { get; private set; }
        public int RewardType { get; private set; }
    }
}
