/*
 * Keeps a client-side registry of server-backed virtual objects keyed by UID, asks the server for
 * them through one custom message, and applies the server's replies. Callers ask for an object
 * with CreateVirtualObject or UpdateVirualObject, which queue callbacks per UID and send a query.
 * OnCitySyn is registered for custom message 205 through RegistCallback; it reads a subtype and
 * routes the reply to the create, update, property-change or table-change handler. OnCreate builds
 * the object through the factory, stores it, fills its props and records, and runs the queued
 * callbacks for that UID. Init must run before replies arrive, because OnCreate creates nothing
 * without the factory.
 */
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Define;

namespace ClientNet.VirtualObejct
{
    /// <summary>
    /// Owns every object it stores: ClearVirtualObject and Destroy call OnDestroy on the objects
    /// they drop.
    /// </summary>
    public class VirtualObjectSystem : IDestroy
    {
        /// <summary>
        /// Created in Init and null before it; OnCreate only logs an error while this is null.
        /// </summary>
        private VirtualObjectFactory mVirtualObjectFactory;

        /// <summary>
        /// Callbacks waiting for a creation reply, per UID; OnCreate runs a UID's list once and
        /// then removes the entry.
        /// </summary>
        private Dictionary<string, List<OnCreateCallBack>> mOnCreateDic = new Dictionary<string, List<OnCreateCallBack>>();

        /// <summary>
        /// The object passed may be null, because OnCreate runs queued callbacks even when the
        /// factory returned no object.
        /// </summary>
        public delegate void OnCreateCallBack(string strUID, VirtualObject obj);

        /// <summary>
        /// Live objects by UID; entries are added only in OnCreate and when ClearVirtualObject
        /// keeps one object.
        /// </summary>
        Dictionary<string, VirtualObject> mVirtualObjectSet = new Dictionary<string, VirtualObject>();

        /// <summary>
        /// Written as the first int of every outgoing payload, before the UID.
        /// </summary>
        public enum C2S_SYN_DATA
        {
            CS_QUERY_CITY_DATA = 1,
            CS_QUERY_CITY_APPOINT_DATA = 2,//2：查询指定ID的帮派数据
        };

        /// <summary>
        /// Read from entry 2 of each incoming store by OnCitySyn; any other value is ignored.
        /// </summary>
        public enum S2C_SYN_DATA
        {
            SC_QUERY_CITY_DATA = 1,//1：主动同步帮派数据，也可响应客户端主动请求
            SC_QUERY_CITY_APPOINT_DATA = 2,//2：同步帮派数据，响应CS_QUERY_CITY_APPOINT_DATA
            SC_RECORD_CHANGE = 3,
            SC_PROP_CHANGE = 4,
        };

        /// <summary>
        /// Row-operation codes read by OnTableChange; RECOP_INIT and unknown codes have no case, so
        /// such messages change nothing.
        /// </summary>
        public enum VirtualTable
        {
            RECOP_INIT = 0,
            RECOP_ADD_ROW = 1,
            RECOP_REMOVE_ROW = 2,
            RECOP_CLEAR_ROW = 3,
            RECOP_GRID_CHANGE = 4,
            RECOP_SET_ROW = 5,
        };

        public VirtualObjectSystem()
        {
        }

        public void Init()
        {
            mVirtualObjectFactory = new VirtualObjectFactory();
            mVirtualObjectFactory.Init();
        }

        public void RegistCallback(NetReciveManager recived)
        {
            // The same id and handler must be passed to UnRegistCallback so the registration can
            // be matched and removed.
            recived.RegistCustomCallback(205, OnCitySyn);
        }

        public void UnRegistCallback(NetReciveManager recived)
        {
            recived.UnRegistCustomCallback(205, OnCitySyn);
        }

