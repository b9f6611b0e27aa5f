using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Reward queries under the names the challenge panel uses: the general challenge's reward
    /// state query, as the challenge reward panel sends it.
    /// </summary>
    public enum AwardType
    {
        GeneralChallenge = (int)HeroChallengeRewardPanelService.C2S_GERNAL_CHANLLENG.CS_CHALLENGE_MSG_QUERY_REWARD,
    }
}
