/*
 * Routes server custom messages to handler lists kept per command and owns the table and
 * virtual-object systems that services subscribe to. Init binds OnRecivedHandler to the on_custom
 * network event; it reads the command id at index 1 and calls every handler registered for that id
 * through RegistCustomCallback. Services register table callbacks and look up virtual objects
 * through wrappers that forward to the two systems. Reset rebuilds the table and virtual-object
 * state but keeps the custom handlers, while Clear also drops the handlers and the on_custom
 * binding; Clear, Reset and Destroy expect Init to have run.
 */
using System;
using System.Collections.Generic;
using ClientNet.VirtualObejct;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using ClientNet;

namespace Civilization.GameLogic.Net
{
    public class NetReciveManager
    {
        /// <summary>
        /// Client custom message ids under the names some services send them by.
        /// </summary>
        public static class CLIENT_MSG
        {
            public const int CS_INNER_CITY_BUILD_SPEED_UP = ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING;
            public const int CS_GUILD_MSG = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD;
        }

        /// <summary>
        /// Server custom message ids under the names some services register for them.
        /// </summary>
        public static class SC_MSG
        {
            public const int SC_INNER_CITY_BUILD_SPEED_UP = ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING;
            public const int SC_GUILD_BUY_PASS_MSG = ServerMsgDefine.SERVER_CUSTOMMSG_GUILD;
        }

        /// <summary>
        /// Maps a custom command id to its handlers; a key is removed when its last handler is
        /// unregistered, so a key that is present has at least one handler unless it was emptied
        /// some other way.
        /// </summary>
        private Dictionary<int, List<OnCustom>> mCustoms = new Dictionary<int, List<OnCustom>>();
        private TableSystem mTable;
        private VirtualObjectSystem mVirtualObj;

        public NetReciveManager()
        {
        }

        public void Init()
        {
            Helper.Net.RegistRecvCallBack(NetEventCode.on_custom, OnRecivedHandler);
            mTable = new TableSystem();
            mTable.RegistCallback(this);
            // The virtual-object system is initialised before it registers this manager, the same
            // order Reset repeats.
            mVirtualObj = new VirtualObjectSystem();
            mVirtualObj.Init();
            mVirtualObj.RegistCallback(this);
        }

        public void Destroy()
        {
            Clear();
            mCustoms = null;
            mTable = null;
            mVirtualObj = null;
        }

        public void Clear()
        {
            mTable.UnRegistCallback(this);
            mVirtualObj.UnRegistCallback(this);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_custom);
            mCustoms.Clear();
            mTable.Clear();
            mVirtualObj.Destroy();
        }

        /// <summary>
        /// Unlike Clear, this keeps mCustoms and the on_custom binding, so custom handlers survive;
        /// the virtual-object system is destroyed and initialised again in place rather than
        /// replaced.
        /// </summary>
        public void Reset()
        {
            mTable.UnRegistCallback(this);
            mTable.Clear();
            mTable.RegistCallback(this);

            mVirtualObj.UnRegistCallback(this);
            mVirtualObj.Destroy();
            mVirtualObj.Init();
            mVirtualObj.RegistCallback(this);
        }

        /// <summary>
        /// The virtual-object wrappers check for null, so after Destroy they return null or false
        /// or do nothing; AddTable and RemoveTable have no such check and need Init to have run.
        /// </summary>
        public VirtualObject FindVirtualObject(string objUID)
        {
            if (mVirtualObj != null)
            {
                return mVirtualObj.FindVirtualObject(objUID);
            }
            return null;
        }
        public bool CreateVirtualObject(string objUID, VirtualObjectSystem.OnCreateCallBack CallBack = null)
        {
            if (mVirtualObj != null)
            {
                return mVirtualObj.CreateVirtualObject(objUID, CallBack);
            }
            return false;
        }

