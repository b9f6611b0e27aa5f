namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Button events of the growth reward panel as its service listens for them.
    /// </summary>
    public enum GrowthRewardPanelEvent
    {
        BtnClickTask = GrowthRewardPanel.OnTaskBtnClickEvent,
        BtnClickArmyCnt = GrowthRewardPanel.OnArmyCntBtnClickEvent,
        BtnClickChallenge = GrowthRewardPanel.OnChallengeBtnClickEvent,
        BtnClickExploit = GrowthRewardPanel.OnExploitBtnClickEvent,
        BtnClickBattleArena = GrowthRewardPanel.OnBattleArenaBtnClickEvent,
        BtnClickClose = GrowthRewardPanel.OnClickBtnClickEvent,
        BtnClickUsther = GrowthRewardPanel.OntTaskClickEvent,
    }
}
