namespace ClientNet
{
    /// <summary>
    /// Told by RecordSystem of the changes to one table: of the player (view and item -1), of a
    /// view (item -1) or of an object in a view. op as GameReceiver applies it: 0 rows added,
    /// 1 cleared, 2 cells changed, 3 row removed, 4 one cell changed.
    /// </summary>
    public interface IRecordObserver
    {
        string RecordName { get; }

        int ViewIdent { get; }

        int ItemIdent { get; }

        void OnRecordEvent(int op, IGameRecord record, int row, int rows);
    }
}
