using Civilization.Core.Var;

namespace Civilization.Core.Interface
{
    /// <summary>
    /// A table kept on the client and filled by custom messages rather than by the engine's
    /// tables: the rows' values come in args from startIndex, Cols values a row.
    /// </summary>
    public interface ITable
    {
        void on_table_add(string tableName, VarStore args, int iRows, int Cols, int startIndex);

        /// <summary>
        /// Rows put in at iRow; a table that keeps no row order takes them as added.
        /// </summary>
        void on_table_add_single(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
            on_table_add(tableName, args, Rows, Cols, startIndex);
        }

        void on_table_change_single(string tableName, VarStore args, int iRow, int Col, int Rows, int Cols, int startIndex);

        void on_table_change(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex);

        void on_table_delete(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex);

        void on_table_clear(string tableName, VarStore args, int startIndex);
    }
}