        /// <summary>
        /// 查找已经创建或者已经加入的虚拟对象
        /// </summary>
        public VirtualObject FindVirtualObject(string objUID)
        {
            VirtualObject virtualObject = null;
            if (mVirtualObjectSet.TryGetValue(objUID, out virtualObject))
            {
                return virtualObject;
            }
            return null;
        }

        /// <summary>
        /// 创建虚拟对象
        /// </summary>
        public bool CreateVirtualObject(string objUID, OnCreateCallBack CallBack = null)
        {
            // The query below is sent on every path. For an object that already exists, the
            // server's subtype 1 reply reaches OnCreate, which ignores UIDs already stored, so
            // that reply changes nothing.
            if (mVirtualObjectSet.ContainsKey(objUID))
            {
                if (CallBack != null)
                {
                    VirtualObject virtualObject = mVirtualObjectSet[objUID];
                    if (virtualObject != null)
                    {
                        CallBack(objUID, virtualObject);
                    }
                    else
                    {
                        // A null entry counts as not yet created, so the callback waits for
                        // OnCreate.
                        AddCallBack(objUID, CallBack);
                    }
                }
            }
            else
            {
                if (CallBack != null)
                {
                    AddCallBack(objUID, CallBack);
                }
            }

            // Payload is [subtype 1, UID]; the return value is the result of the send, not of
            // creation.
            VarStore vs = new VarStore();
            vs.AddInt((int)C2S_SYN_DATA.CS_QUERY_CITY_DATA);
            vs.AddString(objUID);
            return Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_SYN, vs);
        }

        /// <summary>
        /// 清除虚拟对象
        /// </summary>
        public void ClearVirtualObject(string Cityuid)
        {
            // Destroys every object except the one whose UID equals Cityuid; a null or empty
            // Cityuid destroys them all. Pending callbacks in mOnCreateDic are left in place.
            if (null != mVirtualObjectSet)
            {
                VirtualObject mVirtualObject = null;
                foreach (VirtualObject obj in mVirtualObjectSet.Values)
                {
                    if (obj != null)
                    {
                        if (!string.IsNullOrEmpty(Cityuid) && obj.GetUID().Equals(Cityuid))
                        {
                            mVirtualObject = obj;
                            continue;
                        }
                        obj.OnDestroy();
                    }
                }
                // The kept object is saved during the loop and added back afterwards, because the
                // dictionary cannot be changed while its values are being enumerated.
                mVirtualObjectSet.Clear();

                if (mVirtualObject != null)
                {
                    mVirtualObjectSet.Add(mVirtualObject.GetUID(), mVirtualObject);
                }
            }
        }

        /// <summary>
        /// Appends without checking for duplicates, so the same delegate queued twice runs twice
        /// when the object is created.
        /// </summary>
        void AddCallBack(string objUID, OnCreateCallBack CallBack)
        {
            if (!mOnCreateDic.ContainsKey(objUID))
            {
                List<OnCreateCallBack> listOnCreateCallBack = new List<OnCreateCallBack>();
                listOnCreateCallBack.Add(CallBack);
                mOnCreateDic.Add(objUID, listOnCreateCallBack);
            }
            else
            {
                List<OnCreateCallBack> listOnCreateCallBack = mOnCreateDic[objUID];
                listOnCreateCallBack.Add(CallBack);
            }
        }


