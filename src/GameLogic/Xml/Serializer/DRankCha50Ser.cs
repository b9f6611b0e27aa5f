/*
 * Reuses all rank challenge loading and lookups from DRankChallengeSer, changing only the table
 * name to RankChallenge50.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRankCha50Ser : DRankChallengeSer
    {
        public override string FileName
        {
            get
            {
                return GetXMLName("RankChallenge50");
            }
        }
    }
}
