/*
 * Binds one handler per view event code. Each handler reads its VarStore by position and calls the
 * same method on every registered IDataView through Each. on_view_change instead sets Finished and
 * runs the callback given to SetCreateViewFinished. Clear drops that callback, so it must be set
 * again for the next round.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;

namespace ClientNet
{
    /// <summary>
    /// Hands the view events of the server, once GameReceiver has applied them, to every data
    /// view registered here, each of which picks its own view; and tells when the views have all
    /// come (on_view_change).
    /// </summary>
    public class ViewSystem
    {
        private readonly List<IDataView> mViews = new List<IDataView>();
        private Action mOnFinished;

        public bool Finished { get; private set; }

        public void Add(IDataView view)
        {
            // Null and repeated data views are ignored, so each gets an event once.
            if (view != null && !mViews.Contains(view))
                mViews.Add(view);
        }

        public void Remove(IDataView view)
        {
            mViews.Remove(view);
        }

        public void SetCreateViewFinished(Action callback)
        {
            mOnFinished = callback;
        }

        public void RegistCallback(NetHelper net)
        {
            // Layouts are positional per code; most read ints at 0 and 1, while
            // on_view_object_property_change reads ints at 0 and 1 and a string at 2.
            net.RegistRecvCallBack(NetEventCode.on_create_view, args => Each(v => v.on_create_view(args.GetInt(0), args.GetInt(1))));
            net.RegistRecvCallBack(NetEventCode.on_delete_view, args => Each(v => v.on_delete_view(args.GetInt(0))));
            net.RegistRecvCallBack(NetEventCode.on_view_property, args => Each(v => v.on_view_property(args.GetInt(0), args.GetInt(1))));
            net.RegistRecvCallBack(NetEventCode.on_view_add, args => Each(v => v.on_view_add(args.GetInt(0), args.GetInt(1))));
            net.RegistRecvCallBack(NetEventCode.on_view_remove, args => Each(v => v.on_view_remove(args.GetInt(0), args.GetInt(1))));
            net.RegistRecvCallBack(NetEventCode.on_view_object_property, args => Each(v => v.on_view_object_property(args.GetInt(0), args.GetInt(1), args.GetInt(2))));
            net.RegistRecvCallBack(NetEventCode.on_view_object_property_change, args => Each(v => v.on_view_object_property_change(args.GetInt(0), args.GetInt(1), args.GetString(2))));
            // Unlike RecordSystem, no player check comes before Finished is set.
            net.RegistRecvCallBack(NetEventCode.on_view_change, OnViewsFinished);
        }

        public void UnRegistCallback(NetHelper net)
        {
            // Must list the same codes as RegistCallback so no handler stays bound.
            net.UnRegistRecvCallBack(NetEventCode.on_create_view);
            net.UnRegistRecvCallBack(NetEventCode.on_delete_view);
            net.UnRegistRecvCallBack(NetEventCode.on_view_property);
            net.UnRegistRecvCallBack(NetEventCode.on_view_add);
            net.UnRegistRecvCallBack(NetEventCode.on_view_remove);
            net.UnRegistRecvCallBack(NetEventCode.on_view_object_property);
            net.UnRegistRecvCallBack(NetEventCode.on_view_object_property_change);
            net.UnRegistRecvCallBack(NetEventCode.on_view_change);
        }

        /// <summary>
        /// Forgets that the views had come; the data views keep watching.
        /// </summary>
        public void Clear()
        {
            Finished = false;
            mOnFinished = null;
        }

        private void OnViewsFinished(VarStore args)
        {
            // Finished is set before the callback, so the callback already sees true.
            Finished = true;
            if (mOnFinished != null)
                mOnFinished();
        }

        private void Each(Action<IDataView> call)
        {
            // The copy lets a data view add or remove views during dispatch; the arguments are
            // read again from args for each view.
            IDataView[] views = mViews.ToArray();
            for (int i = 0; i < views.Length; i++)
            {
                call(views[i]);
            }
        }
    }
}
