/*
 * Declares a generic callback that takes a RecordMode, a typed record, one item and its row.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace ClientNet.VirtualObejct
{
    public delegate void DelegateFunction<T>(RecordMode mode, VirtualObjectRecord<T> record, T item, int row);
}
