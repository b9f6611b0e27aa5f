using System;
using System.Collections.Generic;
using SysUtils;

namespace Civilization.Core.Var
{
    /// <summary>
    /// An ordered list of typed values: the arguments of events, panels and services, and the body
    /// of network messages. Values are read by index, or one after another from Position, which
    /// each read without an index moves on by one. A read past the end, or of another kind of
    /// value, gives the default of the kind asked for.
    /// </summary>
    public class VarStore
    {
        private readonly List<IVar> mVars = new List<IVar>();

        /// <summary>
        /// The index that the next read without an index takes.
        /// </summary>
        public int Position { get; set; }

        public static VarStore CreateVarStore()
        {
            return new VarStore();
        }

        /// <summary>
        /// Empties the store once its last reader is done with it.
        /// </summary>
        public void Destroy()
        {
            Clear();
        }

        public void Clear()
        {
            mVars.Clear();
            Position = 0;
        }

        public int GetCount()
        {
            return mVars.Count;
        }

        public VarStore Clone()
        {
            VarStore store = CreateVarStore();
            store.Append(this);
            store.Position = Position;
            return store;
        }

        /// <summary>
        /// Replaces the content with count values of src from index start.
        /// </summary>
        public void Copy(VarStore src)
        {
            Clear();
            Append(src);
        }

        public void Copy(VarStore src, int start, int count)
        {
            Clear();
            Append(src, start, start + count);
        }

        public void Append(VarStore src)
        {
            if (src != null)
            {
                Append(src, 0, src.GetCount());
            }
        }

        /// <summary>
        /// Adds the values of src from index start up to, not including, index end.
        /// </summary>
        public void Append(VarStore src, int start, int end)
        {
            if (src == null)
                return;
            if (start < 0)
                start = 0;
            if (end > src.mVars.Count)
                end = src.mVars.Count;
            for (int i = start; i < end; i++)
            {
                mVars.Add(src.mVars[i].Clone());
            }
        }

        #region add
        private void Add(VAR_TYPE type, object value)
        {
            mVars.Add(new VarValue(type, value));
        }

        public void AddVar(IVar var)
        {
            mVars.Add(var != null ? var.Clone() : new VarValue(VAR_TYPE.VAR_TYPE_NONE, null));
        }

        public void AddBool(bool value) { Add(VAR_TYPE.VAR_TYPE_BOOL, value); }

        public void AddByte(byte value) { Add(VAR_TYPE.VAR_TYPE_BYTE, value); }

        public void AddShort(short value) { Add(VAR_TYPE.VAR_TYPE_SHORT, value); }

        public void AddInt(int value) { Add(VAR_TYPE.VAR_TYPE_INT, value); }

        public void AddInt64(long value) { Add(VAR_TYPE.VAR_TYPE_INT64, value); }

        public void AddFloat(float value) { Add(VAR_TYPE.VAR_TYPE_FLOAT, value); }

        public void AddDouble(double value) { Add(VAR_TYPE.VAR_TYPE_DOUBLE, value); }

        public void AddString(string value) { Add(VAR_TYPE.VAR_TYPE_STRING, value ?? string.Empty); }

        /// <summary>
        /// A string that goes over the network as UTF-8; it is held as a plain string.
        /// </summary>
        public void AddUTF8Str(string value) { Add(VAR_TYPE.VAR_TYPE_STRING, value ?? string.Empty); }

        public void AddWideStr(string value) { Add(VAR_TYPE.VAR_TYPE_WIDESTR, value ?? string.Empty); }

        public void AddUniqueID(UniqueID value) { Add(VAR_TYPE.VAR_TYPE_UNITYID, value); }

        public void AddBytes(byte[] value) { Add(VAR_TYPE.VAR_TYPE_BYTES, value); }

        public void AddObject(object value) { Add(VAR_TYPE.VAR_TYPE_OBJECT, value); }

