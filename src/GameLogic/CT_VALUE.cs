namespace Civilization.GameLogic
{
    /// <summary>
    /// Buff query and buff sync sub-types, numbered as the buff sub-messages.
    /// </summary>
    public enum CT_VALUE
    {
        CTV_BUFF = 1,
        CTV_BUFF_EFFECT = 2,
    }
}