        public bool UpdateVirualObject(string objUID, List<string> PropNames, List<string> Records, OnCreateCallBack CallBack = null)
        {
            // If the object exists, nothing is sent and the method returns true. The callback, if
            // given, runs at once with the stored object.
            if (mVirtualObjectSet.ContainsKey(objUID))
            {
                if (CallBack != null)
                {
                    CallBack(objUID, mVirtualObjectSet[objUID]);
                    return true;
                }
            }
            else
            {
                if (CallBack != null)
                {
                    // Same queueing as AddCallBack.
                    if (!mOnCreateDic.ContainsKey(objUID))
                    {
                        List<OnCreateCallBack> listOnCreateCallBack = new List<OnCreateCallBack>();
                        listOnCreateCallBack.Add(CallBack);
                        mOnCreateDic.Add(objUID, listOnCreateCallBack);
                    }
                    else
                    {
                        List<OnCreateCallBack> listOnCreateCallBack = mOnCreateDic[objUID];
                        listOnCreateCallBack.Add(CallBack);
                    }
                }

                // Payload is [subtype 2, UID, prop count, prop names..., record count, record
                // names...]. A null or empty list writes only a count of 0. For example, PropNames
                // ["a","b"] with Records null gives [2, uid, 2, "a", "b", 0].
                VarStore vs = new VarStore();
                vs.AddInt((int)C2S_SYN_DATA.CS_QUERY_CITY_APPOINT_DATA);
                vs.AddString(objUID);

                if (PropNames != null && PropNames.Count > 0)
                {
                    vs.AddInt(PropNames.Count);
                    foreach (string fn in PropNames)
                    {
                        vs.AddString(fn);
                    }
                }
                else
                {
                    vs.AddInt(0);
                }

                if (Records != null && Records.Count > 0)
                {
                    vs.AddInt(Records.Count);
                    foreach (string totalRow in Records)
                    {
                        vs.AddString(totalRow);
                    }
                }
                else
                {
                    vs.AddInt(0);
                }
                return Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_SYN, vs);
            }
            return true;
        }

        /// <summary>
        /// 刷新对象 首先检查对象是否存在
        /// </summary>
        public bool FreshVirualObject(string objUID)
        {
            // Asks the server to resend every prop and table the object already has. The subtype 2
            // reply goes to OnUpdate, which applies it to the existing object. Returns false
            // without sending when the object is unknown.
            VirtualObject virtualObject = FindVirtualObject(objUID);
            if (virtualObject != null)
            {
                // This message starts with the same subtype as the update query, followed by the UID.
                VarStore vs = new VarStore();
                vs.AddInt((int)C2S_SYN_DATA.CS_QUERY_CITY_APPOINT_DATA);
                vs.AddString(objUID);
                string[] propNames = virtualObject.GetPropsName();
                if (propNames == null)
                {
                    return false;
                }
                // Each count must equal its name array's length; otherwise the count written would
                // not match the names that follow. On a mismatch nothing is sent and the method
                // returns false.
                if (virtualObject.PropCount != propNames.Length)
                {
                    return false;
                }
                vs.AddInt(virtualObject.PropCount);
                for (int i = 0; i < propNames.Length; i++)
                {
                    vs.AddString(propNames[i]);
                }
                string[] tableNames = virtualObject.GetTablesName();
                if (tableNames == null)
                {
                    return false;
                }
                if (tableNames.Length != virtualObject.TableCount)
                {
                    return false;
                }
                vs.AddInt(virtualObject.TableCount);
                for (int i = 0; i < tableNames.Length; i++)
                {
                    vs.AddString(tableNames[i]);
                }
                return Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_SYN, vs);
            }

            return false;
        }

        public void Destroy()
        {
            // Pending callbacks are cleared without being called, so anyone still waiting on a
            // creation reply is never notified.
            if (null != mVirtualObjectSet)
            {
                foreach (VirtualObject virtualObject in mVirtualObjectSet.Values)
                {
                    if (virtualObject != null)
                    {
                        virtualObject.OnDestroy();
                    }
                }
                mVirtualObjectSet.Clear();
            }

            if (mVirtualObjectFactory != null)
            {
                // The factory reference is kept after Destroy; calling Init again replaces it.
                mVirtualObjectFactory.Destroy();
            }

            if (null != mOnCreateDic)
            {
                mOnCreateDic.Clear();
            }
        }


        void OnCitySyn(VarStore varStore)
        {
            // An empty store is ignored. Entries 0 and 1 come before the subtype and are skipped.
            if (varStore == null || varStore.GetCount() <= 0)
            {
                return;
            }

            // The subtype is at entry 2 and the UID at entry 3, so each handler starts reading at
            // 3.
            int index = 2;
            int type = varStore.GetInt(index++);
            if (type == (int)S2C_SYN_DATA.SC_QUERY_CITY_DATA)
            {
                // Create, update and property-change handlers read a new store filled by Copy;
                // table changes read the received store directly.
                VarStore newvs = VarStore.CreateVarStore();
                newvs.Copy(varStore);
                OnCreate(index, newvs);
            }
            else if (type == (int)S2C_SYN_DATA.SC_QUERY_CITY_APPOINT_DATA)
            {
                VarStore newvs = VarStore.CreateVarStore();
                newvs.Copy(varStore);
                OnUpdate(index, newvs);
            }
            else if (type == (int)S2C_SYN_DATA.SC_PROP_CHANGE)
            {
                VarStore newvs = VarStore.CreateVarStore();
                newvs.Copy(varStore);
                OnPropChange(index, newvs);
            }
            else if (type == (int)S2C_SYN_DATA.SC_RECORD_CHANGE)
            {
                OnTableChange(index, varStore);
            }
        }


        /// <summary>
        /// Reads, from index: UID, prefab name, prop count, props, record count, records. SetProp
        /// and SetRecord advance index by ref, so each count is read right after the entries before
        /// it. A UID already stored makes the whole message a no-op, and its queued callbacks stay
        /// queued.
        /// </summary>
        void OnCreate(int index, VarStore varStore)
        {
            string strUID = varStore.GetString(index++);
            if (!mVirtualObjectSet.ContainsKey(strUID))
            {
                string PreFabName = varStore.GetString(index++);
                if (mVirtualObjectFactory != null)
                {
                    VirtualObject mVirtualObject = mVirtualObjectFactory.Create(PreFabName, strUID);
                    if (mVirtualObject != null)
                    {
                        mVirtualObjectSet.Add(strUID, mVirtualObject);

                        int PropCount = varStore.GetInt(index++);
                        mVirtualObject.SetProp(ref index, PropCount, varStore);

                        int RecordCount = varStore.GetInt(index++);
                        mVirtualObject.SetRecord(ref index, RecordCount, varStore);
                    }
                    // Runs even when Create returned null, so callbacks then receive null and no
                    // object is stored.
                    if (mOnCreateDic.ContainsKey(strUID))
                    {
                        List<OnCreateCallBack> listOnCreateCallBack = mOnCreateDic[strUID];
                        if (listOnCreateCallBack != null && listOnCreateCallBack.Count > 0)
                        {
                            for (int i = 0; i < listOnCreateCallBack.Count; i++)
                            {
                                listOnCreateCallBack[i](strUID, mVirtualObject);
                            }
                            // The entry is removed only when its list was non-empty; a later
                            // request then starts a new list.
                            listOnCreateCallBack.Clear();
                            mOnCreateDic.Remove(strUID);
                        }
                    }
                }
                else
                {
                    LogHelper.LogError("VirtualObjectFactory is Null");
                }
            }
        }

        /// <summary>
        /// Layout matches OnCreate. Records go through UpdateRecord instead of SetRecord, merging
        /// into the existing object.
        /// </summary>
        void OnUpdate(int index, VarStore varStore)
        {
            string strUID = varStore.GetString(index++);
            if (mVirtualObjectSet.ContainsKey(strUID))
            {
                VirtualObject mVirtualObject = mVirtualObjectSet[strUID];
                if (mVirtualObject != null)
                {
                    // Skips the entry where OnCreate reads the prefab name, which an existing
                    // object does not need.
                    index++;
                    int PropCount = varStore.GetInt(index++);
                    mVirtualObject.SetProp(ref index, PropCount, varStore);

                    int RecordCount = varStore.GetInt(index++);
                    mVirtualObject.UpdateRecord(ref index, RecordCount, varStore);
                }
            }
            else
            {
                // index has already moved past the UID, so index - 1 lets OnCreate read the UID
                // again; for example, 4 becomes 3. This treats an update for an unknown UID as a
                // creation.
                OnCreate(index - 1, varStore);
            }
        }

        void OnPropChange(int index, VarStore varStore)
        {
            string strUID = varStore.GetString(index++);
            if (mVirtualObjectSet.ContainsKey(strUID))
            {
                VirtualObject mVirtualObject = mVirtualObjectSet[strUID];
                if (mVirtualObject != null)
                {
                    // Everything after the UID is read by the object itself.
                    mVirtualObject.on_object_property_change(index, varStore);
                }
            }
        }

        void OnTableChange(int index, VarStore varStore)
        {
            // Layout: UID, table name, operation code, then data for that operation. Unknown
            // objects are ignored.
            string strUID = varStore.GetString(index++);
            if (mVirtualObjectSet.ContainsKey(strUID))
            {
                VirtualObject mVirtualObject = mVirtualObjectSet[strUID];
                if (mVirtualObject != null)
                {
                    string strTableName = varStore.GetString(index++);
                    int Recop = varStore.GetInt(index++);
                    switch ((VirtualTable)Recop)
                    {
                        case VirtualTable.RECOP_ADD_ROW:
                            Table_Add_Row(mVirtualObject, strTableName, index, varStore);
                            break;
                        case VirtualTable.RECOP_REMOVE_ROW:
                            Table_Remove_Row(mVirtualObject, strTableName, index, varStore);
                            break;
                        case VirtualTable.RECOP_CLEAR_ROW:
                            Table_Clear(mVirtualObject, strTableName, index, varStore);
                            break;
                        case VirtualTable.RECOP_GRID_CHANGE:
                        case VirtualTable.RECOP_SET_ROW:
                            Table_Single_Change(mVirtualObject, strTableName, index, varStore);
                            break;
                    }
                }
            }
        }

        void Table_Add_Row(VirtualObject mVirtualObject, string strTableName, int index, VarStore varStore)
        {
            ITable table = mVirtualObject.FindRecord(strTableName);
            if (table != null)
            {
                // Reads the starting row. The row count is the number of remaining entries divided
                // by the column count; for example, 20 entries with index 8 after the row and 4
                // columns give (20 - 8) / 4 = 3 rows.
                int row = varStore.GetInt(index++);
                int col = mVirtualObject.GetTableCols(strTableName);
                table.on_table_add_single(strTableName, varStore, row, (varStore.GetCount() - index) / col, col, index);
            }
        }

        void Table_Single_Change(VirtualObject mVirtualObject, string strTableName, int index, VarStore varStore)
        {
            ITable table = mVirtualObject.FindRecord(strTableName);
            if (table != null)
            {
                // Used for both grid and whole-row changes: a starting row, then the rest of the
                // store as rows of col entries.
                int row = varStore.GetInt(index++);
                int col = mVirtualObject.GetTableCols(strTableName);
                table.on_table_change(strTableName, varStore, row, (varStore.GetCount() - index) / col, col, index);
            }
        }

        void Table_Remove_Row(VirtualObject mVirtualObject, string strTableName, int index, VarStore varStore)
        {
            ITable table = mVirtualObject.FindRecord(strTableName);
            if (table != null)
            {
                // No row number is read; row 0 and every entry from index onward are passed as
                // rows of col entries.
                int col = mVirtualObject.GetTableCols(strTableName);
                table.on_table_delete(strTableName, varStore, 0, (varStore.GetCount() - index) / col, col, index);
            }
        }

        void Table_Clear(VirtualObject mVirtualObject, string strTableName, int index, VarStore varStore)
        {
            ITable table = mVirtualObject.FindRecord(strTableName);
            if (table != null)
            {
                // Only the table name and the current index are passed; any further entries are
                // read by the table.
                table.on_table_clear(strTableName, varStore, index);
            }
        }
    }
}
