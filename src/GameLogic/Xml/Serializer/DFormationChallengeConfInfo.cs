/*
 * Reads one row of the FormationChallengeConf table: a difficulty id and its soldier add percent,
 * both parsed with 0 as IntParse's fallback.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeConfInfo : DInfoBase
    {
        public DFormationChallengeConfInfo(XMLNode table)
        {
            SoldierAddPercent = StringHelper.IntParse(table.GetValue("@SoldierAddPercent"), 0);
            DifficultID = StringHelper.IntParse(table.GetValue("@DifficultID"), 0);
        }

        public int SoldierAddPercent { get; private set; }
        public int DifficultID { get; private set; }
    }
}
