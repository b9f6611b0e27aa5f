/*
 * Keeps two parallel lists in row order: the parsed items and the raw values each was read from.
 * Both are updated as ITable messages for RecordName arrive, and others are ignored. An add builds
 * a new T through ReadItemData and inserts it, a change rewrites the stored values and reads them
 * into the same T, and a removal matches stored values. After each step the registered callbacks
 * get the mode, item and row.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;

namespace ClientNet.VirtualObejct
{
    /// <summary>
    /// A table of a virtual object as a list of items, one per row in row order, read by
    /// ReadItemData from the row's values; it follows the table messages and tells each change
    /// to its callbacks.
    /// </summary>
    public abstract class VirtualObjectRecord<T> : ITable
    {
        /// <summary>
        /// mData and mRows always have the same length, and index i of one belongs to index i of
        /// the other.
        /// </summary>
        private readonly List<T> mData = new List<T>();
        /// <summary>
        /// The raw values are kept so a single-cell update can rebuild a full row and a removal can
        /// be matched.
        /// </summary>
        private readonly List<VarStore> mRows = new List<VarStore>();
        private readonly List<DelegateFunction<T>> mCallbacks = new List<DelegateFunction<T>>();

        public string RecordName { get; private set; }

        public List<T> Data { get { return mData; } }

        public VirtualObjectRecord(string strRecordName)
        {
            RecordName = strRecordName;
        }

        /// <summary>
        /// varStore's Position is reset to 0 before each call. On an update the same item is filled
        /// again, so every field ReadItemData sets must be overwritten.
        /// </summary>
        protected abstract void ReadItemData(int row, T item, VarStore varStore);

        /// <summary>
        /// Called once the object's tables are all in.
        /// </summary>
        public abstract void Create();

        public abstract void Destroy();

        public void RegistCallback(DelegateFunction<T> callback)
        {
            // Null and repeated callbacks are ignored.
            if (callback != null && !mCallbacks.Contains(callback))
                mCallbacks.Add(callback);
        }

        public void UnRegistCallback(DelegateFunction<T> callback)
        {
            mCallbacks.Remove(callback);
        }

        private void SendCallFunc(RecordMode mode, T item, int row)
        {
            DelegateFunction<T>[] callbacks = mCallbacks.ToArray();
            for (int i = 0; i < callbacks.Length; i++)
            {
                // A throwing callback is logged and the rest still run, and the table change has
                // already been applied.
                try
                {
                    callbacks[i](mode, this, item, row);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("VirtualObjectRecord ", RecordName, " callback: ", e.ToString());
                }
            }
        }

        private static VarStore Slice(VarStore args, int start, int cols)
        {
            VarStore row = VarStore.CreateVarStore();
            // The row's values are taken from args as the span from start to start + cols.
            row.Append(args, start, start + cols);
            return row;
        }

        private T Read(int row, VarStore values)
        {
            // Activator.CreateInstance<T> needs T to have a public parameterless constructor, or
            // it throws.
            T item = Activator.CreateInstance<T>();
            values.Position = 0;
            ReadItemData(row, item, values);
            return item;
        }

        public void on_table_add(string tableName, VarStore args, int iRows, int Cols, int startIndex)
        {
            // Uses the current count as the first row, so the rows are appended at the end.
            on_table_add_single(tableName, args, mData.Count, iRows, Cols, startIndex);
        }

        public void on_table_add_single(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
            if (tableName != RecordName)
                return;
            for (int i = 0; i < Rows; i++)
            {
                // Clamps the insertion point into 0..Count. For example, with 2 items and iRow 5,
                // the first row goes at 2 and the next at min(6, 3) = 3.
                int row = Math.Max(0, Math.Min(iRow + i, mData.Count));
                VarStore values = Slice(args, startIndex + i * Cols, Cols);
                T item = Read(row, values);
                // Both lists are inserted at the same index to keep them aligned.
                mRows.Insert(row, values);
                mData.Insert(row, item);
                SendCallFunc(RecordMode.ADD, item, row);
            }
        }

        /// <summary>
        /// Only the one cell is known, so the row's other values are kept and the item read again.
        /// </summary>
        public void on_table_change_single(string tableName, VarStore args, int iRow, int Col, int Rows, int Cols, int startIndex)
        {
            // A row outside the stored rows is ignored, and Rows is not used here.
            if (tableName != RecordName || iRow < 0 || iRow >= mRows.Count)
                return;
            VarStore old = mRows[iRow];
            VarStore values = VarStore.CreateVarStore();
            // Builds a full row of Cols values, taking the new value for column Col and the stored
            // value elsewhere. For example, with Cols 3 and Col 1 the row is old 0, new, old 2.
            for (int c = 0; c < Cols; c++)
            {
                values.AddVar(c == Col ? args.GetVar(startIndex) : old.GetVar(c));
            }
            Change(iRow, values);
        }

        public void on_table_change(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
            if (tableName != RecordName)
                return;
            // Stops at the last stored row, so rows past the end are dropped rather than added.
            for (int i = 0; i < Rows && iRow + i < mRows.Count; i++)
            {
                Change(iRow + i, Slice(args, startIndex + i * Cols, Cols));
            }
        }

        private void Change(int row, VarStore values)
        {
            // The same T instance is kept, so listeners holding it see the new values.
            mRows[row] = values;
            T item = mData[row];
            values.Position = 0;
            ReadItemData(row, item, values);
            SendCallFunc(RecordMode.UPDATE, item, row);
        }

        /// <summary>
        /// The removed rows come as their values; each is taken away from the first row holding
        /// the same values.
        /// </summary>
        public void on_table_delete(string tableName, VarStore args, int iRow, int Rows, int Cols, int startIndex)
        {
            if (tableName != RecordName)
                return;
            for (int i = 0; i < Rows; i++)
            {
                VarStore values = Slice(args, startIndex + i * Cols, Cols);
                // Matching compares each VarStore's ToString text; a value set with no match is
                // skipped.
                int row = mRows.FindIndex(r => r.ToString() == values.ToString());
                if (row < 0)
                    continue;
                T item = mData[row];
                mRows.RemoveAt(row);
                mData.RemoveAt(row);
                // The row reported is the index the item had before it was taken out.
                SendCallFunc(RecordMode.REMOVE, item, row);
            }
        }

        public void on_table_clear(string tableName, VarStore args, int startIndex)
        {
            if (tableName != RecordName)
                return;
            mRows.Clear();
            mData.Clear();
            // CLEAR is reported once, with no item and row -1.
            SendCallFunc(RecordMode.CLEAR, default(T), -1);
        }

        /// <summary>
        /// Drops the rows and the callbacks.
        /// </summary>
        public void Destory()
        {
            // Unlike a clear message, this also drops the callbacks and tells no one.
            mCallbacks.Clear();
            mRows.Clear();
            mData.Clear();
        }
    }
}
