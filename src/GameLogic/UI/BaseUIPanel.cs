namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events every panel sends the same way.
    /// </summary>
    public static class BaseUIPanel
    {
        public enum PanelEventDefine
        {
            /// <summary>
            /// The panel asks to be closed.
            /// </summary>
            Close = 99001,
        }
    }
}
