namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the declare war panel as its service listens for them.
    /// </summary>
    public static class EventDefine_UI_DeclaWar_Panel
    {
        public const int DeclaWar_Declawar = DeclaWarPanel.DECLA_WAR;
        public const int DeclaWar_Startagem = DeclaWarPanel.STRATAGEM;
    }
}
