namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Button functions a DPersonalBtnFunInfo row lists for a personal building; the values are
    /// the RedeployStyle button styles, so UPGRADE is the extend button (22).
    /// </summary>
    public enum PersonalBuildFunType
    {
        UPGRADE = 22,
    }
}
