/*
 * Keeps a local dictionary of items in step with one server view and reports each change to
 * registered listeners. The constructor registers the instance with Helper.Net.View, whose on_*
 * methods refill, add, update or remove entries in Data. Each change is then broadcast through
 * SendCallFunc. A subclass only says how one view object's fields fill an item, in ReadItemData.
 * QueryData gives a late listener the current contents, and Destory must be called to unregister
 * and release everything.
 */
using System;
using System.Collections.Generic;
using ClientNet;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;

namespace Civilization.Core.Net
{
    /// <summary>
    /// One view of the server as items keyed by the item ident of their object in the view, read
    /// by ReadItemData; it follows the view's changes and tells each of them to its callbacks. It
    /// watches the view from its making until Destory.
    /// </summary>
    public abstract class DataView<T> : IDataView
    {
        /// <summary>
        /// Every on_* handler first compares its view_id with this ident and returns early on a
        /// mismatch, so this instance only reacts to its own view.
        /// </summary>
        private readonly int mViewIdent;

        /// <summary>
        /// Registration order is call order; RegistCallback refuses nulls and duplicates, so each
        /// listener is called at most once per change.
        /// </summary>
        private readonly List<ViewFunction<T>> mCallbacks = new List<ViewFunction<T>>();

        public DictionaryEx<int, T> Data { get; private set; }

        public DataView(int viewIdent)
        {
            mViewIdent = viewIdent;
            Data = new DictionaryEx<int, T>();
            // When there is no net or no view registry yet, the instance is not registered and
            // gets no on_* calls; QueryData can still fill it on demand.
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
            // Listeners are called from a snapshot, so one may register or unregister during
            // dispatch without disturbing the loop. A listener that throws is logged with the view
            // ident, and the rest are still called.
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
        /// Reads every object of the view as it stands now, tells each as added, then CREATE.
        /// </summary>
        public void QueryData()
        {
            ReadAll();
            // Enumerating a copy lets a listener change Data while it is being told about each
            // item.
            foreach (KeyValuePair<int, T> pair in new List<KeyValuePair<int, T>>(Data))
                SendCallFunc(ViewMode.ADDVIEWOBJ, pair.Value, pair.Key);
            // CREATE carries no item and index -1; it tells listeners the full set has been sent.
            SendCallFunc(ViewMode.CREATE, default(T), -1);
        }

        private void ReadAll()
        {
            // Clearing first drops items whose objects have left the view; if the view does not
            // exist, Data stays empty.
            Data.Clear();
            IGameView view = Helper.Net.GetView(mViewIdent);
            if (view == null)
                return;
            Civilization.Core.Var.VarStore args = null;
            Civilization.Core.Var.VarStore idents = Civilization.Core.Var.VarStore.CreateVarStore();
            // Fills idents with the view's object idents, which become the keys of Data.
            view.GetViewObjList(ref args, ref idents);
            for (int i = 0; i < idents.GetCount(); i++)
            {
                int objIndex = idents.GetInt(i);
                // Activator.CreateInstance<T> needs T to have a public parameterless constructor;
                // every object gets a fresh item.
                T item = Activator.CreateInstance<T>();
                ReadItemData(item, view.GetViewObjByIdent(objIndex), objIndex);
                Data.Add(objIndex, item);
            }
        }

        public void on_create_view(int view_id, int capacity)
        {
            if (view_id != mViewIdent)
                return;
            // Unlike QueryData, only CREATE is sent here, with no ADDVIEWOBJ per item; listeners
            // read Data for the contents.
            ReadAll();
            SendCallFunc(ViewMode.CREATE, default(T), -1);
        }

        public void on_delete_view(int view_id)
        {
            if (view_id != mViewIdent)
                return;
            Data.Clear();
            SendCallFunc(ViewMode.DELETAVIEW, default(T), -1);
        }

        public void on_view_property(int view_id, int count)
        {
            // A view-wide property change leaves Data as it is; listeners get only PROPUPDATE.
            if (view_id == mViewIdent)
                SendCallFunc(ViewMode.PROPUPDATE, default(T), -1);
        }

        public void on_view_add(int view_id, int obj_index)
        {
            if (view_id != mViewIdent)
                return;
            T item = Activator.CreateInstance<T>();
            ReadItemData(item, Helper.Net.GetViewObj(mViewIdent, obj_index), obj_index);
            // Removing first turns an add for an index already held into a replacement instead of
            // an exception; the old item object is dropped, not refilled.
            Data.Remove(obj_index);
            Data.Add(obj_index, item);
            SendCallFunc(ViewMode.ADDVIEWOBJ, item, obj_index);
        }

        public void on_view_remove(int view_id, int obj_index)
        {
            T item;
            // A remove for an index never added is ignored, so listeners never get REMOVEOBJ
            // without an item.
            if (view_id != mViewIdent || !Data.TryGetValue(obj_index, out item))
                return;
            Data.Remove(obj_index);
            SendCallFunc(ViewMode.REMOVEOBJ, item, obj_index);
        }

        public void on_view_object_property(int view_id, int obj_index, int count)
        {
            // The count is not used; the whole item is read again.
            UpdateItem(view_id, obj_index);
        }

        public void on_view_object_property_change(int view_id, int obj_index, string name)
        {
            // The changed property name is not used; the whole item is read again.
            UpdateItem(view_id, obj_index);
        }

        private void UpdateItem(int view_id, int obj_index)
        {
            T item;
            if (view_id != mViewIdent || !Data.TryGetValue(obj_index, out item))
                return;
            // The existing item is refilled in place, so a reference a listener kept from an
            // earlier callback shows the new values.
            ReadItemData(item, Helper.Net.GetViewObj(mViewIdent, obj_index), obj_index);
            SendCallFunc(ViewMode.UPDATEVIEWOBJ, item, obj_index);
        }

        /// <summary>
        /// Empties Data without telling the listeners and stays registered, so later view events
        /// fill it again.
        /// </summary>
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
