/*
 * Stores one table as a list of row stores, plus a column count and one type byte per column. The
 * receiver changes rows through SetRowValues, InsertRow, SetVar, DeleteRow and ClearRow. Column
 * types are learned from the first values written, so InsertRow can later build default rows of
 * matching kinds. The typed Set methods wrap a value in a VarValue and go through SetVar, and the
 * typed Get methods share the bounds check HasCell.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using SysUtils;

namespace ClientNet
{
    /// <summary>
    /// A table of a game object as the server sent it: each row a VarStore holding one value per
    /// column, the column kinds given as VAR_TYPE values. The value lookups without a column
    /// search column 0.
    /// </summary>
    public class GameRecord : IGameRecord
    {
        private string mName;
        private int mColCount;
        /// <summary>
        /// One type byte per column, resized together with the column count.
        /// </summary>
        private byte[] mColTypes = new byte[0];
        private readonly List<VarStore> mRows = new List<VarStore>();

        public GameRecord(string name, int cols)
        {
            mName = name;
            SetColCount(cols);
        }

        /// <summary>
        /// Returns the stored row itself, not a copy; null for an index outside the rows.
        /// </summary>
        public VarStore GetRow(int iRow)
        {
            if (iRow < 0 || iRow >= mRows.Count)
                return null;
            return mRows[iRow];
        }

        /// <summary>
        /// Returns the live list, so changes made through it change the table directly, bypassing
        /// the checks here.
        /// </summary>
        public List<VarStore> GetRowSet()
        {
            return mRows;
        }

        public void SetName(string name)
        {
            mName = name;
        }

        public string GetName()
        {
            return mName;
        }

        /// <summary>
        /// Array.Resize keeps the types of the first columns and gives added columns zero bytes.
        /// Rows already stored are not reshaped.
        /// </summary>
        public void SetColCount(int nCount)
        {
            mColCount = nCount;
            Array.Resize(ref mColTypes, nCount);
        }

        public int GetColcount()
        {
            return mColCount;
        }

        /// <summary>
        /// Refuses an index at or past the column count with false.
        /// </summary>
        public bool SetColType(byte index, byte type)
        {
            if (index >= mColCount)
                return false;
            mColTypes[index] = type;
            return true;
        }

        public byte GetColType(byte col)
        {
            if (col >= mColCount)
                return (byte)VAR_TYPE.VAR_TYPE_NONE;
            return mColTypes[col];
        }

        public int GetRowCount()
        {
            return mRows.Count;
        }

        /// <summary>
        /// Inserts a row of default values of the column kinds before row (at the end when row is
        /// the row count).
        /// </summary>
        public bool InsertRow(int row)
        {
            // Valid positions are 0 up to the row count; anything else returns false with no
            // change.
            if (row < 0 || row > mRows.Count)
                return false;
            VarStore store = VarStore.CreateVarStore();
            for (int i = 0; i < mColCount; i++)
            {
                // A column whose type byte is none of the kinds DefaultVar lists gets a
                // VAR_TYPE_NONE value.
                store.AddVar(DefaultVar((VAR_TYPE)mColTypes[i]));
            }
            mRows.Insert(row, store);
            return true;
        }

        /// <summary>
        /// Puts a row the server sent at row; the column kinds not yet known are taken from it.
        /// </summary>
        public void SetRowValues(int row, VarStore values)
        {
            // Pads with default rows until row exists. Example: with 2 rows, row 4 inserts rows 2,
            // 3 and 4, then values replaces row 4.
            while (mRows.Count <= row)
            {
                InsertRow(mRows.Count);
            }
            // values is kept as given, so the caller must not reuse that store for other rows.
            mRows[row] = values;
            // Only columns still VAR_TYPE_NONE take a type, so the first row written fixes each
            // column's kind and later rows do not change it.
            for (int i = 0; i < mColCount && i < values.GetCount(); i++)
            {
                if (mColTypes[i] == (byte)VAR_TYPE.VAR_TYPE_NONE)
                {
                    mColTypes[i] = (byte)values.GetVar(i).GetVarType();
                }
            }
        }

        public bool DeleteRow(int row)
        {
            if (row < 0 || row >= mRows.Count)
                return false;
            mRows.RemoveAt(row);
            return true;
        }

        /// <summary>
        /// Removes all rows; the column count and types stay.
        /// </summary>
        public void ClearRow()
        {
            mRows.Clear();
        }

        /// <summary>
        /// Scans the rows in order and returns the first matching row's store, or null; the cost
        /// grows with the row count.
        /// </summary>
        public VarStore FindVarRow(byte col, IVar key)
        {
            for (int i = 0; i < mRows.Count; i++)
            {
                if (SameValue(mRows[i].GetVar(col), key))
                    return mRows[i];
            }
            return null;
        }

        /// <summary>
        /// The key's type set here decides the comparison in SameValue, so FindByteRow also matches
        /// an int or int64 cell holding the same number.
        /// </summary>
        public VarStore FindByteRow(byte value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_BYTE, value)); }

        public VarStore FindShortRow(short value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_SHORT, value)); }

        public VarStore FindIntRow(int value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_INT, value)); }

        public VarStore FindInt64Row(long value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_INT64, value)); }

        public VarStore FindFloatRow(float value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_FLOAT, value)); }

        public VarStore FindDoubleRow(double value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_DOUBLE, value)); }

        public VarStore FindStringRow(string value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_STRING, value)); }

        public VarStore FindWideStrRow(string value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_WIDESTR, value)); }

        public VarStore FindUniqueIDRow(UniqueID value) { return FindVarRow(0, new VarValue(VAR_TYPE.VAR_TYPE_UNITYID, value)); }

        public bool SetByte(int row, byte col, byte value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_BYTE, value)); }

        public bool SetShort(int row, byte col, short value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_SHORT, value)); }

        public bool SetInt(int row, byte col, int value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_INT, value)); }

        public bool SetInt64(int row, byte col, Int64 value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_INT64, value)); }

        public bool SetFloat(int row, byte col, float value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_FLOAT, value)); }

        public bool SetDouble(int row, byte col, double value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_DOUBLE, value)); }

        /// <summary>
        /// A null string is stored as an empty one.
        /// </summary>
        public bool SetString(int row, byte col, string value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_STRING, value ?? string.Empty)); }

        public bool SetWideStr(int row, byte col, string value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_WIDESTR, value ?? string.Empty)); }

        public bool SetUniqueID(int row, byte col, UniqueID value) { return SetVar(row, col, new VarValue(VAR_TYPE.VAR_TYPE_UNITYID, value)); }

        /// <summary>
        /// Replaces one cell; the row's store is rebuilt, so a store taken from GetRow before
        /// keeps the old values.
        /// </summary>
        public bool SetVar(int row, int col, IVar value)
        {
            // col is checked against the table's column count, not against the row's own length.
            if (row < 0 || row >= mRows.Count || col < 0 || col >= mColCount)
                return false;
            VarStore old = mRows[row];
            VarStore store = VarStore.CreateVarStore();
            // The new row is at least col + 1 values long, and every value but col is taken from
            // the old row at the same place.
            int count = Math.Max(old.GetCount(), col + 1);
            for (int i = 0; i < count; i++)
            {
                store.AddVar(i == col ? value : old.GetVar(i));
            }
            mRows[row] = store;
            return true;
        }

        public bool GetVar(int row, byte col, ref IVar result)
        {
            // On false, result is left untouched.
            if (!HasCell(row, col))
                return false;
            result = mRows[row].GetVar(col);
            return true;
        }

        public bool GetByte(int row, byte col, ref byte bValue)
        {
            if (!HasCell(row, col)) return false;
            bValue = mRows[row].GetByte(col);
            return true;
        }

        public bool GetShort(int row, byte col, ref short bValue)
        {
            if (!HasCell(row, col)) return false;
            bValue = mRows[row].GetShort(col);
            return true;
        }

        public bool GetInt(int row, byte col, ref int iValue)
        {
            if (!HasCell(row, col)) return false;
            iValue = mRows[row].GetInt(col);
            return true;
        }

        public bool GetInt64(int row, byte col, ref Int64 lValue)
        {
            if (!HasCell(row, col)) return false;
            lValue = mRows[row].GetInt64(col);
            return true;
        }

        public bool GetFloat(int row, byte col, ref float fValue)
        {
            if (!HasCell(row, col)) return false;
            fValue = mRows[row].GetFloat(col);
            return true;
        }

        public bool GetDouble(int row, byte col, ref double dValue)
        {
            if (!HasCell(row, col)) return false;
            dValue = mRows[row].GetDouble(col);
            return true;
        }

        public bool GetString(int row, byte col, ref string strResult)
        {
            if (!HasCell(row, col)) return false;
            strResult = mRows[row].GetString(col);
            return true;
        }

        public bool GetWideStr(int row, byte col, ref string strResult)
        {
            if (!HasCell(row, col)) return false;
            strResult = mRows[row].GetWideStr(col);
            return true;
        }

        public bool GetUniqueID(int row, byte col, ref UniqueID oResult)
        {
            if (!HasCell(row, col)) return false;
            oResult = mRows[row].GetUniqueID(col);
            return true;
        }

        /// <summary>
        /// Null when the cell does not exist.
        /// </summary>
        public IVar GetVar(int row, byte col)
        {
            IVar var = null;
            GetVar(row, col, ref var);
            return var;
        }

        /// <summary>
        /// The forms without ref return 0, an empty string or UniqueID.Zero for a missing cell. A
        /// caller cannot tell this apart from a stored value of that kind.
        /// </summary>
        public byte GetByte(int row, byte col) { byte v = 0; GetByte(row, col, ref v); return v; }

        public short GetShort(int row, byte col) { short v = 0; GetShort(row, col, ref v); return v; }

        public int GetInt(int row, byte col) { int v = 0; GetInt(row, col, ref v); return v; }

        public Int64 GetInt64(int row, byte col) { long v = 0; GetInt64(row, col, ref v); return v; }

        public float GetFloat(int row, byte col) { float v = 0; GetFloat(row, col, ref v); return v; }

        public double GetDouble(int row, byte col) { double v = 0; GetDouble(row, col, ref v); return v; }

        public string GetString(int row, byte col) { string v = string.Empty; GetString(row, col, ref v); return v; }

        public string GetWideStr(int row, byte col) { string v = string.Empty; GetWideStr(row, col, ref v); return v; }

        public UniqueID GetUniqueID(int row, byte col) { UniqueID v = UniqueID.Zero; GetUniqueID(row, col, ref v); return v; }

        private bool HasCell(int row, byte col)
        {
            // col is a byte, so only its upper bound needs checking.
            return row >= 0 && row < mRows.Count && col < mColCount;
        }

        /// <summary>
        /// The key b chooses the comparison. Strings compare by their text whatever string kind a
        /// is, and UniqueIDs only match a UniqueID cell. Float and double compare through
        /// GetDouble, and a VAR_TYPE_NONE key never matches. Every other kind compares as Int64
        /// against any cell that is not a string. A null on either side is no match.
        /// </summary>
        private static bool SameValue(IVar a, IVar b)
        {
            if (a == null || b == null)
                return false;
            switch (b.GetVarType())
            {
                case VAR_TYPE.VAR_TYPE_STRING:
                case VAR_TYPE.VAR_TYPE_WIDESTR:
                    return a.GetString() == b.GetString();
                case VAR_TYPE.VAR_TYPE_UNITYID:
                    return a.GetVarType() == VAR_TYPE.VAR_TYPE_UNITYID && a.GetUniqueID() == b.GetUniqueID();
                case VAR_TYPE.VAR_TYPE_FLOAT:
                case VAR_TYPE.VAR_TYPE_DOUBLE:
                    return a.GetDouble() == b.GetDouble();
                case VAR_TYPE.VAR_TYPE_NONE:
                    return false;
                default:
                    return a.GetVarType() != VAR_TYPE.VAR_TYPE_STRING && a.GetVarType() != VAR_TYPE.VAR_TYPE_WIDESTR
                        && a.GetInt64() == b.GetInt64();
            }
        }

        /// <summary>
        /// Gives the zero or empty value of the given kind for new rows; an unknown kind yields a
        /// VAR_TYPE_NONE value holding null.
        /// </summary>
        private static IVar DefaultVar(VAR_TYPE type)
        {
            switch (type)
            {
                case VAR_TYPE.VAR_TYPE_BOOL: return new VarValue(type, false);
                case VAR_TYPE.VAR_TYPE_BYTE: return new VarValue(type, (byte)0);
                case VAR_TYPE.VAR_TYPE_SHORT: return new VarValue(type, (short)0);
                case VAR_TYPE.VAR_TYPE_INT: return new VarValue(type, 0);
                case VAR_TYPE.VAR_TYPE_INT64: return new VarValue(type, 0L);
                case VAR_TYPE.VAR_TYPE_FLOAT: return new VarValue(type, 0f);
                case VAR_TYPE.VAR_TYPE_DOUBLE: return new VarValue(type, 0d);
                case VAR_TYPE.VAR_TYPE_STRING:
                case VAR_TYPE.VAR_TYPE_WIDESTR: return new VarValue(type, string.Empty);
                case VAR_TYPE.VAR_TYPE_UNITYID: return new VarValue(type, UniqueID.Zero);
                default: return new VarValue(VAR_TYPE.VAR_TYPE_NONE, null);
            }
        }
    }
}
