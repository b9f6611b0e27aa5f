/*
 * Keeps the player's login choices: account name, password, and which server to connect to, with
 * its IP, port, style and state. A per-account, most-recent-first list of server IDs and their
 * names is kept too. LoadCookieInfo restores the account from PlayerPrefs and the ID list from
 * device storage. It then picks a server. It prefers the first remembered ID found in
 * ServerStateManager's list, and otherwise falls back to a recommended or highest-numbered server.
 * ChangeAccount, InsertLastLoginSvrId and SetChooseServerInfo change the selection while the game
 * runs. SaveAccountInfoByCookie writes everything back under the same keys that loading reads.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Reached only through Instance, since the constructor is private.
    /// </summary>
    public class LoginDataManager
    {
        public ServerStyle		_newSvrStyle;
        public ServerState		_svrState;

        public string			strLastLoginSvrName { get; private set; }
        public string			strCurrentSvrIP { get; private set; }		
        public string			strCurrentSvrID { get; private set; }		
        public int				SvrPort { get; private set; }			
        public string			strCurrentUserName { get; private set; }
        public string			strCurrentPassword { get; private set; }		
        /// <summary>
        /// Ordered most recent first, because InsertLastLoginSvrId puts each new ID at index 0. It
        /// is created on demand by LastSvrIDList, so code should use the property rather than this
        /// field.
        /// </summary>
        private List<string>	_LastSvrIDList;
        private Dictionary<string, string> _LastSvrIDDic; //serverID serverName

        /// <summary>
        /// Used as a prefix: the name stored for a server is kept under this key followed by the
        /// server ID.
        /// </summary>
        public const string KeyLastServer = "LastServer";
        /// <summary>
        /// Combined after the user name to form the key for that account's comma-separated server
        /// ID list.
        /// </summary>
        public const string KeyLastServerID = "LastServerID";
        public const string KeyServerIP = "ServerIP";
        public const string KeyUserName = "UserName";
        public const string KeyPassword = "Password";
        public const string IsAgreeUserContractStr = "IsAgreeUserContractStr";

        private static LoginDataManager _instance = null;
        private LoginDataManager(){}

        public ServerStyle newSvrStyle
        {
            get { return _newSvrStyle; }
            private set { this._newSvrStyle = value; }
        }

        public ServerState svrState
        {
            get { return _svrState; }
            set { _svrState = value; }
        }

        /// <summary>
        /// Never returns null: a fresh empty list replaces a missing one, including after Clear has
        /// set the field to null.
        /// </summary>
        public System.Collections.Generic.List<string> LastSvrIDList
        {
            get
            {
                return this._LastSvrIDList ?? (this._LastSvrIDList = new List<string>());
            }
        }

        public Dictionary<string, string> LastSvrIDDic
        {
            get
            {
                return this._LastSvrIDDic ?? (this._LastSvrIDDic = new Dictionary<string, string>());
            }
        }
        /// <summary>
        /// Created on first access and then shared by every caller.
        /// </summary>
        public static LoginDataManager Instance
        {
            get { return _instance ?? (_instance = new LoginDataManager()); }
        }

        ~LoginDataManager()
        {
            Clear();
        }

        /// <summary>
        /// Resets the selection and the account fields to empty or zero and drops the ID list.
        /// _LastSvrIDDic is left as it is, so cached server names stay in it.
        /// </summary>
        public void Clear()
        {
            if (null != _LastSvrIDList)
            {
                _LastSvrIDList.Clear();
                _LastSvrIDList = null;				
            }
            strLastLoginSvrName = string.Empty;
            strCurrentSvrIP = string.Empty;
            strCurrentSvrID = string.Empty;
            SvrPort = 0;
            strCurrentUserName = string.Empty;
            strCurrentPassword = string.Empty;
        }

        //========================================COOKIE=================================================================
        public void LoadCookieInfo()
        {
            // Falls back only when no remembered server could be matched. If the server list is
            // empty, the fields stay as LoadCookie left them.
            if (!LoadCookie())
            {
                if (ServerStateManager.GetInstance().serverList.Count < 1)
                {
                    return;
                }

                // Recommended servers win: the one with the highest No is taken, and on a tie the
                // later one in iteration order wins. Until a recommended server is met, the
                // highest-numbered server seen so far is held. For example, servers with No 3, No
                // 5 (recommended) and No 7 give No 5. If none were recommended, No 7 would be
                // chosen.
                int maxLevel = -1;
                int maxNo = -1;
                bool isFindRecommend = false;
                foreach (var serverInfo in ServerStateManager.GetInstance().serverList)
                {
                    var server = serverInfo.Value;
                    if (server.Recommend == ServerStyle.Recommend && maxLevel <= serverInfo.Value.No)
                    {
                        maxLevel = serverInfo.Value.No;
                        isFindRecommend = true;
                        strLastLoginSvrName = server.Name;
                        strCurrentSvrIP = server.IP;
                        strCurrentSvrID = server.ID;
                        SvrPort = server.Port;
                        newSvrStyle = server.NewService;
                        svrState = server.State;
                    }
                    if (!isFindRecommend && maxNo <= serverInfo.Value.No)
                    {
                        maxNo = serverInfo.Value.No;
                        strLastLoginSvrName = server.Name;
                        strCurrentSvrIP = server.IP;
                        strCurrentSvrID = server.ID;
                        SvrPort = server.Port;
                        newSvrStyle = server.NewService;
                        svrState = server.State;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes only the state of the currently chosen server, matched by ID. If several
        /// entries share that ID, the last one wins, and null entries are skipped.
        /// </summary>
        public void UpdateServerState()
        {
            if (ServerStateManager.GetInstance().serverList.Count < 1)
            {
                return;
            }

            foreach (var serverInfo in ServerStateManager.GetInstance().serverList)
            {
                ServerInfo server = serverInfo.Value;
                if (server != null && strCurrentSvrID == server.ID)
                {
                    svrState = server.State;
                }
            }
        }

        bool LoadCookie()
        {
            // Clear runs first, so a failed load never leaves the previous server selected.
            Clear();

            // If nothing is saved, the fields get the localized UI hint texts, not empty strings.
            strCurrentUserName = PlayerPrefs.GetString(KeyUserName, API.Text.GetUIString("pleaseinputname"));
            strCurrentPassword = PlayerPrefs.GetString(KeyPassword, API.Text.GetUIString("pleaseinputpsw"));
            //devices
            LoadLastLoginSvrId();
            if (LastSvrIDList.Count == 0)
            {
                return false;
            }

            // The stored IP survives only if no remembered server matches below. In that case the
            // method returns false and LoadCookieInfo chooses again.
            strCurrentSvrIP = Helper.Sdk.Aided.GetDataFromDevice(KeyServerIP, string.Empty);

            if (ServerStateManager.GetInstance().serverList.Count > 0)
            {
                // Walks the IDs in most-recent-first order and returns on the first one that
                // exists in the live server list. A server also counts only if its stored name
                // matches the live name, or no name was stored.
                for (int i = 0; i < LastSvrIDList.Count; i++)
                {
                    foreach (var serverInfo in ServerStateManager.GetInstance().serverList)
                    {
                        ServerInfo server = serverInfo.Value;
                        if (LastSvrIDList[i].Equals(server.ID))
                        {
                            string name = Helper.Sdk.Aided.GetDataFromDevice(API.StringHelper.StringBuilder(KeyLastServer, LastSvrIDList[i]), string.Empty);
                            if (server.Name == name || string.IsNullOrEmpty(name))
                            {
                                strCurrentSvrIP = server.IP;
                                SvrPort = server.Port;
                                strCurrentSvrID = server.ID;
                                strLastLoginSvrName = server.Name;
                                newSvrStyle = server.NewService;
                                svrState = server.State;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        void LoadLastLoginSvrId()
        {
            if (null == LastSvrIDList)
            {
                return;
            }

            LastSvrIDList.Clear();
            // Reads a string such as "a,b,c" and splits it on commas into the list. Each ID is
            // taken as it is, so an empty string between two commas becomes an empty ID.
            string totalSvrStr = Helper.Sdk.Aided.GetDataFromDevice(API.StringHelper.StringBuilder(strCurrentUserName,KeyLastServerID), string.Empty);
            if (string.IsNullOrEmpty(totalSvrStr))
            {
                return;
            }
          
            string[] idItems = totalSvrStr.Split(',');           
            LastSvrIDList.AddRange(idItems);

            for (int i = 0; i < LastSvrIDList.Count; i++)
            {                   
                // The name stored for each ID updates or adds its entry in LastSvrIDDic. Entries
                // for IDs with no stored name are left unchanged.
                string name = Helper.Sdk.Aided.GetDataFromDevice(API.StringHelper.StringBuilder(KeyLastServer, LastSvrIDList[i]), string.Empty);
                if (!string.IsNullOrEmpty(name))
                {
                    if (LastSvrIDDic.ContainsKey(LastSvrIDList[i]))
                    {
                        LastSvrIDDic[LastSvrIDList[i]] = name;
                    }
                    else
                    {
                        LastSvrIDDic.Add(LastSvrIDList[i], name);
                    }
                }                   
            }
        }
        //如果是不同的账号，那么上一个登录服务器id也随之改变       
        public void ChangeAccount(string userName, string password)
        {            
            // When both values match, nothing changes. An empty argument keeps the old value. Even
            // a password-only change reloads the ID list, which is keyed by user name.
            if (strCurrentUserName == userName && strCurrentPassword == password)
            {
                return;
            }

            if (!string.IsNullOrEmpty(userName))
            {
                strCurrentUserName = userName;
            }          
            if(!string.IsNullOrEmpty(password))
            {
                strCurrentPassword = password;
            }
            LoadLastLoginSvrId();
        }

        public void SetChooseServerInfo(VarStore store)
        {
            // Values are read by position in a fixed order: name (wide string), IP, ID, port,
            // style and state. The writer of the store must use the same order. An empty or null
            // store leaves the current selection as it is.
            if (store == null || store.GetCount() < 1)
            {
                return;
            }

            int index = 0;
            LoginDataManager.Instance.strLastLoginSvrName = store.GetWideStr(index++);
            LoginDataManager.Instance.strCurrentSvrIP = store.GetString(index++);
            LoginDataManager.Instance.strCurrentSvrID = store.GetString(index++);
            LoginDataManager.Instance.SvrPort = store.GetInt(index++);
            LoginDataManager.Instance.newSvrStyle = (ServerStyle)store.GetInt(index++);
            LoginDataManager.Instance.svrState = (ServerState)store.GetInt(index++);
        }

        public void InsertLastLoginSvrId(string id, string name)
        {
            if (null == LastSvrIDList)
            {
                return;
            }

            // Removing before inserting keeps each ID once and moves it to the front. For example,
            // [b, a] with a inserted becomes [a, b].
            if (LastSvrIDList.Contains(id))
            {
                LastSvrIDList.Remove(id);
            }

             LastSvrIDList.Insert(0, id);

             if (LastSvrIDDic.ContainsKey(id))
             {
                 LastSvrIDDic[id] = name;
             }
             else
             {
                 LastSvrIDDic.Add(id, name);                
             }
        }
        //==========================UserContract======================================
        public bool IsAgreeUserContract
        {
            get
            {
                // Internet, QQ and Steam launches always count as agreed. Otherwise only the
                // stored value "1" counts. The setter still saves the value in every case.
                if (LaunchInfo.bInternet)
                {
                    return true;
                }
                else if (LaunchInfo.bQQ || LaunchInfo.bSteam)
                {
                    return true;                  
                }
                string isAgree = PlayerPrefs.GetString(LoginDataManager.IsAgreeUserContractStr);
                if (isAgree == "1")
                {
                    return true;
                }
                else
                    return false;
            }
            set
            {
                PlayerPrefs.SetString(LoginDataManager.IsAgreeUserContractStr, value ? "1" : "0");
            }
        }

        //============================存档然后删除已登录的server==============================
        public void SaveAccountInfoByCookie()
        {
            PlayerPrefs.SetString(KeyUserName, strCurrentUserName);
            PlayerPrefs.SetString(KeyPassword, strCurrentPassword);
            Helper.Sdk.Aided.SaveDataToDevice(KeyServerIP, strCurrentSvrIP, true);       
      
            string totalSvrs = string.Empty;
            
            // Joins the IDs with a comma after every one except the last, so [a, b, c] is saved as
            // "a,b,c", which LoadLastLoginSvrId splits back. Names are saved only for IDs that
            // have an entry in LastSvrIDDic.
            for (int i = 0; i < LastSvrIDList.Count; i++)
            {
                if (i == (LastSvrIDList.Count - 1))
                {
                    totalSvrs = API.StringHelper.StringBuilder(totalSvrs, LastSvrIDList[i]);
                }
                else
                {
                    totalSvrs = API.StringHelper.StringBuilder(totalSvrs, LastSvrIDList[i], ',');
                }

                if (LastSvrIDDic.ContainsKey(LastSvrIDList[i]))
                {
                    Helper.Sdk.Aided.SaveDataToDevice(API.StringHelper.StringBuilder(KeyLastServer, LastSvrIDList[i]), LastSvrIDDic[LastSvrIDList[i]], true);
                }
            }

            Helper.Sdk.Aided.SaveDataToDevice(API.StringHelper.StringBuilder(strCurrentUserName, KeyLastServerID), totalSvrs, true);

            // After the per-account list is saved, the value under the bare KeyLastServerID key is
            // overwritten with an empty string.
            Helper.Sdk.Aided.SaveDataToDevice(KeyLastServerID, string.Empty, true);
        }
    }
}
