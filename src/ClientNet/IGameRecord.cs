/*
 * Describes one named table of a game object: rows held as VarStore values, a column count and a
 * byte type code per column. Rows are addressed by an int index and columns by a byte. Setters
 * return a bool for success. Getters come in two forms: one writes through a ref argument and
 * returns a bool, the other returns the value directly. The Find methods return a matching row as
 * a VarStore.
 */
using System;
using System.Collections.Generic;
using SysUtils;
using intptr = System.IntPtr;

namespace ClientNet
{
    // 客户端某个游戏对象的表格记录
    public interface IGameRecord
    {
        Civilization.Core.Var.VarStore GetRow(int iRow);

        List<Civilization.Core.Var.VarStore> GetRowSet();

        void SetName(string name);

        string GetName();

        /// <summary>
        /// Column count and column types are set separately; SetColType takes a byte index, so at
        /// most 256 columns can be given a type.
        /// </summary>
        void SetColCount(int nCount);

        int GetColcount();

        // 类型
        bool SetColType(byte index, byte type);

        byte GetColType(byte col);

        // 查询行
        int GetRowCount();

        // 插入行
        bool InsertRow(int row);

        // 删除行
        bool DeleteRow(int row);

        // 清空所有行
        void ClearRow();

        // 按照列值查找所在行

        Civilization.Core.Var.VarStore FindVarRow(byte col, Civilization.Core.Var.IVar key);

        /// <summary>
        /// The typed Find methods take only a value and no column, unlike FindVarRow, which takes a
        /// byte column and an IVar key.
        /// </summary>
        Civilization.Core.Var.VarStore FindByteRow(byte value);

        Civilization.Core.Var.VarStore FindShortRow(short value);

        Civilization.Core.Var.VarStore FindIntRow(int value);

        Civilization.Core.Var.VarStore FindInt64Row(long value);

        Civilization.Core.Var.VarStore FindFloatRow(float value);

        Civilization.Core.Var.VarStore FindDoubleRow(double value);

        Civilization.Core.Var.VarStore FindStringRow(string value);

        Civilization.Core.Var.VarStore FindWideStrRow(string value);

        Civilization.Core.Var.VarStore FindUniqueIDRow(UniqueID value);

        // 设置记录
        bool SetByte(int row, byte col, byte value);

        bool SetShort(int row, byte col, short value);

        bool SetInt(int row, byte col, int value);

        bool SetInt64(int row, byte col, Int64 value);

        bool SetFloat(int row, byte col, float value);

        bool SetDouble(int row, byte col, double value);

        bool SetString(int row, byte col, string value);

        bool SetWideStr(int row, byte col, string value);

        bool SetUniqueID(int row, byte col, UniqueID value);

        /// <summary>
        /// This overload fills an IVar through ref and returns a bool; the overload further down
        /// returns the IVar directly.
        /// </summary>
        bool GetVar(int row, byte col, ref Civilization.Core.Var.IVar result);

        // 访问记录数据
        bool GetByte(int row, byte col, ref byte bValue);

        bool GetShort(int row, byte col, ref short bValue);

        bool GetInt(int row, byte col, ref int iValue);

        bool GetInt64(int row, byte col, ref Int64 lValue);

        bool GetFloat(int row, byte col, ref float fValue);

        bool GetDouble(int row, byte col, ref double dValue);

        bool GetString(int row, byte col, ref string strResult);

        bool GetWideStr(int row, byte col, ref string strResult);

        bool GetUniqueID(int row, byte col, ref UniqueID oResult);

        /// <summary>
        /// From here the getters return the value itself with no bool, so a failed lookup can't be
        /// told from a stored value by the return alone.
        /// </summary>
        Civilization.Core.Var.IVar GetVar(int row, byte col);

        byte GetByte(int row, byte col);

        short GetShort(int row, byte col);

        int GetInt(int row, byte col);

        Int64 GetInt64(int row, byte col);

        float GetFloat(int row, byte col);

        double GetDouble(int row, byte col);

        string GetString(int row, byte col);

        string GetWideStr(int row, byte col);

        UniqueID GetUniqueID(int row, byte col);
    }
}