        public void AddVector3(UnityEngine.Vector3 value) { Add(VAR_TYPE.VAR_TYPE_VECTOR3, value); }

        public void AddDelegate(Delegate value) { Add(VAR_TYPE.VAR_TYPE_DELEGATE, value); }
        #endregion

        #region set
        /// <summary>
        /// Replaces the value at index; an index past the end is filled up to it first.
        /// </summary>
        private void Set(int index, VAR_TYPE type, object value)
        {
            if (index < 0)
                return;
            while (mVars.Count <= index)
            {
                mVars.Add(new VarValue(VAR_TYPE.VAR_TYPE_NONE, null));
            }
            mVars[index] = new VarValue(type, value);
        }

        public void SetBool(int index, bool value) { Set(index, VAR_TYPE.VAR_TYPE_BOOL, value); }

        public void SetString(int index, string value) { Set(index, VAR_TYPE.VAR_TYPE_STRING, value ?? string.Empty); }

        public void SetObject(int index, object value) { Set(index, VAR_TYPE.VAR_TYPE_OBJECT, value); }
        #endregion

        #region get by index
        public IVar GetVar(int index)
        {
            if (index < 0 || index >= mVars.Count)
                return new VarValue(VAR_TYPE.VAR_TYPE_NONE, null);
            return mVars[index];
        }

        public VAR_TYPE GetVarType(int index) { return GetVar(index).GetVarType(); }

        public bool GetBool(int index) { return GetVar(index).GetBool(); }

        public byte GetByte(int index) { return GetVar(index).GetByte(); }

        public short GetShort(int index) { return GetVar(index).GetShort(); }

        public int GetInt(int index) { return GetVar(index).GetInt(); }

        public long GetInt64(int index) { return GetVar(index).GetInt64(); }

        public float GetFloat(int index) { return GetVar(index).GetFloat(); }

        public double GetDouble(int index) { return GetVar(index).GetDouble(); }

        public string GetString(int index) { return GetVar(index).GetString(); }

        public string GetUTF8Str(int index) { return GetVar(index).GetString(); }

        public string GetWideStr(int index) { return GetVar(index).GetWideStr(); }

        public UniqueID GetUniqueID(int index) { return GetVar(index).GetUniqueID(); }

        public byte[] GetBytes(int index) { return GetVar(index).GetBytes(); }

        public object GetObject(int index) { return GetVar(index).GetObject(); }

        public UnityEngine.Object GetUObject(int index) { return GetVar(index).GetUObject(); }

        public UnityEngine.Vector3 GetVector3(int index) { return GetVar(index).GetVector3(); }

        public Delegate GetDelegate(int index) { return GetVar(index).GetDelegate(); }
        #endregion

        #region get from Position
        private IVar Next()
        {
            return GetVar(Position++);
        }

        public bool GetBool() { return Next().GetBool(); }

        public short GetShort() { return Next().GetShort(); }

        public int GetInt() { return Next().GetInt(); }

        public long GetInt64() { return Next().GetInt64(); }

        public float GetFloat() { return Next().GetFloat(); }

        public string GetString() { return Next().GetString(); }

        public string GetWideStr() { return Next().GetWideStr(); }

        public UniqueID GetUniqueID() { return Next().GetUniqueID(); }

        public object GetObject() { return Next().GetObject(); }

        public UnityEngine.Vector3 GetVector3() { return Next().GetVector3(); }

        public Delegate GetDelegate() { return Next().GetDelegate(); }
        #endregion

        /// <summary>
        /// Takes the last value off the store.
        /// </summary>
        public IVar PopVar()
        {
            if (mVars.Count == 0)
                return new VarValue(VAR_TYPE.VAR_TYPE_NONE, null);
            IVar var = mVars[mVars.Count - 1];
            mVars.RemoveAt(mVars.Count - 1);
            return var;
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", mVars) + "]";
        }
    }
}