        public void ClearVirtualObject(string Cityuid)
        {
            if (mVirtualObj != null)
            {
                mVirtualObj.ClearVirtualObject(Cityuid);
            }
        }
        public bool FreshVirualObject(string objUID)
        {
            if (mVirtualObj != null)
            {
                return mVirtualObj.FreshVirualObject(objUID);
            }
            return false;
        }
        public void AddTable(string strTableName, int nClos)
        {
            mTable.AppendTables(strTableName, nClos);
        }

        public void RemoveTable(string strTableName)
        {
            mTable.RemoveTables(strTableName);
        }

        public delegate void OnCustom(VarStore args);

        private void OnRecivedHandler(VarStore args)
        {
            // The command id sits at index 1, and handlers receive the full store, so their own
            // fields start after it.
            int iCustomCmd = args.GetInt(1);
            if (null != mCustoms && mCustoms.ContainsKey(iCustomCmd))
            {
                List<OnCustom> list = mCustoms[iCustomCmd];
                if (null != list)
                {
                    TimeWatchTools.Instance.Begin();
                    // Iterating a copy means a handler that registers or unregisters during
                    // dispatch cannot change the list being walked. Each call has its own try, so
                    // a failing handler is logged and the rest still run, and the whole batch is
                    // timed under the command id.
                    list = new List<OnCustom>(list);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (null != list[i])
                        {
                            try
                            {
                                list[i](args);
                            }
                            catch (Exception e)
                            {
                                LogHelper.LogError("iCustomCmd = ",iCustomCmd.ToString()," Exception = ",e.ToString());
                            }
                        }
                    }
                    TimeWatchTools.Instance.End(iCustomCmd);
                }
            }
            else
            {
                if (iCustomCmd == ServerMsgDefine.SERVER_CUSTOMMSG_WORLD_TREND)
                {
                    LogHelper.Log("WorldTrendDataService not found callback");
                }
                LogHelper.LogWarning("NetReciveManager::OnRecivedHandler messageId = ", iCustomCmd,
                    " not found callback.");
            }
        }


        public void RegistVirtualTableCallback(string tableName, ITable table)
        {
            if (mTable != null)
            {
                mTable.RegistTableCallback(tableName, table);
            }
            else
            {
                LogHelper.LogWarning("NetReciveManager::RegistTableCallback mTable is null !");
            }
        }

        public void UnRegistVirtualTableCallback(string tableName, ITable table)
        {
            if (mTable != null)
            {
                mTable.UnRegistTableCallback(tableName, table);
            }
            else
            {
                LogHelper.LogWarning("NetReciveManager::UnRegistTableCallback mTable is null !");
            }
        }

        public void RegistCustomCallback(int iCustomCmd, OnCustom fnCallback)
        {
            // A handler already in the list is not added again, so repeated registration never
            // causes duplicate calls; delegate equality compares both target and method.
            if (mCustoms.ContainsKey(iCustomCmd))
            {
                if (!mCustoms[iCustomCmd].Contains(fnCallback))
                {
                    mCustoms[iCustomCmd].Add(fnCallback);
                }
            }
            else
            {
                mCustoms[iCustomCmd] = new List<OnCustom>();
                mCustoms[iCustomCmd].Add(fnCallback);
            }
        }

        public bool ContainsCustomCallBack(int iCustomCmd)
        {
            if (mCustoms.ContainsKey(iCustomCmd))
            {
                return mCustoms[iCustomCmd].Count > 0;
            }
            return false;
        }

        public void UnRegistCustomCallback(int iCustomCmd, OnCustom fnCallback)
        {
            // Removing an unknown command or handler does nothing; removing the last handler drops
            // the key, after which ContainsCustomCallBack returns false.
            if (mCustoms.ContainsKey(iCustomCmd))
            {
                if (mCustoms[iCustomCmd].Contains(fnCallback))
                {
                    mCustoms[iCustomCmd].Remove(fnCallback);
                    if (mCustoms[iCustomCmd].Count == 0)
                    {
                        mCustoms.Remove(iCustomCmd);
                    }
                }
            }
        }
    }
}
