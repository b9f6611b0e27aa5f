namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Scene states sent with EventDefine.Scene_Switch; the values are those of
    /// SceneManager.SceneType.
    /// </summary>
    public enum GlobalState
    {
        /// <summary>
        /// The province choice on first login, the create scene.
        /// </summary>
        MAIN_SROOM = 4,
    }
}
