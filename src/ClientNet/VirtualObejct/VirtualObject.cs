using System;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using SysUtils;

namespace ClientNet.VirtualObejct
{
    /// <summary>
    /// An object the server describes by custom messages (VirtualObjectSystem) rather than as a
    /// scene object: named properties and the tables a subclass registers by name and record
    /// type. On the wire its properties are name and value pairs, its tables each a name, a
    /// column count, a row count and the rows' values.
    /// </summary>
    public abstract class VirtualObject
    {
        private string mUID = string.Empty;
        private readonly List<string> mPropNames = new List<string>();
        private readonly Dictionary<string, IVar> mProps = new Dictionary<string, IVar>();
        private readonly Dictionary<string, Type> mRecordTypes = new Dictionary<string, Type>();
        private readonly List<string> mTableNames = new List<string>();
        private readonly Dictionary<string, ITable> mTables = new Dictionary<string, ITable>();
        private readonly Dictionary<string, int> mTableCols = new Dictionary<string, int>();
        private readonly Dictionary<string, List<Action>> mBinds = new Dictionary<string, List<Action>>();
        private bool mCreated;

        public int PropCount { get { return mPropNames.Count; } }

        public int TableCount { get { return mTableNames.Count; } }

        public abstract string GetObjectType();

        /// <summary>
        /// Binds the subclass to its tables once they are all in.
        /// </summary>
        protected abstract void Create();

        public string GetUID()
        {
            return mUID;
        }

        public void SetUID(string uid)
        {
            mUID = uid ?? string.Empty;
        }

        protected void RegisterRecord(string name, Type recordType)
        {
            mRecordTypes[name] = recordType;
        }

        public string[] GetPropsName()
        {
            return mPropNames.ToArray();
        }

        public string[] GetTablesName()
        {
            return mTableNames.ToArray();
        }

        public ITable FindRecord(string name)
        {
            ITable table;
            if (name != null && mTables.TryGetValue(name, out table))
                return table;
            return null;
        }

        public int GetTableCols(string name)
        {
            int cols;
            if (name != null && mTableCols.TryGetValue(name, out cols))
                return cols;
            return 0;
        }

        /// <summary>
        /// Sets each property in turn and calls what is bound to it.
        /// </summary>
        public void SetProp(ref int index, int count, VarStore varStore)
        {
            for (int i = 0; i < count; i++)
            {
                string name = varStore.GetString(index++);
                if (!mProps.ContainsKey(name))
                    mPropNames.Add(name);
                mProps[name] = varStore.GetVar(index++);
                List<Action> actions;
                if (mBinds.TryGetValue(name, out actions))
                {
                    foreach (Action action in actions.ToArray())
                    {
                        if (action != null)
                            action();
                    }
                }
            }
        }

        /// <summary>
        /// Calls the action on each change of the property; with isFirstCall, once at once too.
        /// </summary>
        public void BindProp(string propertyName, Action callAction, bool isFirstCall = false)
        {
            List<Action> actions;
            if (!mBinds.TryGetValue(propertyName, out actions))
            {
                actions = new List<Action>();
                mBinds.Add(propertyName, actions);
            }
            actions.Add(callAction);
            if (isFirstCall && callAction != null)
                callAction();
        }

        public void UnBindProp(string propertyName, Action callAction)
        {
            List<Action> actions;
            if (mBinds.TryGetValue(propertyName, out actions) && actions.Remove(callAction) && actions.Count == 0)
                mBinds.Remove(propertyName);
        }

        /// <summary>
        /// A property change: its count, then name and value pairs.
        /// </summary>
        public void on_object_property_change(int index, VarStore varStore)
        {
            int count = varStore.GetInt(index++);
            SetProp(ref index, count, varStore);
        }

        /// <summary>
        /// Makes the registered tables that come and fills them; the first time, Create follows.
        /// A table with no registered record type is passed over.
        /// </summary>
        public void SetRecord(ref int index, int count, VarStore varStore)
        {
            ReadTables(ref index, count, varStore, false);
            if (!mCreated)
            {
                mCreated = true;
                Create();
            }
        }

        /// <summary>
        /// As SetRecord, but a table already held is emptied and filled anew.
        /// </summary>
        public void UpdateRecord(ref int index, int count, VarStore varStore)
        {
            ReadTables(ref index, count, varStore, true);
        }

        private void ReadTables(ref int index, int count, VarStore varStore, bool refill)
        {
            for (int i = 0; i < count; i++)
            {
                string name = varStore.GetString(index++);
                int cols = varStore.GetInt(index++);
                int rows = varStore.GetInt(index++);
                ITable table = FindRecord(name);
                Type type;
                if (table == null && mRecordTypes.TryGetValue(name, out type))
                {
                    table = (ITable)Activator.CreateInstance(type);
                    mTables.Add(name, table);
                    mTableNames.Add(name);
                }
                if (table != null)
                {
                    mTableCols[name] = cols;
                    if (refill)
                        table.on_table_clear(name, varStore, index);
                    table.on_table_add(name, varStore, rows, cols, index);
                }
                else
                {
                    LogHelper.LogWarning("VirtualObject ", GetObjectType(), " has no record for ", name);
                }
                index += rows * cols;
            }
        }

        private IVar FindVar(string name)
        {
            IVar var;
            if (name != null && mProps.TryGetValue(name, out var))
                return var;
            return null;
        }

        public bool QueryPropBool(string strPropName, ref bool bResult) { IVar v = FindVar(strPropName); if (v == null) return false; bResult = v.GetBool(); return true; }

        public bool QueryPropInt(string strPropName, ref int iResult) { IVar v = FindVar(strPropName); if (v == null) return false; iResult = v.GetInt(); return true; }

        public bool QueryPropInt64(string strPropName, ref long iResult) { IVar v = FindVar(strPropName); if (v == null) return false; iResult = v.GetInt64(); return true; }

        public bool QueryPropFloat(string strPropName, ref float fResult) { IVar v = FindVar(strPropName); if (v == null) return false; fResult = v.GetFloat(); return true; }

        public bool QueryPropDouble(string strPropName, ref double dResult) { IVar v = FindVar(strPropName); if (v == null) return false; dResult = v.GetDouble(); return true; }

        public bool QueryPropString(string strPropName, ref string strResult) { IVar v = FindVar(strPropName); if (v == null) return false; strResult = v.GetString(); return true; }

        public bool QueryPropStringW(string strPropName, ref string strResult) { IVar v = FindVar(strPropName); if (v == null) return false; strResult = v.GetWideStr(); return true; }

        public bool QueryPropUniqueID(string strPropName, ref UniqueID oResult) { IVar v = FindVar(strPropName); if (v == null) return false; oResult = v.GetUniqueID(); return true; }

        /// <summary>
        /// Drops the tables; a subclass detaches from its records first.
        /// </summary>
        public virtual void OnDestroy()
        {
            mTables.Clear();
            mTableNames.Clear();
            mTableCols.Clear();
            mProps.Clear();
            mPropNames.Clear();
        }
    }
}
