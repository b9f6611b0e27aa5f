namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Where a card shown on the hero card panel came from, as GetHeroCradPanel reads it (the
    /// values of HeroCardSouce).
    /// </summary>
    public class CommonCardPanel
    {
        public enum COM_CD_PAL_TYPE
        {
            TYPE_CHALLENGE_GEN = HeroCardSouce.RewardGet,   //挑战奖励获得的武将
        }
    }
}
