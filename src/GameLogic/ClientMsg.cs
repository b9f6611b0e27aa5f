using Civilization.GameLogic.UI;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Sub-types of the resource requests (103) under the names the paid resource panel uses.
    /// </summary>
    public static class ClientMsg
    {
        public enum UPacketCommand
        {
            /// <summary>
            /// The forced collection of the chosen resource, as the resource panel sends it.
            /// </summary>
            PB_OBJECT_EXCHANGE = ResTradeHelper.CLICK_SureForceGet,
        }
    }
}
