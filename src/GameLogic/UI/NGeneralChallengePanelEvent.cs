using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the general challenge panel as its service listens for them.
    /// </summary>
    public enum NGeneralChallengePanelEvent
    {
        EVENT_CLOSE = (int)UIAction.Back,
        EVENT_ATTACK = NewGeneralChallengePanel.Attack,
        EVENT_CLICK_FORMATION = NewGeneralChallengePanel.ClickFormation,
        EVENT_CLICK_HERO = NewGeneralChallengePanel.ClickHero,
        EVENT_SKIP = NewGeneralChallengePanel.ClickSkip,
        EVENT_CLICK_REWARD = NewGeneralChallengePanel.ClickReward,
        EVENT_CLICK_RANK = NewGeneralChallengePanel.ClickRank,
        EVENT_AFTER_SHOW_ANIMATION = NewGeneralChallengePanel.AFTER_SHOW_PANEL,
    }

    /// <summary>
    /// The reward row of the general challenge panel: claiming the reward of a level.
    /// </summary>
    public enum NGeneralPreviewPanelEvent
    {
        EVENT_GET_REWARD = NewGeneralChallengePanel.GETREWARD,
    }
}
