namespace Civilization.GameLogic.Model
{
    /// <summary>
    /// Row types of an alliance activity's detail list (UIType.Type), as the activity panel
    /// service fills them: 0 holds the guild level, 2 and 6 a state title.
    /// </summary>
    public enum PanelDataType
    {
        TYPE_DATA_ALLIANCE_EXPLAIN = 0,
        TYPE_DATA_ALLIANCE_COUNTRY_OPTION = 2,
        TYPE_DATA_ALLIANCE_CTIZEN_RULE = 6,
    }
}
