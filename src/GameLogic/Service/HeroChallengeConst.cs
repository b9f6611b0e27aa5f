namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Challenge kinds of the hero challenge panel, as ChallengeType numbers them.
    /// </summary>
    public static class HeroChallengeConst
    {
        /// <summary>
        /// 名将挑战
        /// </summary>
        public const int GeneralChallenge = (int)ChallengeType.CHALLENGE_GENERAL;
        /// <summary>
        /// 精英挑战, limited to a daily count.
        /// </summary>
        public const int MinChallenge = (int)ChallengeType.CHALLENGE_ELITE;
        /// <summary>
        /// Hero hunt, limited to a daily count; the next number after the challenge kinds.
        /// </summary>
        public const int HeroHunt = (int)ChallengeType.CHALLENGE_MAX;
    }
}
