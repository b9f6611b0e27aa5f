/*
 * Holds the client copy of each server object (scene, view and view item alike) as a name-to-value
 * map of properties and a name-to-table map of GameRecord tables. The receiver creates an object
 * and feeds it the message store through ReadContent or ReadProps, passing a shared index that
 * each read advances. After the call the index points at the first value past the object. The
 * Query and Find methods look a table or property up by name and return false, null, zero or
 * VAR_TYPE_NONE when it is missing. GameScene keeps its objects by UniqueID, and GameView keeps
 * its items by integer item ident.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using SysUtils;

namespace ClientNet
{
    /// <summary>
    /// A game object as the server describes it: named typed properties and named tables.
    /// On the wire an object's content is its property count, then name and value per
    /// property, then its table count, then per table its name, column count, row count and the
    /// values row after row.
    /// </summary>
    public class GameObj : IGameObj
    {
        /// <summary>
        /// Property values are the IVar instances read from the message store, keyed by name; a
        /// later read with the same name replaces them.
        /// </summary>
        private readonly Dictionary<string, IVar> mProps = new Dictionary<string, IVar>();
        private readonly Dictionary<string, IGameRecord> mRecords = new Dictionary<string, IGameRecord>();
        /// <summary>
        /// GameClient and GameScene set mIdent and mObjId together to the same ident.
        /// </summary>
        private UniqueID mIdent;
        private UniqueID mObjId;

        /// <summary>
        /// Reads a count and that many name/value pairs starting at index, and leaves index just
        /// past them. Names already present are overwritten and the others are kept. Example: a
        /// count of 2 at index 1 reads the names at 2 and 4 and the values at 3 and 5, and ends
        /// with index 6.
        /// </summary>
        public void ReadProps(VarStore args, ref int index)
        {
            int count = args.GetInt(index++);
            for (int i = 0; i < count; i++)
            {
                string name = args.GetString(index++);
                mProps[name] = args.GetVar(index++);
            }
        }

        /// <summary>
        /// Properties come first, then the tables. A table whose name already exists is replaced by
        /// a new GameRecord, not merged.
        /// </summary>
        public void ReadContent(VarStore args, ref int index)
        {
            ReadProps(args, ref index);
            int count = args.GetInt(index++);
            for (int i = 0; i < count; i++)
            {
                string name = args.GetString(index++);
                int cols = args.GetInt(index++);
                int rows = args.GetInt(index++);
                // Column kinds are not on the wire; SetRowValues takes each column's kind from the
                // first row that fills it.
                GameRecord record = new GameRecord(name, cols);
                for (int r = 0; r < rows; r++)
                {
                    // Each row gets its own store, copied from args over the range index to index
                    // + cols, and index then moves past those values. Example: 3 columns and 2
                    // rows starting at index 10 take values from 10 and from 13, and leave index
                    // at 16.
                    VarStore row = VarStore.CreateVarStore();
                    row.Append(args, index, index + cols);
                    index += cols;
                    record.SetRowValues(r, row);
                }
                mRecords[name] = record;
            }
        }

        public IGameRecord GetRecord(string name)
        {
            IGameRecord record;
            if (name != null && mRecords.TryGetValue(name, out record))
                return record;
            return null;
        }

        /// <summary>
        /// Overwrites or adds the property, and refuses a null or empty name or a null value with
        /// false. name is not changed although it is passed by ref.
        /// </summary>
        public bool UpdateProperty(ref string name, IVar val)
        {
            if (string.IsNullOrEmpty(name) || val == null)
                return false;
            mProps[name] = val;
            return true;
        }

        public int GetRecordCols(string name)
        {
            IGameRecord record = GetRecord(name);
            return record != null ? record.GetColcount() : 0;
        }

        public int GetRecordRows(string name)
        {
            IGameRecord record = GetRecord(name);
            return record != null ? record.GetRowCount() : 0;
        }

        public bool FindRecord(string name)
        {
            return GetRecord(name) != null;
        }

        /// <summary>
        /// Returns the type as an int, or VAR_TYPE_NONE when the name is null or unknown.
        /// </summary>
        public int GetPropType(string name)
        {
            IVar var;
            if (name != null && mProps.TryGetValue(name, out var))
                return (int)var.GetVarType();
            return (int)VAR_TYPE.VAR_TYPE_NONE;
        }

        public bool FindProp(string name)
        {
            return name != null && mProps.ContainsKey(name);
        }

        public byte GetRecordColType(string name, byte col)
        {
            IGameRecord record = GetRecord(name);
            return record != null ? record.GetColType(col) : (byte)VAR_TYPE.VAR_TYPE_NONE;
        }

        /// <summary>
        /// Returns the first row whose value in col matches key, as GameRecord.FindVarRow compares
        /// them; null when the table or such a row is missing.
        /// </summary>
        public VarStore FindRecordRow(string name, byte col, IVar key)
        {
            IGameRecord record = GetRecord(name);
            return record != null ? record.FindVarRow(col, key) : null;
        }

        /// <summary>
        /// Each typed finder has GameRecord wrap its key in a VarValue of that type. A missing
        /// table or no matching row gives null.
        /// </summary>
        public VarStore FindRecordByteRow(string name, byte key) { IGameRecord r = GetRecord(name); return r != null ? r.FindByteRow(key) : null; }

        public VarStore FindRecordShortRow(string name, short key) { IGameRecord r = GetRecord(name); return r != null ? r.FindShortRow(key) : null; }

        public VarStore FindRecordIntRow(string name, Int32 key) { IGameRecord r = GetRecord(name); return r != null ? r.FindIntRow(key) : null; }

        public VarStore FindRecordInt64Row(string name, Int64 key) { IGameRecord r = GetRecord(name); return r != null ? r.FindInt64Row(key) : null; }

        public VarStore FindRecordFloatRow(string name, float key) { IGameRecord r = GetRecord(name); return r != null ? r.FindFloatRow(key) : null; }

        public VarStore FindRecordDoubleRow(string name, double key) { IGameRecord r = GetRecord(name); return r != null ? r.FindDoubleRow(key) : null; }

        public VarStore FindRecordStringRow(string name, string key) { IGameRecord r = GetRecord(name); return r != null ? r.FindStringRow(key) : null; }

        public VarStore FindRecordWideStrRow(string name, string key) { IGameRecord r = GetRecord(name); return r != null ? r.FindWideStrRow(key) : null; }

        public VarStore FindRecordUniqueIDRow(string name, UniqueID key) { IGameRecord r = GetRecord(name); return r != null ? r.FindUniqueIDRow(key) : null; }

        /// <summary>
        /// On a missing table or cell the Query methods return false and leave the ref argument as
        /// it was.
        /// </summary>
        public bool QueryRecordByte(string name, Int32 row, byte col, ref byte bResult) { IGameRecord r = GetRecord(name); return r != null && r.GetByte(row, col, ref bResult); }

        public bool QueryRecordShort(string name, Int32 row, byte col, ref Int16 bResult) { IGameRecord r = GetRecord(name); return r != null && r.GetShort(row, col, ref bResult); }

        public bool QueryRecordInt(string name, Int32 row, byte col, ref Int32 iResult) { IGameRecord r = GetRecord(name); return r != null && r.GetInt(row, col, ref iResult); }

        public bool QueryRecordInt64(string name, Int32 row, byte col, ref Int64 lResult) { IGameRecord r = GetRecord(name); return r != null && r.GetInt64(row, col, ref lResult); }

        public bool QueryRecordFloat(string name, Int32 row, byte col, ref float fResult) { IGameRecord r = GetRecord(name); return r != null && r.GetFloat(row, col, ref fResult); }

        public bool QueryRecordDouble(string name, Int32 row, byte col, ref double dResult) { IGameRecord r = GetRecord(name); return r != null && r.GetDouble(row, col, ref dResult); }

        public bool QueryRecordString(string name, Int32 row, byte col, ref string strResult) { IGameRecord r = GetRecord(name); return r != null && r.GetString(row, col, ref strResult); }

        public bool QueryRecordStringW(string name, Int32 row, byte col, ref string strResult) { IGameRecord r = GetRecord(name); return r != null && r.GetWideStr(row, col, ref strResult); }

        public bool QueryRecordUniqueID(string name, Int32 row, byte col, ref UniqueID oResult) { IGameRecord r = GetRecord(name); return r != null && r.GetUniqueID(row, col, ref oResult); }

        /// <summary>
        /// Shared lookup for the QueryProp methods; returns null for a null or unknown name.
        /// </summary>
        private IVar FindVar(string name)
        {
            IVar var;
            if (name != null && mProps.TryGetValue(name, out var))
                return var;
            return null;
        }

        /// <summary>
        /// A found property yields true whatever its stored type. The conversion is left to the
        /// IVar getter, with no type check here.
        /// </summary>
        public bool QueryPropBool(string strPropName, ref bool bResult) { IVar v = FindVar(strPropName); if (v == null) return false; bResult = v.GetBool(); return true; }

        public bool QueryPropInt(string strPropName, ref Int32 iResult) { IVar v = FindVar(strPropName); if (v == null) return false; iResult = v.GetInt(); return true; }

        public bool QueryPropInt64(string strPropName, ref Int64 iResult) { IVar v = FindVar(strPropName); if (v == null) return false; iResult = v.GetInt64(); return true; }

        public bool QueryPropFloat(string strPropName, ref float fResult) { IVar v = FindVar(strPropName); if (v == null) return false; fResult = v.GetFloat(); return true; }

        public bool QueryPropDouble(string strPropName, ref double dResult) { IVar v = FindVar(strPropName); if (v == null) return false; dResult = v.GetDouble(); return true; }

        public bool QueryPropString(string strPropName, ref string strResult) { IVar v = FindVar(strPropName); if (v == null) return false; strResult = v.GetString(); return true; }

        public bool QueryPropStringW(string strPropName, ref string strResult) { IVar v = FindVar(strPropName); if (v == null) return false; strResult = v.GetWideStr(); return true; }

        public bool QueryPropUniqueID(string strPropName, ref UniqueID oResult) { IVar v = FindVar(strPropName); if (v == null) return false; oResult = v.GetUniqueID(); return true; }

        public UniqueID GetIdent()
        {
            return mIdent;
        }

        public void SetIdent(UniqueID value)
        {
            mIdent = value;
        }

        public UniqueID GetObjId()
        {
            return mObjId;
        }

        public void SetObjId(UniqueID id)
        {
            mObjId = id;
        }

        /// <summary>
        /// Unlike ReadContent, this refuses a name already present and keeps the existing table. It
        /// also refuses a null or empty name or a null record. record is not reassigned.
        /// </summary>
        public bool AddRecord2Set(string name, ref IGameRecord record)
        {
            if (string.IsNullOrEmpty(name) || record == null || mRecords.ContainsKey(name))
                return false;
            mRecords.Add(name, record);
            return true;
        }
    }

    public class GameSceneObj : GameObj, IGameSceneObj
    {
    }

    public class GameViewObj : GameObj, IGameViewObj
    {
    }

    /// <summary>
    /// The scene is itself a GameObj with its own properties and tables, and in addition owns the
    /// scene objects by UniqueID.
    /// </summary>
    public class GameScene : GameObj, IGameScene
    {
        private readonly Dictionary<UniqueID, GameSceneObj> mObjects = new Dictionary<UniqueID, GameSceneObj>();

        public IGameSceneObj GetSceneObj(UniqueID object_ident)
        {
            GameSceneObj obj;
            mObjects.TryGetValue(object_ident, out obj);
            return obj;
        }

        /// <summary>
        /// A second add with the same ident replaces the earlier object, with all its properties
        /// and tables, by an empty one.
        /// </summary>
        public GameSceneObj AddSceneObj(UniqueID ident)
        {
            GameSceneObj obj = new GameSceneObj();
            obj.SetIdent(ident);
            obj.SetObjId(ident);
            mObjects[ident] = obj;
            return obj;
        }

        public bool RemoveSceneObj(UniqueID ident)
        {
            return mObjects.Remove(ident);
        }

        /// <summary>
        /// Appends the idents after any values already in result, in Dictionary enumeration order,
        /// which is not sorted.
        /// </summary>
        public void GetSceneObjList(ref VarStore args, ref VarStore result)
        {
            if (result == null)
                result = VarStore.CreateVarStore();
            foreach (UniqueID ident in mObjects.Keys)
            {
                result.AddUniqueID(ident);
            }
        }

        public int GetSceneObjCount()
        {
            return mObjects.Count;
        }
    }

    /// <summary>
    /// A view is a GameObj with its own properties and tables, plus items keyed by item ident and
    /// kept sorted.
    /// </summary>
    public class GameView : GameObj, IGameView
    {
        /// <summary>
        /// Capacity as the server sent it with on_create_view, kept for GetCapacity.
        /// </summary>
        private readonly int mCapacity;
        private readonly SortedDictionary<int, GameViewObj> mObjects = new SortedDictionary<int, GameViewObj>();

        public GameView(int capacity)
        {
            mCapacity = capacity;
        }

        public int GetCapacity()
        {
            return mCapacity;
        }

        public IGameViewObj GetViewObjByIdent(int item_ident)
        {
            GameViewObj obj;
            mObjects.TryGetValue(item_ident, out obj);
            return obj;
        }

        /// <summary>
        /// An item with the same ident is replaced by an empty one; the caller fills it through
        /// ReadContent.
        /// </summary>
        public GameViewObj AddViewObj(int item_ident)
        {
            GameViewObj obj = new GameViewObj();
            mObjects[item_ident] = obj;
            return obj;
        }

        public bool RemoveViewObj(int item_ident)
        {
            return mObjects.Remove(item_ident);
        }

        public int GetViewObjCount()
        {
            return mObjects.Count;
        }

        /// <summary>
        /// Fills result with the item idents, lowest first.
        /// </summary>
        public void GetViewObjList(ref VarStore args, ref VarStore result)
        {
            if (result == null)
                result = VarStore.CreateVarStore();
            foreach (int ident in mObjects.Keys)
            {
                result.AddInt(ident);
            }
        }
    }
}
