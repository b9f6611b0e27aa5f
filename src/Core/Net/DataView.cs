using System;
using System.Collections.Generic;
using ClientNet;
using Civilization.Core.Helpers;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;

namespace Civilization.Core.Net
{
    /// <summary>
    /// One view of the server as items keyed by the item ident of their object in the view, read
    /// by ReadItemData; it follows the view's changes and tells each of them to its callbacks. It
    /// watches the view from its making until Destory.
    /// </summary>
    public abstract class DataView<T> : IViewObserver
    {
        private readonly int mViewIdent;

        private readonly List<ViewFunction<T>> mCallbacks = new List<ViewFunction<T>>();

        public DictionaryEx<int, T> Data { get; private set; }

        int IViewObserver.ViewIdent { get { return mViewIdent; } }

        public DataView(int viewIdent)
        {
            mViewIdent = viewIdent;
            Data = new DictionaryEx<int, T>();
            if (Helper.Net != null && Helper.Net.View != null)
            {
                Helper.Net.View.Add(this);
            }
        }

        protected abstract void ReadItemData(T item, IGameViewObj viewObj, int objIndex);

        public void RegistCallback(ViewFunction<T> callback)
        {
            if (callback != null && !mCallbacks.Contains(callback))
                mCallbacks.Add(callback);
        }

        public void UnRegistCallback(ViewFunction<T> callback)
        {
            mCallbacks.Remove(callback);
        }

        private void SendCallFunc(ViewMode mode, T item, int objIndex)
        {
            ViewFunction<T>[] callbacks = mCallbacks.ToArray();
            for (int i = 0; i < callbacks.Length; i++)
            {
                try
                {
                    callbacks[i](mode, this, item, objIndex);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("DataView ", mViewIdent, " callback: ", e.ToString());
                }
            }
        }

        /// <summary>
        /// Reads every object of the view as it stands now and tells CREATE.
        /// </summary>
        public void QueryData()
        {
            ReadAll();
            SendCallFunc(ViewMode.CREATE, default(T), -1);
        }

        private void ReadAll()
        {
            Data.Clear();
            IGameView view = Helper.Net.GetView(mViewIdent);
            if (view == null)
                return;
            Civilization.Core.Var.VarStore args = null;
            Civilization.Core.Var.VarStore idents = Civilization.Core.Var.VarStore.CreateVarStore();
            view.GetViewObjList(ref args, ref idents);
            for (int i = 0; i < idents.GetCount(); i++)
            {
                int objIndex = idents.GetInt(i);
                T item = Activator.CreateInstance<T>();
                ReadItemData(item, view.GetViewObjByIdent(objIndex), objIndex);
                Data.Add(objIndex, item);
            }
        }

        void IViewObserver.OnViewEvent(ViewMode mode, int objIndex)
        {
            T item;
            switch (mode)
            {
                case ViewMode.CREATE:
                    ReadAll();
                    SendCallFunc(mode, default(T), -1);
                    break;
                case ViewMode.DELETAVIEW:
                    Data.Clear();
                    SendCallFunc(mode, default(T), -1);
                    break;
                case ViewMode.ADDVIEWOBJ:
                    {
                        IGameViewObj viewObj = Helper.Net.GetViewObj(mViewIdent, objIndex);
                        item = Activator.CreateInstance<T>();
                        ReadItemData(item, viewObj, objIndex);
                        Data.Remove(objIndex);
                        Data.Add(objIndex, item);
                        SendCallFunc(mode, item, objIndex);
                    }
                    break;
                case ViewMode.REMOVEOBJ:
                    if (Data.TryGetValue(objIndex, out item))
                    {
                        Data.Remove(objIndex);
                        SendCallFunc(mode, item, objIndex);
                    }
                    break;
                case ViewMode.UPDATEVIEWOBJ:
                    if (Data.TryGetValue(objIndex, out item))
                    {
                        ReadItemData(item, Helper.Net.GetViewObj(mViewIdent, objIndex), objIndex);
                        SendCallFunc(mode, item, objIndex);
                    }
                    break;
                default:
                    SendCallFunc(mode, default(T), objIndex);
                    break;
            }
        }

        public virtual void Clear()
        {
            Data.Clear();
        }

        /// <summary>
        /// Stops watching the view and drops the items and callbacks.
        /// </summary>
        public virtual void Destory()
        {
            if (Helper.Net != null && Helper.Net.View != null)
            {
                Helper.Net.View.Remove(this);
            }
            mCallbacks.Clear();
            Data.Clear();
        }
    }
}
