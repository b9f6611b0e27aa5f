namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panels that ask the server for their local event tips; the type goes first in the request.
    /// </summary>
    public static class ConveneDefine
    {
        public enum ConveneUiType
        {
            CONQUERSHOP = 1,
        }
    }
}
