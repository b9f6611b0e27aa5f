namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// What the city declare panel is opened for; it reads the value as CityDeclareEnum.
    /// </summary>
    public enum CityDelcareCommand_SVR
    {
        CITY_DECLARE_CMDSVR_DECLARE = CityDeclareEnum.OK,
        CITY_DECLARE_CMDSVR_DECLARECANCEL = CityDeclareEnum.Cancel,
    }
}
