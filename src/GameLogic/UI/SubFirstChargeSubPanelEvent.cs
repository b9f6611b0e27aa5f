namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events the first charge sub panel sends to its owner: show an item's description, claim
    /// a reward, go to the charge shop.
    /// </summary>
    public enum SubFirstChargeSubPanelEvent
    {
        ShowDesPanel = 1001,
        RewardRequire = 1002,
        ClickGoto = 1003,
    }
}
