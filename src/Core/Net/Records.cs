using System;
using System.Collections.Generic;
using ClientNet;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;

namespace Civilization.Core.Net
{
    /// <summary>
    /// One table of the player as a list of items, one per row in row order, read by
    /// ReadItemData; it follows the table's changes and tells each of them to its callbacks.
    /// It watches the table from its making until Destory.
    /// </summary>
    /// <summary>
    /// A record of the player's that takes in the table the player object came with.
    /// </summary>
    public interface IPlayerTableRecord
    {
        string RecordName { get; }

        void on_record_table(IGameRecord record);
    }

    public abstract class Record<T> : IRecord, IPlayerTableRecord
    {
        protected List<T> m_data = new List<T>();

        private readonly List<DelegateFunction<T>> mCallbacks = new List<DelegateFunction<T>>();

        public string RecordName { get; private set; }

        public List<T> Data { get { return m_data; } }

        public Record(string strRecordName)
        {
            RecordName = strRecordName;
            if (Helper.Net != null && Helper.Net.Record != null)
            {
                Helper.Net.Record.Add(this);
            }
        }

        /// <summary>
        /// Fills item from its row; a record that reads its rows itself leaves this as it is.
        /// </summary>
        protected virtual void ReadItemData(int row, T item, VarStore varStore)
        {
        }

        public void RegistCallback(DelegateFunction<T> callback)
        {
            if (callback != null && !mCallbacks.Contains(callback))
                mCallbacks.Add(callback);
        }

        public void UnRegistCallback(DelegateFunction<T> callback)
        {
            mCallbacks.Remove(callback);
        }

        protected void SendCallFunc(RecordMode mode, Record<T> record, T item, int row)
        {
            DelegateFunction<T>[] callbacks = mCallbacks.ToArray();
            for (int i = 0; i < callbacks.Length; i++)
            {
                try
                {
                    callbacks[i](mode, record, item, row);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("Record ", RecordName, " callback: ", e.ToString());
                }
            }
        }

        /// <summary>
        /// Reads the whole table as it stands now, tells each row found as ADD (so that callbacks
        /// registered before the query see the rows already there), then INIT.
        /// </summary>
        public void QueryData()
        {
            m_data.Clear();
            IGameSceneObj player = Helper.Net.GetCurrentPlayer();
            IGameRecord record = player != null ? player.GetRecord(RecordName) : null;
            if (record != null)
            {
                int count = record.GetRowCount();
                for (int row = 0; row < count; row++)
                {
                    m_data.Add(ReadRow(record, row));
                }
            }
            for (int row = 0; row < m_data.Count; row++)
            {
                SendCallFunc(RecordMode.ADD, this, m_data[row], row);
            }
            SendCallFunc(RecordMode.INIT, this, default(T), -1);
        }

        private T ReadRow(IGameRecord record, int row)
        {
            T item = Activator.CreateInstance<T>();
            VarStore varStore = record.GetRow(row);
            if (varStore != null)
            {
                varStore.Position = 0;
                ReadItemData(row, item, varStore);
            }
            return item;
        }

        /// <summary>
        /// Items for the new rows go in at their rows, each told as ADD.
        /// </summary>
        public virtual void on_record_add_row(string strRecordName, IGameRecord record, int nRow, int nRows)
        {
            if (RecordName != strRecordName || record == null)
                return;
            for (int i = 0; i < nRows; i++)
            {
                int row = nRow + i;
                if (row >= record.GetRowCount())
                    break;
                T item = ReadRow(record, row);
                m_data.Insert(Math.Min(row, m_data.Count), item);
                SendCallFunc(RecordMode.ADD, this, item, row);
            }
        }

        /// <summary>
        /// The player's tables have all come: a record queried before the player object came (as
        /// the services opened on leaving the login scene for a new role are) holds none of its
        /// table's rows, and takes them in as added rows.
        /// </summary>
        public void on_record_table(IGameRecord record)
        {
            if (m_data.Count == 0 && record != null && record.GetRowCount() > 0)
                on_record_add_row(RecordName, record, 0, record.GetRowCount());
        }

        public void on_record_remove_row(string strRecordName, IGameRecord record, int nRow)
        {
            if (RecordName != strRecordName || nRow < 0 || nRow >= m_data.Count)
                return;
            T item = m_data[nRow];
            m_data.RemoveAt(nRow);
            SendCallFunc(RecordMode.REMOVE, this, item, nRow);
        }

        /// <summary>
        /// nCount cells changed somewhere in the table: every row is read again and told as UPDATE.
        /// </summary>
        public void on_record_grid(string strRecordName, IGameRecord record, int nCount)
        {
            if (RecordName != strRecordName || record == null)
                return;
            for (int row = 0; row < m_data.Count && row < record.GetRowCount(); row++)
            {
                Update(record, row);
            }
        }

        public void on_record_single_grid(string strRecordName, IGameRecord record, int nRow, int nCol)
        {
            if (RecordName != strRecordName || record == null)
                return;
            if (nRow >= 0 && nRow < m_data.Count && nRow < record.GetRowCount())
                Update(record, nRow);
        }

        public void on_record_clear(string strRecordName)
        {
            if (RecordName != strRecordName)
                return;
            m_data.Clear();
            SendCallFunc(RecordMode.CLEAR, this, default(T), -1);
        }

        private void Update(IGameRecord record, int row)
        {
            T item = m_data[row];
            VarStore varStore = record.GetRow(row);
            varStore.Position = 0;
            ReadItemData(row, item, varStore);
            SendCallFunc(RecordMode.UPDATE, this, item, row);
        }

        public virtual void Clear()
        {
            m_data.Clear();
        }

