namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// Difficulty ids of the rank challenge reward table (DRankChallengeRewardSer). General holds
    /// the ranking rewards.
    /// </summary>
    public enum ChallengeDifficultID
    {
        General = 0,
    }
}
