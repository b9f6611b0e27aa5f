namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Slots of the GeneralInfoDataView_Change store: the view mode, then the General.
    /// </summary>
    public enum EM_UpdateIndex
    {
        ObjType = 0,
        ObjSuper = 1,
    }

    /// <summary>
    /// Slots of a member row's main-city event: X, then Y.
    /// </summary>
    public enum COORD_PARAM
    {
        ID_X = 0,
        ID_Y = 1,
    }

    /// <summary>
    /// Slots of a nobility reply: the sub-message at 2, the result code from 3.
    /// </summary>
    public enum EnumDataType
    {
        INT_TWO = 2,
        INT_THREE = 3,
    }
}