        /// <summary>
        /// Stops watching the table and drops the items and callbacks.
        /// </summary>
        public virtual void Destory()
        {
            if (Helper.Net != null && Helper.Net.Record != null)
            {
                Helper.Net.Record.Remove(this);
            }
            mCallbacks.Clear();
            m_data.Clear();
        }
    }

    /// <summary>
    /// One table of an object in a view (the object's item ident in the view is mstrItemIndex)
    /// as a list of items, one per row, kept as Record keeps the player's tables.
    /// </summary>
    public abstract class ViewObjRecord<T> : IViewObjRecord
    {
        protected List<T> m_data = new List<T>();

        private readonly List<ViewObjRecordDelegateFunction<T>> mCallbacks = new List<ViewObjRecordDelegateFunction<T>>();

        private readonly int mViewIdent;

        public int mstrItemIndex;

        public string RecordName { get; private set; }

        public List<T> Data { get { return m_data; } }

        public ViewObjRecord(int viewIdent, int itemIndex, string strRecordName)
        {
            mViewIdent = viewIdent;
            mstrItemIndex = itemIndex;
            RecordName = strRecordName;
            if (Helper.Net != null && Helper.Net.Record != null)
            {
                Helper.Net.Record.Add(this);
            }
        }

        protected abstract void ReadItemData(int row, T item, VarStore varStore);

        public void RegistCallback(ViewObjRecordDelegateFunction<T> callback)
        {
            if (callback != null && !mCallbacks.Contains(callback))
                mCallbacks.Add(callback);
        }

        public void UnRegistCallback(ViewObjRecordDelegateFunction<T> callback)
        {
            mCallbacks.Remove(callback);
        }

        private void SendCallFunc(RecordMode mode, T item, int row)
        {
            ViewObjRecordDelegateFunction<T>[] callbacks = mCallbacks.ToArray();
            for (int i = 0; i < callbacks.Length; i++)
            {
                try
                {
                    callbacks[i](mode, this, item, row);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("ViewObjRecord ", RecordName, " callback: ", e.ToString());
                }
            }
        }

        private T ReadRow(IGameRecord record, int row)
        {
            T item = Activator.CreateInstance<T>();
            VarStore varStore = record.GetRow(row);
            if (varStore != null)
            {
                varStore.Position = 0;
                ReadItemData(row, item, varStore);
            }
            return item;
        }

        /// <summary>
        /// Reads the whole table as it stands now, tells each row found as ADD (so that callbacks
        /// registered before the query see the rows already there), then INIT.
        /// </summary>
        public void QueryData()
        {
            m_data.Clear();
            IGameViewObj obj = Helper.Net.GetViewObj(mViewIdent, mstrItemIndex);
            IGameRecord record = obj != null ? obj.GetRecord(RecordName) : null;
            if (record != null)
            {
                int count = record.GetRowCount();
                for (int row = 0; row < count; row++)
                {
                    m_data.Add(ReadRow(record, row));
                }
            }
            for (int row = 0; row < m_data.Count; row++)
            {
                SendCallFunc(RecordMode.ADD, m_data[row], row);
            }
            SendCallFunc(RecordMode.INIT, default(T), -1);
        }

        private bool Mine(int iViewID, int iViewObjIndex, string strRecordName)
        {
            return iViewID == mViewIdent && iViewObjIndex == mstrItemIndex && strRecordName == RecordName;
        }

        public void on_record_add_row(int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nRow, int nRows)
        {
            if (!Mine(iViewID, iViewObjIndex, strRecordName) || record == null)
                return;
            for (int i = 0; i < nRows && nRow + i < record.GetRowCount(); i++)
            {
                T item = ReadRow(record, nRow + i);
                m_data.Insert(Math.Min(nRow + i, m_data.Count), item);
                SendCallFunc(RecordMode.ADD, item, nRow + i);
            }
        }

        public void on_record_remove_row(int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nRow)
        {
            if (!Mine(iViewID, iViewObjIndex, strRecordName) || nRow < 0 || nRow >= m_data.Count)
                return;
            T item = m_data[nRow];
            m_data.RemoveAt(nRow);
            SendCallFunc(RecordMode.REMOVE, item, nRow);
        }

        public void on_record_grid(int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nCount)
        {
            if (!Mine(iViewID, iViewObjIndex, strRecordName) || record == null)
                return;
            for (int row = 0; row < m_data.Count && row < record.GetRowCount(); row++)
            {
                Update(record, row);
            }
        }

        public void on_record_single_grid(int iViewID, int iViewObjIndex, string strRecordName, IGameRecord record, int nRow, int nCol)
        {
            if (!Mine(iViewID, iViewObjIndex, strRecordName) || record == null)
                return;
            if (nRow >= 0 && nRow < m_data.Count && nRow < record.GetRowCount())
                Update(record, nRow);
        }

        public void on_record_clear(int iViewID, int iViewObjIndex, string strRecordName)
        {
            if (!Mine(iViewID, iViewObjIndex, strRecordName))
                return;
            m_data.Clear();
            SendCallFunc(RecordMode.CLEAR, default(T), -1);
        }

        private void Update(IGameRecord record, int row)
        {
            T item = m_data[row];
            VarStore varStore = record.GetRow(row);
            varStore.Position = 0;
            ReadItemData(row, item, varStore);
            SendCallFunc(RecordMode.UPDATE, item, row);
        }

        public virtual void Clear()
        {
            m_data.Clear();
        }

        public virtual void Destory()
        {
            if (Helper.Net != null && Helper.Net.Record != null)
            {
                Helper.Net.Record.Remove(this);
            }
            mCallbacks.Clear();
            m_data.Clear();
        }
    }
}
