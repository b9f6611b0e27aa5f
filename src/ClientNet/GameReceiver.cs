/*
 * Sits between the network and the game: every message goes through Process, which first applies
 * it to the GameClient given by SetGameClient and then hands the same store to the callback
 * registered for its code. Apply reads the values by position and dispatches by code, and table
 * messages share ApplyRecord. The helpers Scene, SceneObj, View and ViewObj turn a missing client,
 * scene, view or object into null, so such a message changes nothing. The role list, server infos
 * and heartbeat interval from the login and version messages are kept here for later queries. An
 * object or view must be created before the messages that address it, or those messages only reach
 * the callback.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using SysUtils;
using OnNetSystemEvent = Civilization.Launch.Delegate.OnNetSystemEvent;

namespace ClientNet
{
    /// <summary>
    /// Takes each message of the game server (its code a NetEventCode), brings the client's world
    /// (GameClient) up to date with it, then raises it to the callback registered for the code,
    /// with the message's own values. The values of each message, as the server writes them:
    /// <list type="bullet">
    /// <item>on_server_msg_version: rank address, chat address, chat port, heartbeat seconds.</item>
    /// <item>on_login_succeed: role count, then per role its index, name, para, system flags,
    /// deleted flag; then a server info count and the infos.</item>
    /// <item>on_entry_scene: player ident, scene ident. on_exit_scene: nothing.</item>
    /// <item>on_add_object: ident, then the object's content (GameObj). on_remove_object: ident.</item>
    /// <item>on_object_property: ident, property count, name and value per property.
    /// on_object_property_change: ident, name, value.</item>
    /// <item>on_record_add_row: ident, table, first row, row count, the rows' values.
    /// on_record_remove_row: ident, table, row. on_record_clear: ident, table.
    /// on_record_single_grid: ident, table, row, column, value. on_record_grid: ident, table,
    /// cell count, row, column and value per cell. on_record_table: ident, once all of the
    /// object's tables have come.</item>
    /// <item>on_create_view: view ident, capacity, the view's content. on_delete_view: view.
    /// on_view_property: view, property count, properties. on_view_add: view, item, the item's
    /// content. on_view_remove: view, item. on_view_object_property: view, item, property count,
    /// properties. on_view_object_property_change: view, item, name, value. on_view_change:
    /// view count, once all views have come.</item>
    /// <item>on_view_record_*: view, then as on_record_*; on_viewobj_record_*: view, item, then
    /// as on_record_*.</item>
    /// <item>on_custom: 0, custom message id, its values. on_error_code: code.</item>
    /// </list>
    /// </summary>
    public class GameReceiver : IGameReceiver
    {
        /// <summary>
        /// One role from on_login_succeed, with fields in the order they are read.
        /// </summary>
        private class RoleInfo
        {
            public int Index;
            public string Name;
            public string Para;
            public int SysFlags;
            public int Deleted;
        }

        /// <summary>
        /// One callback per code; registering again for a code replaces the earlier one.
        /// </summary>
        private readonly Dictionary<int, OnNetSystemEvent> mCallbacks = new Dictionary<int, OnNetSystemEvent>();
        private readonly List<RoleInfo> mRoles = new List<RoleInfo>();
        private readonly List<string> mServerInfos = new List<string>();
        /// <summary>
        /// Null until SetGameClient is called. While it is null, messages that touch the world
        /// change nothing, but the callbacks still run.
        /// </summary>
        private GameClient mClient;
        /// <summary>
        /// Heartbeat interval from on_server_msg_version; zero until that message arrives.
        /// </summary>
        private uint mBeatInterval;

        public void SetGameClient(GameClient client)
        {
            mClient = client;
        }

        /// <summary>
        /// A null callback is refused with false and leaves any registered one in place.
        /// </summary>
        public bool RegistCallBack(int iEventID, OnNetSystemEvent callBack)
        {
            if (callBack == null)
                return false;
            mCallbacks[iEventID] = callBack;
            return true;
        }

        public bool RemoveCallBack(int iEventID)
        {
            return mCallbacks.Remove(iEventID);
        }

        public int GetRoleCount()
        {
            return mRoles.Count;
        }

        /// <summary>
        /// The role getters index the list directly, so an index outside 0 to GetRoleCount() - 1
        /// throws ArgumentOutOfRangeException, unlike GetServerInfo.
        /// </summary>
        public int GetRoleIndex(int index)
        {
            return mRoles[index].Index;
        }

        public string GetRoleName(int index)
        {
            return mRoles[index].Name;
        }

        public string GetRolePara(int index)
        {
            return mRoles[index].Para;
        }

        public int GetRoleSysFlags(int index)
        {
            return mRoles[index].SysFlags;
        }

        public int GetRoleDeleted(int index)
        {
            return mRoles[index].Deleted;
        }

        /// <summary>
        /// An index out of range gives an empty string instead of an exception.
        /// </summary>
        public string GetServerInfo(int index)
        {
            if (index < 0 || index >= mServerInfos.Count)
                return string.Empty;
            return mServerInfos[index];
        }

        public uint GetBeatInterval()
        {
            return mBeatInterval;
        }

        /// <summary>
        /// Any exception from Apply is logged and swallowed. A malformed message can therefore
        /// leave the world partly updated, and its callback is still raised.
        /// </summary>
        public void Process(int code, VarStore args)
        {
            try
            {
                Apply(code, args);
            }
            catch (Exception e)
            {
                LogHelper.LogError("GameReceiver message ", code, " : ", e.ToString());
            }

            OnNetSystemEvent callBack;
            if (mCallbacks.TryGetValue(code, out callBack) && callBack != null)
            {
                // Position is set back to 0 before the callback, so the callback sees the store
                // from its first value whatever Apply did with it.
                args.Position = 0;
                callBack(args);
            }
        }

        private void Apply(int code, VarStore args)
        {
            // index is the read position within args. Each case advances it past the values it
            // consumes, so later reads in the case pick up where the earlier ones stopped.
            int index = 0;
            // Codes with no case here, such as on_custom and on_error_code, change no state and
            // only reach the callback.
            switch (code)
            {
                case NetEventCode.on_server_msg_version:
                    // Value 3 is the heartbeat in seconds. A negative value is clamped to 0 before
                    // the cast to uint: -5 gives 0 and 30 gives 30.
                    mBeatInterval = (uint)Math.Max(0, args.GetInt(3));
                    break;
                case NetEventCode.on_login_succeed:
                    ReadRoles(args);
                    break;
                case NetEventCode.on_entry_scene:
                    // Entering a scene drops the previous scene's objects, while the views
                    // survive.
                    if (mClient != null)
                        mClient.EntryScene(args.GetUniqueID(0), args.GetUniqueID(1));
                    break;
                case NetEventCode.on_exit_scene:
                    if (mClient != null)
                        mClient.ExitScene();
                    break;
                case NetEventCode.on_add_object:
                    {
                        GameScene scene = Scene();
                        if (scene != null)
                        {
                            // Creates or replaces the object, then reads its properties and tables
                            // from index 1 on.
                            GameSceneObj obj = scene.AddSceneObj(args.GetUniqueID(index++));
                            obj.ReadContent(args, ref index);
                        }
                    }
                    break;
                case NetEventCode.on_remove_object:
                    {
                        GameScene scene = Scene();
                        if (scene != null)
                            scene.RemoveSceneObj(args.GetUniqueID(0));
                    }
                    break;
                case NetEventCode.on_object_property:
                    {
                        // A property message for an unknown object is skipped whole.
                        GameObj obj = SceneObj(args.GetUniqueID(index++));
                        if (obj != null)
                            obj.ReadProps(args, ref index);
                    }
                    break;
                case NetEventCode.on_object_property_change:
                    // The ident is at 0, so SetProp reads the name at 1 and the value at 2.
                    SetProp(SceneObj(args.GetUniqueID(index++)), args, index);
                    break;
                case NetEventCode.on_scene_property:
                    {
                        GameScene scene = Scene();
                        if (scene != null)
                            scene.ReadProps(args, ref index);
                    }
                    break;
                case NetEventCode.on_record_add_row:
                case NetEventCode.on_record_remove_row:
                case NetEventCode.on_record_clear:
                case NetEventCode.on_record_single_grid:
                case NetEventCode.on_record_grid:
                    {
                        // Scene object table messages carry the ident at 0, so ApplyRecord starts
                        // at index 1 with the table name.
                        GameObj obj = SceneObj(args.GetUniqueID(index++));
                        ApplyRecord(code - NetEventCode.on_record_add_row, obj, args, index);
                    }
                    break;
                case NetEventCode.on_create_view:
                    if (mClient != null)
                    {
                        int view = args.GetInt(index++);
                        int capacity = args.GetInt(index++);
                        // CreateView replaces any view with the same ident. The content is read
                        // straight into the new view from index 2, after ident and capacity.
                        mClient.CreateView(view, capacity).ReadContent(args, ref index);
                    }
                    break;
                case NetEventCode.on_delete_view:
                    if (mClient != null)
                        mClient.DeleteView(args.GetInt(0));
                    break;
                case NetEventCode.on_view_property:
                    {
                        GameView view = View(args.GetInt(index++));
                        if (view != null)
                            view.ReadProps(args, ref index);
                    }
                    break;
                case NetEventCode.on_view_add:
                    {
                        GameView view = View(args.GetInt(index++));
                        if (view != null)
                            view.AddViewObj(args.GetInt(index++)).ReadContent(args, ref index);
                    }
                    break;
                case NetEventCode.on_view_remove:
                    {
                        GameView view = View(args.GetInt(0));
                        if (view != null)
                            view.RemoveViewObj(args.GetInt(1));
                    }
                    break;
                case NetEventCode.on_view_object_property:
                    {
                        GameObj obj = ViewObj(args.GetInt(0), args.GetInt(1));
                        // Set to 2 because the view and item were read by fixed position, not
                        // through index.
                        index = 2;
                        if (obj != null)
                            obj.ReadProps(args, ref index);
                    }
                    break;
                case NetEventCode.on_view_object_property_change:
                    SetProp(ViewObj(args.GetInt(0), args.GetInt(1)), args, 2);
                    break;
                case NetEventCode.on_view_record_add_row:
                case NetEventCode.on_view_record_clear:
                case NetEventCode.on_view_record_grid:
                case NetEventCode.on_view_record_remove_row:
                case NetEventCode.on_view_record_single_grid:
                    // The view ident is at 0, so the table name is at 1.
                    ApplyRecord(code - NetEventCode.on_view_record_add_row, View(args.GetInt(0)), args, 1);
                    break;
                case NetEventCode.on_viewobj_record_add_row:
                case NetEventCode.on_viewobj_record_clear:
                case NetEventCode.on_viewobj_record_grid:
                case NetEventCode.on_viewobj_record_remove_row:
                case NetEventCode.on_viewobj_record_single_grid:
                    // The view is at 0 and the item at 1, so the table name is at 2.
                    ApplyRecord(code - NetEventCode.on_viewobj_record_add_row, ViewObj(args.GetInt(0), args.GetInt(1)), args, 2);
                    break;
            }
        }

        /// <summary>
        /// Replaces both lists in full on every login message, and reads role names, paras and
        /// server infos as wide strings. Example: with a count of 1 the role takes values 1 to 5,
        /// and the info count is at 6.
        /// </summary>
        private void ReadRoles(VarStore args)
        {
            mRoles.Clear();
            mServerInfos.Clear();
            int index = 0;
            int count = args.GetInt(index++);
            for (int i = 0; i < count; i++)
            {
                RoleInfo role = new RoleInfo();
                role.Index = args.GetInt(index++);
                role.Name = args.GetWideStr(index++);
                role.Para = args.GetWideStr(index++);
                role.SysFlags = args.GetInt(index++);
                role.Deleted = args.GetInt(index++);
                mRoles.Add(role);
            }
            int infos = args.GetInt(index++);
            for (int i = 0; i < infos; i++)
            {
                mServerInfos.Add(args.GetWideStr(index++));
            }
        }

        /// <summary>
        /// op is the offset of the code from the first of its five record codes (on_record_add_row,
        /// on_view_record_add_row, on_viewobj_record_add_row): 0 add rows, 1 clear, 2 grid,
        /// 3 remove row, 4 single grid.
        /// </summary>
        private static void ApplyRecord(int op, GameObj obj, VarStore args, int index)
        {
            // A missing object, or a table name the object does not have, ends the message with no
            // change.
            if (obj == null)
                return;
            GameRecord record = obj.GetRecord(args.GetString(index++)) as GameRecord;
            if (record == null)
                return;
            switch (op)
            {
                case 0:
                    {
                        // Each new row is inserted at row + r, pushing later rows down, and then
                        // filled. Example: row 1 and 2 rows on a 3-row table insert at 1 and 2,
                        // and old rows 1 and 2 end at 3 and 4. When row lies past the end,
                        // InsertRow does nothing and SetRowValues pads with default rows up to it.
                        int row = args.GetInt(index++);
                        int rows = args.GetInt(index++);
                        // The message carries no column count here. It comes from the table as
                        // ReadContent built it, so each row takes exactly that many values.
                        int cols = record.GetColcount();
                        for (int r = 0; r < rows; r++)
                        {
                            VarStore values = VarStore.CreateVarStore();
                            values.Append(args, index, index + cols);
                            index += cols;
                            record.InsertRow(row + r);
                            record.SetRowValues(row + r, values);
                        }
                    }
                    break;
                case 1:
                    record.ClearRow();
                    break;
                case 2:
                    {
                        // Cells are written in message order. A cell outside the table is skipped
                        // by SetVar, and the next triple is still read.
                        int count = args.GetInt(index++);
                        for (int i = 0; i < count; i++)
                        {
                            int row = args.GetInt(index++);
                            int col = args.GetInt(index++);
                            record.SetVar(row, col, args.GetVar(index++));
                        }
                    }
                    break;
                case 3:
                    // DeleteRow ignores a row out of range.
                    record.DeleteRow(args.GetInt(index));
                    break;
                case 4:
                    record.SetVar(args.GetInt(index), args.GetInt(index + 1), args.GetVar(index + 2));
                    break;
            }
        }

        /// <summary>
        /// The name is at index and the value at index + 1. An unknown name is added rather than
        /// refused, while UpdateProperty drops an empty name or a null value.
        /// </summary>
        private static void SetProp(GameObj obj, VarStore args, int index)
        {
            if (obj == null)
                return;
            string name = args.GetString(index);
            obj.UpdateProperty(ref name, args.GetVar(index + 1));
        }

        private GameScene Scene()
        {
            // The casts give null for any other implementation of the interfaces, so these helpers
            // return either the concrete types built here or null.
            return mClient != null ? mClient.GetCurrentScene() as GameScene : null;
        }

        private GameObj SceneObj(UniqueID ident)
        {
            return mClient != null ? mClient.GetSceneObj(ident) as GameObj : null;
        }

        private GameView View(int view)
        {
            return mClient != null ? mClient.GetView(view) as GameView : null;
        }

        private GameObj ViewObj(int view, int item)
        {
            return mClient != null ? mClient.GetViewObj(view, item) as GameObj : null;
        }
    }
}
