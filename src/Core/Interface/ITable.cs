using Civilization.Core.Var;

namespace Civilization.Core.Interface
{
    /// <summary>
    /// Receives the changes of one virtual table of the server: the changed rows arrive in args
    /// from startIndex on, Cols values to a row.
    /// </summary>
    public interface ITable
    {
        void on_table_add_single(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex);

        void on_table_change(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex);

        void on_table_delete(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex);

        void on_table_clear(string tableName, VarStore args, int startIndex);
    }
}
