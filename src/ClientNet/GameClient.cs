/*
 * Declares the client-side contracts for reading game state. IGameClient reaches the current
 * scene, the current player, scene objects by UniqueID and views by int id. IGameObj exposes named
 * properties and named tables ("records") of one object. Its typed queries report success as a
 * bool and write the value into a ref argument. ICustomHandler takes one message held in a
 * VarStore and answers with a bool.
 */
using System;
using SysUtils;
using intptr = System.IntPtr;

namespace ClientNet
{
    // 自定义消息处理
    public interface ICustomHandler
    {
        /// <summary>
        /// The whole message arrives as a single VarStore, and the caller gets back only a bool.
        /// </summary>
        bool Process(Civilization.Core.Var.VarStore msg);
    }

    // 客户端
    public interface IGameClient
    {
        // 当前场景
        IGameScene GetCurrentScene();

        // 当前玩家
        IGameSceneObj GetCurrentPlayer();

        /// <summary>
        /// Takes the same UniqueID type as GetSceneObj, so an id taken from the scene can be tested
        /// directly.
        /// </summary>
        bool IsPlayer(UniqueID ident);

        // 场景内物件
        IGameSceneObj GetSceneObj(UniqueID ident);

        // 观察对象
        IGameView GetView(int view_ident);

        /// <summary>
        /// Views are keyed by an int view id and their items by a second int, unlike scene objects,
        /// which use UniqueID.
        /// </summary>
        IGameViewObj GetViewObj(int view_ident, int item_ident);

        int GetViewCount();

        /// <summary>
        /// Both VarStores are passed by ref, so the callee can write into or replace the caller's
        /// variables; args carries the request and result receives the list.
        /// </summary>
        void GetViewList(ref Civilization.Core.Var.VarStore args, ref Civilization.Core.Var.VarStore result);

        bool ClearAll();
    }

    // 客户端游戏对象
    public interface IGameObj
    {
        // 属性存取
        IGameRecord GetRecord(string name);

        /// <summary>
        /// name is passed by ref, so the callee may change the caller's string variable; the value
        /// comes as an IVar, the untyped form also taken by FindRecordRow.
        /// </summary>
        bool UpdateProperty(ref string name, Civilization.Core.Var.IVar val);

        // 表格查询
        int GetRecordCols(string name);

        // 行数
        int GetRecordRows(string name);

        /// <summary>
        /// Returns only a bool, while GetRecord returns the table itself, so this tests for a table
        /// by name without fetching it.
        /// </summary>
        bool FindRecord(string name);

        // 属性类型
        int GetPropType(string name);

        // 属性类型
        bool FindProp(string name);

        // 属性类型
        byte GetRecordColType(string name, byte col);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordRow(string name, byte col, Civilization.Core.Var.IVar key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordByteRow(string name, byte key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordShortRow(string name, short key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordIntRow(string name, Int32 key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordInt64Row(string name, Int64 key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordFloatRow(string name, float key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordDoubleRow(string name, double key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordStringRow(string name, string key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordWideStrRow(string name, string key);

        // 列表操作
        Civilization.Core.Var.VarStore FindRecordUniqueIDRow(string name, UniqueID key);

        /// <summary>
        /// A cell is addressed by table name, an Int32 row and a byte column, so only column
        /// indexes 0 to 255 can be reached; the bool reports the query and the value lands in the
        /// ref argument.
        /// </summary>
        bool QueryRecordByte(string name, Int32 row, byte col, ref byte bResult);

        bool QueryRecordShort(string name, Int32 row, byte col, ref Int16 bResult);

        bool QueryRecordInt(string name, Int32 row, byte col, ref Int32 iResult);

        bool QueryRecordInt64(string name, Int32 row, byte col, ref Int64 lResult);

        bool QueryRecordFloat(string name, Int32 row, byte col, ref float fResult);

        bool QueryRecordDouble(string name, Int32 row, byte col, ref double dResult);

        bool QueryRecordString(string name, Int32 row, byte col, ref string strResult);

        bool QueryRecordStringW(string name, Int32 row, byte col, ref string strResult);

        bool QueryRecordUniqueID(string name, Int32 row, byte col, ref UniqueID oResult);

        // 属性获取
        bool QueryPropBool(string strPropName, ref bool bResult);

        /// <summary>
        /// Property queries follow the same pattern by property name. Unlike the record queries
        /// they have a bool variant but no byte or short one.
        /// </summary>
        bool QueryPropInt(string strPropName, ref Int32 iResult);

        bool QueryPropInt64(string strPropName, ref Int64 iResult);

        bool QueryPropFloat(string strPropName, ref float fResult);

        bool QueryPropDouble(string strPropName, ref double dResult);

        bool QueryPropString(string strPropName, ref string strResult);

        bool QueryPropStringW(string strPropName, ref string strResult);

        bool QueryPropUniqueID(string strPropName, ref UniqueID oResult);

        // 对象ID设置和获取
        UniqueID GetIdent();

        void SetIdent(UniqueID value);

        /// <summary>
        /// An object carries two separate UniqueIDs, Ident and ObjId, each with its own getter and
        /// setter; nothing here keeps them equal.
        /// </summary>
        UniqueID GetObjId();

        void SetObjId(UniqueID id);

        // 添加一张表格
        bool AddRecord2Set(string name, ref IGameRecord record);
    }
}
