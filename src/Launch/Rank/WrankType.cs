namespace Civilization.Launch.Rank
{
    /// <summary>
    /// The kind of a rank service reply, read at index 1 of the reply.
    /// </summary>
    public enum WrankType
    {
        /// <summary>
        /// A range of a rank list: first and last position, a result code, then the rows (the
        /// same kind the challenge ranking reads as 5).
        /// </summary>
        RankCount = 5,
    }
}
