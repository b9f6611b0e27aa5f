using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace ClientNet
{
    /// <summary>
    /// Hands the view events of the server, once GameReceiver has applied them, to the data views
    /// that watch those views, and tells when the views have all come (on_view_change).
    /// </summary>
    public class ViewSystem
    {
        private readonly List<IViewObserver> mObservers = new List<IViewObserver>();
        private Action mOnFinished;

        public bool Finished { get; private set; }

        public void Add(IViewObserver observer)
        {
            if (observer != null && !mObservers.Contains(observer))
                mObservers.Add(observer);
        }

        public void Remove(IViewObserver observer)
        {
            mObservers.Remove(observer);
        }

        public void SetCreateViewFinished(Action callback)
        {
            mOnFinished = callback;
        }

        public void RegistCallback(NetHelper net)
        {
            net.RegistRecvCallBack(NetEventCode.on_create_view, args => Notify(ViewMode.CREATE, args.GetInt(0), -1));
            net.RegistRecvCallBack(NetEventCode.on_delete_view, args => Notify(ViewMode.DELETAVIEW, args.GetInt(0), -1));
            net.RegistRecvCallBack(NetEventCode.on_view_property, args => Notify(ViewMode.PROPUPDATE, args.GetInt(0), -1));
            net.RegistRecvCallBack(NetEventCode.on_view_add, args => Notify(ViewMode.ADDVIEWOBJ, args.GetInt(0), args.GetInt(1)));
            net.RegistRecvCallBack(NetEventCode.on_view_remove, args => Notify(ViewMode.REMOVEOBJ, args.GetInt(0), args.GetInt(1)));
            net.RegistRecvCallBack(NetEventCode.on_view_object_property, args => Notify(ViewMode.UPDATEVIEWOBJ, args.GetInt(0), args.GetInt(1)));
            net.RegistRecvCallBack(NetEventCode.on_view_object_property_change, args => Notify(ViewMode.UPDATEVIEWOBJ, args.GetInt(0), args.GetInt(1)));
            net.RegistRecvCallBack(NetEventCode.on_view_change, OnViewsFinished);
        }

        public void UnRegistCallback(NetHelper net)
        {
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
            Finished = true;
            if (mOnFinished != null)
                mOnFinished();
        }

        private void Notify(ViewMode mode, int view, int item)
        {
            IViewObserver[] observers = mObservers.ToArray();
            for (int i = 0; i < observers.Length; i++)
            {
                if (observers[i].ViewIdent == view)
                {
                    observers[i].OnViewEvent(mode, item);
                }
            }
        }
    }
}
