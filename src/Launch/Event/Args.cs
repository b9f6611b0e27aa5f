namespace Civilization.Launch.Event
{
    /// <summary>
    /// Positions in a custom message from the server: 0 the message kind, 1 the custom id, and the
    /// custom data from CustomStartIdx on, beginning with its sub-message id.
    /// </summary>
    public enum Args
    {
        CustomStartIdx = 2,
    }
}
