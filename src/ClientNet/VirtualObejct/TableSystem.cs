/*
 * Routes the six virtual-record messages to ITable listeners by table name. mCols holds each
 * appended table's column count and mTables the listeners per name. Targets looks up both, so a
 * message is dropped with a warning unless the table was appended and has a listener. Each handler
 * passes the VarStore along with the row, count, column count and index of the first value.
 * AppendTables and RegistTableCallback are independent and may come in either order.
 */
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Net;
using Civilization.Launch.Helpers;

namespace ClientNet.VirtualObejct
{
    /// <summary>
    /// The virtual tables: tables kept on the client (AppendTables names each with its column
    /// count) and filled by the server's virtual record messages, each handed to the tables
    /// registered for its name. Each message carries, from index 2, the table's name, then:
    /// ADD a row count and the rows' values; CLEAR nothing; UPDATE a row, a column and the
    /// value; UPDATE_ROW a row and its values; REMOVE_ROW the removed row's values; ADD_ROW a
    /// row and its values.
    /// </summary>
    public class TableSystem
    {
        /// <summary>
        /// Table name to column count, used to step through the flat list of values row by row.
        /// </summary>
        private readonly Dictionary<string, int> mCols = new Dictionary<string, int>();
        private readonly Dictionary<string, List<ITable>> mTables = new Dictionary<string, List<ITable>>();

        public void RegistCallback(NetReciveManager recived)
        {
            recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_ADD, OnAdd);
            recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_CLEAR, OnClear);
            recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_UPDATE, OnUpdate);
            recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_UPDATE_ROW, OnUpdateRow);
            recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_REMOVE_ROW, OnRemoveRow);
            recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_ADD_ROW, OnAddRow);
        }

        public void UnRegistCallback(NetReciveManager recived)
        {
            recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_ADD, OnAdd);
            recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_CLEAR, OnClear);
            recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_UPDATE, OnUpdate);
            recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_UPDATE_ROW, OnUpdateRow);
            recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_REMOVE_ROW, OnRemoveRow);
            recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_VIRTUALREC_ADD_ROW, OnAddRow);
        }

        public void AppendTables(string strTableName, int nCols)
        {
            // Appending a name again overwrites its count instead of throwing.
            mCols[strTableName] = nCols;
        }

        public void RemoveTables(string strTableName)
        {
            // Listeners stay registered, but Targets then drops every message for that name.
            mCols.Remove(strTableName);
        }

        public void RegistTableCallback(string tableName, ITable table)
        {
            List<ITable> list;
            // The list is created on the first registration for a name; repeated listeners are not
            // added twice.
            if (!mTables.TryGetValue(tableName, out list))
            {
                list = new List<ITable>();
                mTables.Add(tableName, list);
            }
            if (!list.Contains(table))
                list.Add(table);
        }

        public void UnRegistTableCallback(string tableName, ITable table)
        {
            List<ITable> list;
            if (mTables.TryGetValue(tableName, out list))
            {
                list.Remove(table);
                // An emptied list is removed, so Targets then treats the name as having no
                // listener and logs it.
                if (list.Count == 0)
                    mTables.Remove(tableName);
            }
        }

        public void Clear()
        {
            // Drops both counts and listeners, so tables must be appended and registered again.
            mCols.Clear();
            mTables.Clear();
        }

        /// <summary>
        /// The tables registered for the message's table, and its column count; none when the
        /// table was not appended.
        /// </summary>
        private ITable[] Targets(VarStore args, out string name, out int cols)
        {
            name = args.GetString(2);
            List<ITable> list;
            // Both lookups must succeed; a table that was appended but has no listener logs the
            // same warning.
            if (!mCols.TryGetValue(name, out cols) || !mTables.TryGetValue(name, out list))
            {
                LogHelper.LogWarning("TableSystem: no virtual table ", name);
                return new ITable[0];
            }
            // A copy is returned, so a listener may unregister while the message is being handed
            // out.
            return list.ToArray();
        }

        private void OnAdd(VarStore args)
        {
            string name;
            int cols;
            foreach (ITable table in Targets(args, out name, out cols))
                table.on_table_add(name, args, args.GetInt(3), cols, 4);
        }

        private void OnClear(VarStore args)
        {
            string name;
            int cols;
            foreach (ITable table in Targets(args, out name, out cols))
                table.on_table_clear(name, args, 3);
        }

        private void OnUpdate(VarStore args)
        {
            string name;
            int cols;
            foreach (ITable table in Targets(args, out name, out cols))
                table.on_table_change_single(name, args, args.GetInt(3), args.GetInt(4), 1, cols, 5);
        }

        private void OnUpdateRow(VarStore args)
        {
            string name;
            int cols;
            foreach (ITable table in Targets(args, out name, out cols))
                table.on_table_change(name, args, args.GetInt(3), 1, cols, 4);
        }

        private void OnRemoveRow(VarStore args)
        {
            string name;
            int cols;
            foreach (ITable table in Targets(args, out name, out cols))
                table.on_table_delete(name, args, 0, 1, cols, 3);
        }

        private void OnAddRow(VarStore args)
        {
            string name;
            int cols;
            foreach (ITable table in Targets(args, out name, out cols))
                table.on_table_add_single(name, args, args.GetInt(3), 1, cols, 4);
        }
    }
}
