namespace Civilization.GameLogic.Network.Protos
{
    /// <summary>
    /// Custom messages about a map point.
    /// </summary>
    public enum PointPackage
    {
        /// <summary>
        /// A single inner request on a point: the PlayerRequestsInnerEnum operation, then its values.
        /// </summary>
        SINGLE_OPT_INNER_REQ = 0x65,
    }
}
