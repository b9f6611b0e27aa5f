namespace Civilization.GameLogic.Network.Protos
{
    /// <summary>
    /// Operations of PointPackage.SINGLE_OPT_INNER_REQ; the reply names the operation it answers.
    /// </summary>
    public enum PlayerRequestsInnerEnum
    {
        /// <summary>
        /// Whether the city at x, y can be declared on.
        /// </summary>
        CHECK_CAN_DECLARE = 25,
    }
}
