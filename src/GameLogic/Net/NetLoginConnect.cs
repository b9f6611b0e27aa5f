/*
 * Runs the client's login handshake and entry into the game by binding handlers to network events
 * and reacting to them in order. The server's message-version event stores the chat and rank
 * addresses and triggers UserLogin, which logs in with a validate string or a password taken from
 * NetServerInfo.GetCurrentServer. on_login_succeed then chooses the first role, and on_add_object
 * for the player's own object runs either the first-entry setup or the reconnect setup, chosen by
 * API.Connect.Block.ConnectState. mbRecvMsgVersion and mSnailAccount carry state between these
 * handlers, while GameNetData holds the account, validate string and chat endpoint for the rest of
 * the client. An error-code event clears the validate string, stops the connection block and shows
 * a message whose buttons lead back to login outside the create scene.
 */
using System;
using SysUtils;
using Civilization.Launch;
using Civilization.Launch.Utils;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Language;
using ClientNet;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Net
{
    public class NetLoginConnect
    {
        public NetLoginConnect()
        {
        }

        /// <summary>
        /// Set only by on_server_msg_version and cleared by Destroy and Reset; UserLogin does
        /// nothing while it is false, so after a Reset no login is tried until the server sends its
        /// message version again.
        /// </summary>
        public bool mbRecvMsgVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Account of the entered role, copied from API.Role.Account on both first entry and
        /// reconnect; once set, UserLogin sends it instead of the server-info user name when
        /// logging in by validate string. Destroy and Reset leave it as it is, so it carries into
        /// the next login.
        /// </summary>
        public string mSnailAccount
        {
            get;
            private set;
        }

        public void Destroy()
        {
            mbRecvMsgVersion = false;
            UnRegistCallback();
        }

        /// <summary>
        /// Clears the version flag and rebinds every handler; unregistering first keeps the handler
        /// set the same as after a single RegistCallback.
        /// </summary>
        public void Reset()
        {
            mbRecvMsgVersion = false;
            UnRegistCallback();
            RegistCallback();
        }

        /// <summary>
        /// Each event code bound here is released in UnRegistCallback, so a handler added to one
        /// list must be added to the other as well.
        /// </summary>
        public void RegistCallback()
        {
            Helper.Net.RegistRecvCallBack(NetEventCode.on_queue, on_queue);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_charge_validstring, on_charger_validstring);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_error_code, on_error_code);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_login_succeed, on_login_succeed);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_set_encode, on_set_encode);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_server_msg_version, on_server_msg_version);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_entry_scene, on_entry_scene);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_exit_scene, on_exit_scene);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_scene_property, on_scene_property);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_add_object, on_add_object);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_msg_tracert, on_msg_tracert);
            Helper.Net.RegistRecvCallBack(NetEventCode.on_terminate, on_terminate);

            // This handler goes through the custom-message dispatcher rather than Helper.Net, so
            // it is keyed by a server custom message id instead of an event code.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_QQ_PRO, OnGamePayCallBack);
        }

        private void OnGamePayCallBack(VarStore args)
        {
            // Custom messages carry their command id at index 1, so the payload is read from index
            // 2 onward; only a flag of 1 produces a message and any other value is ignored.
            int idx = 2;
            int flag = args.GetInt(idx++);
            if (flag == 1)
            {
                string str = API.Text.GetSysString("sys_qq_sig_error");
                API.CommonUI.ShowMsgBox(str, MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
            }
        }

        public void UnRegistCallback()
        {
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_queue);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_charge_validstring);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_error_code);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_login_succeed);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_set_encode);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_server_msg_version);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_entry_scene);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_exit_scene);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_scene_property);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_add_object);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_msg_tracert);
            Helper.Net.UnRegistRecvCallBack(NetEventCode.on_terminate);

            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_QQ_PRO, OnGamePayCallBack);
        }

        /// <summary>
        /// Fires for every added object, but both paths act only when the unique id at index 0 is
        /// the player's own. A true ConnectState marks the session as a reconnect, so the
        /// reset-and-reinit path runs instead of the first-entry setup.
        /// </summary>
        private void on_add_object(VarStore varStore)
        {
            if (API.Connect.Block.ConnectState)
            {
                on_reconnect_entry_game(varStore);
            }
            else
            {
                on_normal_entry_game(varStore);
            }
        }

        private void on_normal_entry_game(VarStore varStore)
        {
            // ClientReady goes first, then API.Role.Init, whose account, name and server id are
            // copied into GameNetData before the data-collection and SDK calls further down read
            // them.
            if (Helper.Net.IsPlayer(varStore.GetUniqueID(0)))
            {
                LogHelper.LogWarning("on_normal_entry_game");
                Helper.Net.ClientReady();

                LogHelper.LogWarning("InitPlayerData");

                API.Role.Init();
                mSnailAccount = API.Role.Account;
                GameNetData.SnailAccount = mSnailAccount;
                GameNetData.RoleName = API.Role.Name;
                GameNetData.ServerId = API.Role.ServerID;
                LogHelper.LogWarning(API.StringHelper.StringBuilder("Submit Language:",Language.LanguageVersion.ToString()));
                // Push payload: an int, the language version, three more ints, then the push
                // token, or an empty string when there is no SDK login or token, so the field
                // count is the same either way.
                VarStore varstore = VarStore.CreateVarStore();
                varstore.AddInt(0);
            
                varstore.AddInt((int)Language.LanguageVersion);
                varstore.AddInt(0);
                varstore.AddInt(0);
                varstore.AddInt(0);
                if (Helper.Sdk != null && Helper.Sdk.Login != null && !string.IsNullOrEmpty(Helper.Sdk.Login.UWPPushToken))
                {
                    varstore.AddString(Helper.Sdk.Login.UWPPushToken);
                }
                else
                {
                    varstore.AddString(string.Empty);
                }

                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUSH, varstore);
                LogHelper.LogWarning("Submit Language Finished");

                LogHelper.Log("添加全局初始化数据请放在下方");

                API.DataService.OpenEntryService();
                //红点系统
                API.RedPoint.Init();

                API.Buff.Init();

                // 初始化聊天
                LogHelper.Log(" API.Chat.Init");
                API.Chat.Init();
                API.Chat.Connect();

                // 初始化SDK支付
                LogHelper.Log(" Helper.Sdk.Gamepay.Init");
                Helper.Sdk.Gamepay.Init();
                Helper.shopHelper.InitShopData();

                LogHelper.Log("进入游戏采集");
                // Fills in the identity gathered above, closes the login collection and opens the
                // enter_game one, which is closed again below after the SDK setup.
                Singleton<GameDataCollection>.Instance.DataCollect(GameNetData.ServerId, GameNetData.ServerIp, GameNetData.SnailAccount, GameNetData.RoleName);
                Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.login, true);
                Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.enter_game); //开始采集

                LogHelper.Log("T--SetUserInfoAfterLogged");
                Helper.Sdk.InitSdk.SetUserInfoAfterLogged(API.Role.AccountID.ToString(), API.Role.UniqueId);

                LogHelper.Log("T--MobileTrackCrashSetAccount");
                Helper.Sdk.Track.MobileTrackCrashSetAccount(mSnailAccount);

                LogHelper.Log("T--MobileTrackCrashSetRoleName");
                Helper.Sdk.Track.MobileTrackCrashSetRoleName(API.Role.Name);

                LogHelper.Log("T--ShowUserCentificationView");
                Helper.Sdk.Aided.ShowUserCentificationView(API.Role.AccountID.ToString(), Config.gameId);

                LogHelper.Log("T--初始化日志采集");
                Helper.Sdk.LogCollectorInit(API.Role.Name, API.Scene.CurSceneType.ToString(), mSnailAccount, Config.ErrorLogPhoneOpen, Config.mbEnableCatcher);

                Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.enter_game, true);//结束进入游戏采集

                LogHelper.Log("T--进入场景");

                // Sent only when bQQ is set: a leading int followed by openID, openKey and pfkey
                // from Helper.mQQMsgHelper.
                if (LaunchInfo.bQQ)
                {
                    VarStore varstoreQQ = VarStore.CreateVarStore();
                    varstoreQQ.AddInt(19);
                    varstoreQQ.AddString(Helper.mQQMsgHelper.openID);
                    varstoreQQ.AddString(Helper.mQQMsgHelper.openKey);
                    varstoreQQ.AddString(Helper.mQQMsgHelper.pfkey);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, varstoreQQ);
                }

                if (LaunchInfo.bUWP)
                {
                    InterOp.SendMessageToNative(4, "GetToken");
                }

                // The game is continued from here only when a province has been chosen and a main
                // city exists or the sub or extra city count is non-zero; otherwise no continue
                // message and no scene-switch event are sent.
                if (API.Role.IsAlreadyChooseProvince())
                {
                    if (API.Role.IsMainCityExist || API.Role.SubCityCount != 0 || API.Role.ExtraCityCount != 0)
                    {
                        // This store is created before the sends but filled afterwards with the
                        // value 2, and the same instance goes to both the Scene_Switch and the
                        // EnterGameSuccess events.
                        VarStore var = VarStore.CreateVarStore();
                        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CONTINUE_ON_READY, null);

                        VarStore platformVarStore = VarStore.CreateVarStore();
                        platformVarStore.AddInt(PlatformInfo.GetCurPlatform());
                        Helper.Net.SendCustom(11, platformVarStore);

                        var.AddInt(2);
                        API.Event.Send(EventDefine.Scene_Switch, var);
                        API.Event.Send(EventDefine.EnterGameSuccess, var);

                        // Both branches pass the same QueryRole callback and differ only in the
                        // account key: the numeric AccountID when bInternet is set, the Account
                        // string otherwise. The callback shows the DeactivateAccountPanel029 text
                        // only when msgcode parses to 1 and count parses above 0; any other reply
                        // is ignored.
                        if (LaunchInfo.bInternet)
                        {
                            Helper.Sdk.Aided.QueryRole(Config.gameId, API.Role.AccountID.ToString(), Config.serverId, delegate (LitJson.JsonData info)
                            {
                                string message = info["message"].ToString();
                                string msgcode = info["msgcode"].ToString();
                                if (API.StringHelper.IntParse(msgcode) == 1) //社群接口
                                {
                                    string count = info["count"].ToString();
                                    if (API.StringHelper.IntParse(count) > 0)
                                    {
                                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("DeactivateAccountPanel029"), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
                                    }
                                }
                                else
                                {
                                    // 信息获取失败
                                }
                            });
                        }
                        else
                        {

                            Helper.Sdk.Aided.QueryRole(Config.gameId, API.Role.Account, Config.serverId, delegate (LitJson.JsonData info)
                            {
                                string message = info["message"].ToString();
                                string msgcode = info["msgcode"].ToString();
                                if (API.StringHelper.IntParse(msgcode) == 1) //社群接口
                                {
                                    string count = info["count"].ToString();
                                    if (API.StringHelper.IntParse(count) > 0)
                                    {
                                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("DeactivateAccountPanel029"), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);

                                    }
                                }
                                else
                                {
                                    // 信息获取失败
                                }
                            });
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Resets received data, services, role, buff, chat and game-function state before
        /// ClientReady and the continue message are sent, then copies the fresh account data and
        /// initialises the same systems again. Unlike first entry it sends no push message and runs
        /// no data collection or SDK setup.
        /// </summary>
        private void on_reconnect_entry_game(VarStore varStore)
        {
            if (Helper.Net.IsPlayer(varStore.GetUniqueID(0)))
            {
                LogHelper.LogWarning("on_reconnect_entry_game");
                API.Recived.Reset();
                API.DataService.CloseEntryService();
                //重置所有的服务类
                API.DataService.ResetAllService();
                API.Role.Reset();
                API.Buff.Reset();
                API.Chat.Rest();
                API.GameFunc.Reset();

                Helper.Net.ClientReady();

                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CONTINUE_ON_READY, null);

                mSnailAccount = API.Role.Account;
                GameNetData.SnailAccount = mSnailAccount;
                GameNetData.RoleName = API.Role.Name;
                GameNetData.ServerId = API.Role.ServerID;
                //红点系统
                API.RedPoint.Init();
                API.GameFunc.Init();

                API.DataService.OpenEntryService();
                API.Buff.Init();
                API.Chat.Init();

                API.Chat.Connect();


                API.SceneService.ResetAllService();

            }
        }

        private void on_entry_scene(VarStore varStore)
        {
        }

        private void on_exit_scene(VarStore varStore)
        {
            LogHelper.Log("on_exit_scene");
        }

        private void on_scene_property(VarStore varStore)
        {
            LogHelper.Log("on_scene_property");
        }

        private void on_terminate(VarStore varStore)
        {

        }

        private void on_msg_tracert(VarStore varStore)
        {
            long iTime = varStore.GetInt64(0);
        }

        /// <summary>
        /// Index 0 is the global rank address, 1 the chat address and 2 the chat port. The flag
        /// must be set before UserLogin is called, because UserLogin returns at once while it is
        /// false.
        /// </summary>
        private void on_server_msg_version(VarStore varStore)
        {
            mbRecvMsgVersion = true;
            API.Rank.global_rank_addr = varStore.GetString(0);
            GameNetData.ChatAddr = varStore.GetString(1);
            GameNetData.ChatPort = varStore.GetInt(2);

            API.Connect.Block.ResetTimeIntral();
            UserLogin();
        }

        private void on_set_encode(VarStore varStore)
        {
            Helper.Net.ClientRetEncode();
        }

        /* 服务器通过此消息发送登录验证字串 */
        private void on_charger_validstring(VarStore varStore)
        {
            // UserLogin reads this value from GameNetData, and on_error_code clears it again.
            string strVstr = varStore.GetString(0);
            GameNetData.ValidateString = strVstr;
            LogHelper.LogWarning("on_charger_validstring:=============");
        }

        /// <summary>
        /// Listeners receive a cloned store rather than the handler's own. During a reconnect only
        /// the block timer is reset; otherwise the first role in the list is chosen, and with no
        /// roles a Scene_Switch event carrying 4 and 0 is sent.
        /// </summary>
        private void on_login_succeed(VarStore varStore)
        {
            Singleton<GameDataCollection>.Instance.DataCollect(GameNetData.ServerId, GameNetData.ServerIp, GameNetData.SnailAccount, GameNetData.RoleName);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.login, true);
            API.Event.Send(EventDefine.Reserved_Message_Define_21, varStore.Clone());
            if (API.Connect.Block.ConnectState)
            {
                API.Connect.Block.ResetTimeIntral();
            }
            else
            {
                if (Helper.Net.GetRoleCount() > 0)
                {
                    // 登录，请求进入场景。
                    string strRoleName = Helper.Net.GetRoleName(0);
                    LogHelper.LogWarning("on_login_succeed======" + strRoleName);
                    Helper.Net.ChooseRole(strRoleName);
                }
                else
                {
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt(4);
                    var.AddInt(0);
                    API.Event.Send(EventDefine.Scene_Switch, var);
                }
            }
        }

        /// <summary>
        /// Listeners receive a clone before the code at index 0 is read. Its text is looked up
        /// under ErrorCode followed by the number, so code 5 maps to the key ErrorCode5. Code 20116
        /// returns to login before the message box opens.
        /// </summary>
        private void on_error_code(VarStore varStore)
        {
            API.Event.Send(EventDefine.Reserved_Message_Define_22, varStore.Clone());
            int iVal = varStore.GetInt(0);
            string strErrorText = API.Text.GetSysString(API.StringHelper.StringBuilder("ErrorCode", iVal));
            API.CommonUI.CloseWaitPanel();
            if (iVal == 20116)
            {
                API.Scene.GoBackLogin();
            }
            API.CommonUI.ShowMsgBox(strErrorText, MessageBoxType.OK, SureCallBack, null, CancelCallBack, null, string.Empty, string.Empty, string.Empty, false, false);
            // With the validate string cleared, the next UserLogin falls back to the password, and
            // it returns without logging in when there is no password either.
            GameNetData.ValidateString = string.Empty;

            SetStateByErrorCode(iVal);

            // The block is stopped first and then given the code; ClickMsgCall sets its state back
            // to GS_NONE once a button is pressed.
            API.Connect.Block.StopConnect();
            API.Connect.Block.SetStateByErrorCode((EnumErrorCode)iVal);
        }

        private void CancelCallBack(VarStore var)
        {
            ClickMsgCall();
        }

        private void SureCallBack(VarStore var)
        {
            ClickMsgCall();
        }

        /// <summary>
        /// Shared by both message box buttons: outside the create scene it returns to login, in
        /// every case it closes the wait panel, and it then resets the block state to GS_NONE.
        /// </summary>
        private void ClickMsgCall()
        {
            if (API.Scene.CurSceneType != Manager.SceneManager.SceneType.CreatScene)
            {
                API.Scene.GoBackLogin();
                API.CommonUI.CloseWaitPanel();
            }
            else
            {
                API.CommonUI.CloseWaitPanel();
            }
            API.Connect.Block.SetStateByErrorCode(EnumErrorCode.GS_NONE);
        }

        private void SetStateByErrorCode(int iErrorCode)
        {
            switch ((EnumErrorCode)iErrorCode)
            {
                case EnumErrorCode.GS_KICK_ASSEMBLY_LINE:
                case EnumErrorCode.GS_ZENIT:
                case EnumErrorCode.GS_REPLACE_ERROR:
                case EnumErrorCode.GS_FIGHT_SERVER_CLOSE:
                case EnumErrorCode.GS_LOGIN_PASSWORD_ERROR:
                    break;
            }

        }

        private void on_queue(VarStore varStore)
        {
            API.CommonUI.CloseWaitPanel();
        }

        public void UserLogin()
        {
            // Runs only once the message version has arrived and the game connection reports
            // Connected; credentials come from whichever server NetServerInfo marks as current.
            if (mbRecvMsgVersion && API.Connect.ConnectGame.mConnectState == NetGameConnect.ConnectState.Connected)
            {

                NetServerInfo serverInfo = NetServerInfo.GetCurrentServer();
                string userName = serverInfo.strUserName;
                string userPassword = serverInfo.strPassword;

                if (string.IsNullOrEmpty(userName))
                {
                    LogHelper.LogWarning("UserLogin  mstrUser : ", userName);
                    return;
                }

                string strValidateString = GameNetData.ValidateString;
                // A login needs either a validate string or a password, so with neither there is
                // nothing to send.
                if (string.IsNullOrEmpty(strValidateString) && string.IsNullOrEmpty(userPassword))
                {
                    // 本地"密码"与"ValidateString"字段均为空，
                    LogHelper.LogWarning("UserLogin  strValidateString : ", strValidateString, " mstrPsd : ", Civilization.Lanuch.Utils.LaunchUtils.GetStringMd5(userPassword));
                    return;
                }

                // Falls back to a fixed device id when Config.strDeviceCid is empty, so every
                // login call below receives a non-empty cid.
                string cid = Config.strDeviceCid;
                if (string.IsNullOrEmpty(cid))
                {
                    cid = "1234455677";
                }
                bool bLogin = false;

                string roleName = API.Role.Name;

                LogHelper.LogWarning("UserLogin Block userName : ", userName, " mSnailAccount : ", mSnailAccount, "ConnectState : ", API.Connect.Block.ConnectState, " LoginByValidateString : ", LoginByValidateString(strValidateString), " roleName : ", roleName);

                // When not reconnecting, a usable validate string logs in by string with
                // mSnailAccount, or with the server-info user name while no account is known yet;
                // otherwise a password login is sent.
                if (!API.Connect.Block.ConnectState)
                {
                    if (LoginByValidateString(strValidateString))
                    {
                        if (string.IsNullOrEmpty(mSnailAccount))
                        {
                            bLogin = Helper.Net.LoginByString(userName, strValidateString, cid);
                        }
                        else
                        {
                            bLogin = Helper.Net.LoginByString(mSnailAccount, strValidateString, cid);
                        }
                    }
                    else
                    {
                        bLogin = Helper.Net.Login(userName, userPassword, cid);
                    }

                }
                else
                {
                    // When reconnecting, LoginReconnect also needs a current role name; without
                    // one, or without a usable validate string, a plain password login is sent
                    // instead.
                    if (LoginByValidateString(strValidateString) && !string.IsNullOrEmpty(roleName))
                    {
                        if (string.IsNullOrEmpty(mSnailAccount))
                        {
                            bLogin = Helper.Net.LoginReconnect(userName, userPassword, strValidateString, cid, false, roleName, GetLastRoleInfo());
                        }
                        else
                        {
                            bLogin = Helper.Net.LoginReconnect(mSnailAccount, userPassword, strValidateString, cid, false, roleName, GetLastRoleInfo());
                        }
                    }
                    else
                    {
                        bLogin = Helper.Net.Login(userName, userPassword, cid);
                    }
                }
            }
        }
        /// <summary>
        /// Always returns an empty string, so LoginReconnect receives no last-role information.
        /// </summary>
        private string GetLastRoleInfo()
        {
            return string.Empty;
        }
        /// <summary>
        /// With a colon, only the second colon-separated part counts: "a:b" gives true and "a:"
        /// gives false. Without a colon, any non-empty string gives true.
        /// </summary>
        private bool LoginByValidateString(string strValidate)
        {
            if (strValidate.Contains(":"))
            {
                string[] roleStrValidate = strValidate.Split(':');
                if (roleStrValidate.Length < 2)
                {
                    return false;
                }
                return !string.IsNullOrEmpty(roleStrValidate[1]);
            }
            return !string.IsNullOrEmpty(strValidate);
        }


    }
}
