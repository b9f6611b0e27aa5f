/*
 * Three parallel sets of table record callbacks: rows added or removed, a bulk grid load with a
 * count, a single cell update by row and column, and clearing. The sets differ only in how the
 * record is located: on its own, in a view, or on an object inside a view.
 */
using ClientNet;

namespace Civilization.Core.Interface
{
    public interface IRecord
    {
        void on_record_add_row (string strRecordName, IGameRecord record, int nRow, int nRows);

        void on_record_remove_row (string strRecordName, IGameRecord record, int nRow);

        void on_record_grid (string strRecordName, IGameRecord record, int nCount);

        void on_record_single_grid (string strRecordName, IGameRecord record, int nRow, int nCol);

        /// <summary>
        /// Clear gets no IGameRecord, so implementers have only the record name to act on.
        /// </summary>
        void on_record_clear (string strRecordName);
    }

    /// <summary>
    /// Same callbacks as IRecord, each prefixed by the id of the view holding the record.
    /// </summary>
    public interface IViewRecord
    {
        void on_record_add_row (int iViewID, string strRecordName, IGameRecord record, int nRow, int nRows);

        void on_record_remove_row (int iViewID, string strRecordName, IGameRecord record, int nRow);

        void on_record_grid (int iViewID, string strRecordName, IGameRecord record, int nCount);

        void on_record_single_grid (int iViewID, string strRecordName, IGameRecord record, int nRow, int nCol);
        void on_record_clear (int iViewID, string strRecordName);
    }

    /// <summary>
    /// Same callbacks again, located by view id plus the object's index inside that view.
    /// </summary>
    public interface IViewObjRecord
    {
        void on_record_add_row (int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nRow, int nRows);

        void on_record_remove_row (int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nRow);

        void on_record_grid (int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nCount);

        void on_record_single_grid (int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nRow, int nCol);

        void on_record_clear (int iViewID, int iViewObjIndex, string strRecordName);
    }
}
