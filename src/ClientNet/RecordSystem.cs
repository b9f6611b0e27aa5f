using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

namespace ClientNet
{
    /// <summary>
    /// Hands the table events of the server (NetEventCode.on_record_*, on_view_record_*,
    /// on_viewobj_record_*) to the records that watch those tables, once GameReceiver has applied
    /// them, and tells when the player's tables have all come (on_record_table).
    /// </summary>
    public class RecordSystem
    {
        private readonly List<IRecordObserver> mObservers = new List<IRecordObserver>();
        private Action mOnFinished;

        public bool Finished { get; private set; }

        public void Add(IRecordObserver observer)
        {
            if (observer != null && !mObservers.Contains(observer))
                mObservers.Add(observer);
        }

        public void Remove(IRecordObserver observer)
        {
            mObservers.Remove(observer);
        }

        public void SetCreateRecordFinished(Action callback)
        {
            mOnFinished = callback;
        }

        public void RegistCallback(NetHelper net)
        {
            for (int op = 0; op < 5; op++)
            {
                int code = op;
                net.RegistRecvCallBack(NetEventCode.on_record_add_row + op, args => OnRecord(code, args));
                net.RegistRecvCallBack(NetEventCode.on_view_record_add_row + op, args => OnViewRecord(code, args));
                net.RegistRecvCallBack(NetEventCode.on_viewobj_record_add_row + op, args => OnViewObjRecord(code, args));
            }
            net.RegistRecvCallBack(NetEventCode.on_record_table, OnRecordTable);
        }

        public void UnRegistCallback(NetHelper net)
        {
            for (int op = 0; op < 5; op++)
            {
                net.UnRegistRecvCallBack(NetEventCode.on_record_add_row + op);
                net.UnRegistRecvCallBack(NetEventCode.on_view_record_add_row + op);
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
            if (!Helper.Net.IsPlayer(args.GetUniqueID(0)))
                return;
            Finished = true;
            if (mOnFinished != null)
                mOnFinished();
        }

        private void OnRecord(int op, VarStore args)
        {
            if (!Helper.Net.IsPlayer(args.GetUniqueID(0)))
                return;
            IGameSceneObj player = Helper.Net.GetCurrentPlayer();
            string name = args.GetString(1);
            Dispatch(op, -1, -1, name, player != null ? player.GetRecord(name) : null, args, 2);
        }

        private void OnViewRecord(int op, VarStore args)
        {
            int view = args.GetInt(0);
            string name = args.GetString(1);
            IGameView gameView = Helper.Net.GetView(view);
            Dispatch(op, view, -1, name, gameView != null ? gameView.GetRecord(name) : null, args, 2);
        }

        private void OnViewObjRecord(int op, VarStore args)
        {
            int view = args.GetInt(0);
            int item = args.GetInt(1);
            string name = args.GetString(2);
            IGameViewObj obj = Helper.Net.GetViewObj(view, item);
            Dispatch(op, view, item, name, obj != null ? obj.GetRecord(name) : null, args, 3);
        }

        private void Dispatch(int op, int view, int item, string name, IGameRecord record, VarStore args, int index)
        {
            if (record == null)
                return;
            switch (op)
            {
                case 0:
                    Notify(op, view, item, name, record, args.GetInt(index), args.GetInt(index + 1));
                    break;
                case 1:
                    Notify(op, view, item, name, record, -1, 0);
                    break;
                case 2:
                    {
                        List<int> rows = new List<int>();
                        int count = args.GetInt(index++);
                        for (int i = 0; i < count; i++, index += 3)
                        {
                            int row = args.GetInt(index);
                            if (!rows.Contains(row))
                                rows.Add(row);
                        }
                        for (int i = 0; i < rows.Count; i++)
                        {
                            Notify(op, view, item, name, record, rows[i], 1);
                        }
                    }
                    break;
                default:
                    Notify(op, view, item, name, record, args.GetInt(index), 1);
                    break;
            }
        }

        private void Notify(int op, int view, int item, string name, IGameRecord record, int row, int rows)
        {
            IRecordObserver[] observers = mObservers.ToArray();
            for (int i = 0; i < observers.Length; i++)
            {
                IRecordObserver observer = observers[i];
                if (observer.RecordName == name && observer.ViewIdent == view && observer.ItemIdent == item)
                {
                    observer.OnRecordEvent(op, record, row, rows);
                }
            }
        }
    }
}
