/*
 * Fans out table events to the registered listeners. RegistCallback binds five player-table codes
 * and five view-object codes, each an offset from its add_row code, to OnRecord and
 * OnViewObjRecord. Those handlers look up the current table and call the matching method on a
 * snapshot of the registered records. OnRecordTable sets Finished, gives each record that is also
 * an IPlayerTableRecord its table, and then runs the callback stored by SetCreateRecordFinished.
 * Clear drops that callback, so it must be set again before the next on_record_table.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;

namespace ClientNet
{
    /// <summary>
    /// Hands the table events of the server (NetEventCode.on_record_* for the player's tables,
    /// on_viewobj_record_* for the tables of objects in views), once GameReceiver has applied
    /// them, to every record registered here, each of which picks its own table; and tells when
    /// the player's tables have all come (on_record_table).
    /// </summary>
    public class RecordSystem
    {
        private readonly List<IRecord> mRecords = new List<IRecord>();
        private readonly List<IViewObjRecord> mViewObjRecords = new List<IViewObjRecord>();
        private Action mOnFinished;

        public bool Finished { get; private set; }

        public void Add(IRecord record)
        {
            // Null and repeated records are ignored, so a record added twice still gets each event
            // once.
            if (record != null && !mRecords.Contains(record))
                mRecords.Add(record);
        }

        public void Remove(IRecord record)
        {
            mRecords.Remove(record);
        }

        public void Add(IViewObjRecord record)
        {
            if (record != null && !mViewObjRecords.Contains(record))
                mViewObjRecords.Add(record);
        }

        public void Remove(IViewObjRecord record)
        {
            mViewObjRecords.Remove(record);
        }

        public void SetCreateRecordFinished(Action callback)
        {
            mOnFinished = callback;
        }

        public void RegistCallback(NetHelper net)
        {
            // The loop relies on each family's five codes being consecutive in the order add,
            // clear, grid, remove, single grid; the offset op becomes the switch case in the
            // handlers.
            for (int op = 0; op < 5; op++)
            {
                // Copying op into a local gives each lambda its own value; a C# for-loop variable
                // is shared across iterations, so capturing op itself would make every handler see
                // 5 when it runs.
                int code = op;
                net.RegistRecvCallBack(NetEventCode.on_record_add_row + op, args => OnRecord(code, args));
                net.RegistRecvCallBack(NetEventCode.on_viewobj_record_add_row + op, args => OnViewObjRecord(code, args));
            }
            net.RegistRecvCallBack(NetEventCode.on_record_table, OnRecordTable);
        }

        public void UnRegistCallback(NetHelper net)
        {
            // Mirrors RegistCallback code for code, so both loops must keep the same range.
            for (int op = 0; op < 5; op++)
            {
                net.UnRegistRecvCallBack(NetEventCode.on_record_add_row + op);
                net.UnRegistRecvCallBack(NetEventCode.on_viewobj_record_add_row + op);
            }
            net.UnRegistRecvCallBack(NetEventCode.on_record_table);
        }

        /// <summary>
        /// Forgets that the tables had come; the records keep watching.
        /// </summary>
        public void Clear()
        {
            Finished = false;
            mOnFinished = null;
        }

        private void OnRecordTable(VarStore args)
        {
            // An event for any uniqueID other than the current player is skipped, so Finished only
            // turns true for the player's own tables.
            if (!Helper.Net.IsPlayer(args.GetUniqueID(0)))
                return;
            Finished = true;
            IGameSceneObj player = Helper.Net.GetCurrentPlayer();
            // Iterating a copy lets a record add or remove records from inside its handler without
            // disturbing the loop.
            foreach (IRecord record in mRecords.ToArray())
            {
                Civilization.Core.Net.IPlayerTableRecord table = record as Civilization.Core.Net.IPlayerTableRecord;
                // With no current player the records are not told, yet Finished is still set and
                // the callback still runs.
                if (table != null && player != null)
                    table.on_record_table(player.GetRecord(table.RecordName));
            }
            if (mOnFinished != null)
                mOnFinished();
        }

        // op: the offset of the event code from on_record_add_row (add, clear, grid, remove,
        // single grid), the same for the on_viewobj_record_* codes.
        private void OnRecord(int op, VarStore args)
        {
            if (!Helper.Net.IsPlayer(args.GetUniqueID(0)))
                return;
            IGameSceneObj player = Helper.Net.GetCurrentPlayer();
            string name = args.GetString(1);
            // When there is no current player, record is null, but the records are still called
            // with that null table.
            IGameRecord record = player != null ? player.GetRecord(name) : null;
            IRecord[] records = mRecords.ToArray();
            for (int i = 0; i < records.Length; i++)
            {
                switch (op)
                {
                    // The player family's layout is: 0 uniqueID, 1 table name, then ints from 2.
                    // For example, add_row passes the ints at 2 and 3.
                    case 0: records[i].on_record_add_row(name, record, args.GetInt(2), args.GetInt(3)); break;
                    case 1: records[i].on_record_clear(name); break;
                    case 2: records[i].on_record_grid(name, record, args.GetInt(2)); break;
                    case 3: records[i].on_record_remove_row(name, record, args.GetInt(2)); break;
                    case 4: records[i].on_record_single_grid(name, record, args.GetInt(2), args.GetInt(3)); break;
                }
            }
        }

        private void OnViewObjRecord(int op, VarStore args)
        {
            // The view-object family carries the view and item in front of the name, so every
            // later index is one higher than in OnRecord. There is no player check here.
            int view = args.GetInt(0);
            int item = args.GetInt(1);
            string name = args.GetString(2);
            IGameViewObj obj = Helper.Net.GetViewObj(view, item);
            // A view object that is not found gives a null table, which is still handed to every
            // record.
            IGameRecord record = obj != null ? obj.GetRecord(name) : null;
            IViewObjRecord[] records = mViewObjRecords.ToArray();
            for (int i = 0; i < records.Length; i++)
            {
                switch (op)
                {
                    case 0: records[i].on_record_add_row(view, item, name, record, args.GetInt(3), args.GetInt(4)); break;
                    case 1: records[i].on_record_clear(view, item, name); break;
                    case 2: records[i].on_record_grid(view, item, name, record, args.GetInt(3)); break;
                    case 3: records[i].on_record_remove_row(view, item, name, record, args.GetInt(3)); break;
                    case 4: records[i].on_record_single_grid(view, item, name, record, args.GetInt(3), args.GetInt(4)); break;
                }
            }
        }
    }
}
