/*
 * Drives the client login screen: it shows the login panel, routes its buttons, and runs a chain
 * of checks on an enter-game click before the panel is told to enter the game. The chain is a
 * forced-update prompt, then the user-contract check, then saving the chosen server and account.
 * On Windows with the anti-addiction switch on, two web requests follow (GetAid, then GetText with
 * the returned aid), and their answer picks a message box or EnterGame. EnterGame checks for a
 * resource update, a new client version and a library update before calling SureEnterGame. A
 * pause-change event starts a timer that polls the server-state manager and refreshes the panel
 * once its data is ready.
 */
namespace Civilization.GameLogic.Service
{
    using System;
    using Core.Event;
    using Core.Helpers;
    using Core.Var;
    using GameLogic.Delegate;
    using GameLogic.Event;
    using GameLogic.UI;
    using GameLogic.Utils;
    using Launch;
    using Launch.Delegate;
    using Launch.Event;
    using Launch.Helpers;
    using Launch.Utils;
    using Lanuch;
    using Lanuch.Utils;
    using LitJson;
    using Net;
    using System.Collections;
    using System.Net.NetworkInformation;
    using System.Text;
    using UnityEngine;
    using UnityEngine.Networking;
    using System.Collections.Generic;
    using Core.Net;
    /// <summary>
    /// 客户端登录界面系统
    /// </summary>
    public class LoginPanelService : BaseService
    {
        /// <summary>
        /// Created in Start, only hidden by Stop, and released in Destroy; the library-check
        /// callback tests it for null before using it.
        /// </summary>
        private LoginPanel panel;
        /// <summary>
        /// Timer key shared by OnApplicationHandler, OnStateServerRefreshHandler and Stop, so all
        /// three refer to the same polling timer.
        /// </summary>
        private const string STATE_SERVER_REFRESH_KEY = "StateServerRefreshKey";
        /// <summary>
        /// Set while a new-version check is running, so repeated clicks do not start a second one.
        /// The check's callback writes its result back here, so after a check that reports a new
        /// version it stays true and later EnterGame calls skip the version check.
        /// </summary>
        private bool isChecking;
        public LoginPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                panel = Helper.GUI.ShowPanelLow<LoginPanel>(varStore);
                panel.AddEventListener(LoginPanel.OnClickSysSetting, OnSystemClick);
                panel.AddEventListener(LoginPanel.OnClickNotice, ClickNotice);
                panel.AddEventListener(LoginPanel.OnClientEnterGame, OnClickEnterGame);

                API.Event.Add(EventDefine.ApplicationPause_Change, OnApplicationHandler);
                if (!string.IsNullOrEmpty(Config.strShowAppAdUrl))
                {
                    Helper.Sdk.Aided.ShowAdWebView(Config.strShowAppAdUrl);
                }
              
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first interface whose physical address text is non-empty, unless an
        /// interface described as en0 is reached before any such one; then en0's address is taken
        /// even if it is empty. Each description is logged on the way. With no interfaces the
        /// result is an empty string, and if none has an address it is the empty text of the last
        /// one.
        /// </summary>
        static string GetMacAddress()
        {
            string physicalAddress = string.Empty;
            NetworkInterface[] network = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var item in network)
            {
                LogHelper.Log(item.Description);
                if (item.Description == "en0")
                {
                    physicalAddress = item.GetPhysicalAddress().ToString();
                    break;
                }
                physicalAddress = item.GetPhysicalAddress().ToString();
                if (physicalAddress != string.Empty)
                {
                    break;
                }
            }
            return physicalAddress;
        }

        /// <summary>
        /// Logs in to the passport service to obtain an aid and passes it to GetText. A network
        /// error, an HTTP error, an empty JSON object or a msgcode other than 1 ends the chain
        /// here, so EnterGame is not reached from this path.
        /// </summary>
        IEnumerator GetAid()
        {
            //登录生成
            string account = API.Tools.enCode(Encoding.GetEncoding("GBK").GetBytes(LoginDataManager.Instance.strCurrentUserName));
            // The account name and the MAC-based uuid are GBK-encoded and passed through enCode;
            // the password is sent only as its MD5 hash.
            string pwd = LaunchUtils.GetStringMd5(LoginDataManager.Instance.strCurrentPassword);
            string uuid = API.Tools.enCode(Encoding.GetEncoding("GBK").GetBytes(GetMacAddress()));
            string gameid = Config.gameId;
            string returnType = "json";
            // The verify string is the MD5 of the access fields, account, pwd, uuid, game id and
            // return type joined in this order, with the access key appended; the query below
            // carries the same values.
            string sVerifyStr = LaunchUtils.GetStringMd5(API.StringHelper.StringBuilder(Config.accessId, Config.accessPassword, Config.accessType, account, pwd, uuid, gameid, returnType, Config.accessKey));

            var url = API.StringHelper.StringBuilder(
                Config.passportUrl, "/passport/generalLogin.do",
                "?accessId=", Config.accessId,
                "&accessPasswd=", Config.accessPassword,
                "&accessType=", Config.accessType,
                "&account=", account,
                "&pwd=", pwd,
                "&uuid=", uuid,
                "&gameId=", gameid,
                "&returnType=", returnType,
                "&sVerifyStr=", sVerifyStr,
                "&extendValue=", "PC",
                "&version=", "2"
                );
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                LogHelper.Log(www.error);
            }
            else
            {
                LogHelper.Log(www.downloadHandler.text);
                var json = JsonMapper.ToObject(www.downloadHandler.text);
                // A msgcode of 1 continues with the aid on the shared update-frame coroutine
                // runner; any other code shows the server's message text.
                if (json.Count > 0)
                {
                    if (json["msgcode"].ToString() == "1")
                    {
                        var aidStr = json["aid"].ToString();
                        API.UpdateFrame.StartCoroutine(GetText(aidStr));
                    }
                    else
                    {
                        var msg = json["message"].ToString();
                        API.CommonUI.ShowSystemText(msg);
                    }
                }
            }
        }


        /// <summary>
        /// Queries the anti-addiction info for this game, aid and MAC address, and maps the
        /// returned fcmStateCode to a message box or to EnterGame. Codes 4, 5, 7 and 9 always show
        /// a box. Codes 3, 6 and 8 branch on identity_status, and values other than 1, 2 and 4
        /// there show nothing and do not enter the game. Every other code enters the game.
        /// </summary>
        IEnumerator GetText(string aid)
        {
            var signVersion = "1.0";
            // One timestamp value is used both in the signed header set and in the query, so the
            // two always agree.
            var second = API.GameTime.GetServerTimestamp.ToString();
            var ip = string.Empty;
            var path = "/AntiAddiction/V2/info";
            Dictionary<string, string> header = new Dictionary<string, string>()
            {
                { "accessId", Config.accessId},
                { "accessType",Config.accessType},
                { "accessPasswd",Config.accessPassword},
                { "second",second},
                { "signVersion",signVersion},
            };
            // The signature covers the GET path with game id, aid and MAC address, plus the header
            // values, keyed with the access key; the URL below rebuilds that path from the same
            // parts in the same order.
            var accessVerify = API.Tools.signature(path + "/" + Config.gameId + "/" + aid + "/" + GetMacAddress(), "GET", null, header, null, Config.accessKey);

            var url = API.StringHelper.StringBuilder(
                Config.uscloudUrl,
                path, "/",
                Config.gameId, "/",
                aid, "/",
                GetMacAddress(), "?",
                "accessId=", Config.accessId, "&",
                "accessType=", Config.accessType, "&",
                "accessPasswd=", Config.accessPassword, "&",
                "second=", second, "&",
                "signVersion=", signVersion, "&",
                "accessVerify=", accessVerify
                );
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                LogHelper.Log(www.error);
            }
            else
            {
                LogHelper.Log(www.downloadHandler.text);
                var json = JsonMapper.ToObject(www.downloadHandler.text);
                if (json != null && json.Count > 0)
                {
                    if (json["code"].ToString() == "success")
                    {
                        var data = json["data"];
                        if (data != null && data.Count > 0)
                        {
                            var fcmStateCode = data["fcmStateCode"].ToString();
                            if (fcmStateCode == "4" || fcmStateCode == "5" || fcmStateCode == "7")
                            {
                                API.CommonUI.ShowMsgBox(API.Text.GetUIString("LoginPanelErrorCode1"), MessageBoxType.OK);
                            }
                            else if (fcmStateCode == "9")
                            {
                                API.CommonUI.ShowMsgBox(API.Text.GetUIString("LoginPanelErrorCode6"), MessageBoxType.OK);
                            }
                            //非正常
                            else if (fcmStateCode == "3" || fcmStateCode == "8" || fcmStateCode == "6")
                            {
                                var identity_status = data["identity_status"].ToString();
                                var eps = data["eps"].ToString();
                                //未通过
                                if (identity_status == "1")
                                {
                                    API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode55012"),  MessageBoxType.OK);
                                }
                                //审核中
                                else if (identity_status == "2")
                                {
                                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("LoginPanelErrorCode3"), MessageBoxType.OK);
                                }
                                //未认证
                                else if (identity_status == "4")
                                {
                                    //错误码使用eps
                                    if (eps == "13114")//游戏领域的活体检测够次数
                                    {
                                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("LoginPanelErrorCode4"), MessageBoxType.OK);
                                    }
                                    else
                                    {
                                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("LoginPanelErrorCode2"), MessageBoxType.OK);
                                    }
                                }
                            }
                            else //正常
                            {
                                EnterGame();
                            }
                        }
                    }
                    else
                    {
                        LogHelper.LogError(path, "=====error!!");
                    }
                }
            }
        }

        /// <summary>
        /// The forced-update prompt takes priority and opens the configured path when OK is
        /// pressed; an unaccepted user contract also stops here. Both checks run before the server
        /// id and account cookie are saved, so a blocked click saves nothing.
        /// </summary>
        private void OnClickEnterGame(BubbleEventBase bEvent)
        {
            if (Config.bForeUpdate)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("Force_Update_Desc"), MessageBoxType.OK, delegate(VarStore var)
                {
                    Application.OpenURL(Config.bForeUpdatePath);
                });
                return;
            }
            if (!LoginDataManager.Instance.IsAgreeUserContract)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_Privacy03"), MessageBoxType.OK);
                return;
            }

            // The server and account are saved before the anti-addiction check, so they are kept
            // even if that check later blocks entry.
            LoginDataManager.Instance.InsertLastLoginSvrId(LoginDataManager.Instance.strCurrentSvrID, LoginDataManager.Instance.strLastLoginSvrName);
            LoginDataManager.Instance.SaveAccountInfoByCookie();

            //调用防沉迷
            if (LaunchInfo.bWin && Config.bOpenFCM)
            {
                API.UpdateFrame.StartCoroutine(GetAid());
            }
            else
            {
                EnterGame();
            }
        }

        /// <summary>
        /// Runs the resource-update check first, and goes on to the version and library checks that
        /// end in SureEnterGame only when it reports nothing to update.
        /// </summary>
        void EnterGame()
        {
             uint size = 0;
            string filename = string.Empty;
            string targetPath = string.Empty;
          
            if (CheckUpdateUtils.CheckUpdate(out size, out filename, out targetPath))
            {
                // The size is divided by 1024 twice and rounded to two decimals: 3,670,016 gives
                // 3584, then 3.5.
                double value = System.Math.Round((size / 1024f) / 1024f, 2);
                // Only the text before the first underscore of the target path is shown, so
                // "res_01" becomes "res".
                if (targetPath.Contains("_"))
                {
                    targetPath = targetPath.Remove(targetPath.IndexOf("_"));
                }
                // OK calls ResetApp; the Cancel handler is empty, so the player stays on the login
                // screen without entering.
                API.CommonUI.ShowMsgBox(API.Text.GetSysString("system_need_update",  value, targetPath), MessageBoxType.OK_CANCEL, OnClickOkHandler, null, OnClickCancelHandler);
            }
            else
            {
                if (!isChecking)
                {
                    isChecking = true;
                    CheckUpdateUtils.CheckNewVersion((result) =>
                    {
                        // The library check runs only when no new version is reported.
                        // SureEnterGame is called only if that check also reports nothing and the
                        // panel has not been released.
                        isChecking = result;
                        if (!result)
                        {
                            CheckUpdateUtils.CheckLibUpdate((libNeedsUpdate) =>
                            {
                                if (!libNeedsUpdate && panel != null)
                                {
                                    panel.SureEnterGame();
                                }
                            });
                        }
                        else 
                        {
                            // When a new version is reported, the SDK's install-update flow takes
                            // over, and its reply is only logged.
                            Helper.Sdk.Aided.CheckNewVersionUpdate(Config.ClientInstallUrl, OnCheckVersionUpdate);
                        }
                       
                    });
                }
            }
             // CheckEnd runs on every path as soon as the checks above return, whether or not
             // their callbacks have run yet.
             CheckUpdateUtils.CheckEnd();
        }
        void OnCheckVersionUpdate(string message)
        {
            LogHelper.LogWarning("StartGuide::OnCheckVersionUpdate:", message);
        }
        private void OnClickCancelHandler(VarStore var)
        {

        }

        private void OnClickOkHandler(VarStore var)
        {
            App.Instance.ResetApp();

        }

        private void ClickNotice(BubbleEventBase bEvent)
        {
            API.UIService.Open<BillboardPanelService>();
        }

        private void OnSystemClick(BubbleEventBase bEvent)
        {
            API.UIService.Open<SystemSettingPanelService>();
        }

        /// <summary>
        /// Stop only hides the panel and keeps the reference. It removes the listeners and the
        /// pause event and kills any polling timer, so no handler fires on a stopped service;
        /// Destroy later destroys the panel and clears the field.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                panel.RemoveEventListener(LoginPanel.OnClickSysSetting, OnSystemClick);
                panel.RemoveEventListener(LoginPanel.OnClickNotice, ClickNotice);
                panel.RemoveEventListener(LoginPanel.OnClientEnterGame, OnClickEnterGame);
                API.Event.Remove(EventDefine.ApplicationPause_Change, OnApplicationHandler);
                Helper.Timer.DestroyTimer(STATE_SERVER_REFRESH_KEY);
                Helper.GUI.HidePanel<LoginPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only a false value starts polling: a repeating timer under the shared key, plus a
        /// server-state request whose own callback does nothing, so the refresh is driven by the
        /// timer alone.
        /// </summary>
        void OnApplicationHandler(ObjectEvent oEvent)
        {
            bool ret = oEvent.data.GetBool();
            if (!ret)
            {
                Helper.Timer.CreateRepeatTimer(STATE_SERVER_REFRESH_KEY, 1, OnStateServerRefreshHandler);
                ServerStateManager.GetInstance().RequestServerState(()=>{});
            }
        }

        /// <summary>
        /// Polls until the manager reports its data ready, then destroys its own timer before
        /// refreshing, so the panel is updated once per polling round.
        /// </summary>
        void OnStateServerRefreshHandler(VarStore varStore)
        {
            if (ServerStateManager.GetInstance().dataIsReady)
            {
                Helper.Timer.DestroyTimer(STATE_SERVER_REFRESH_KEY);
                if (panel!=null)
                {
                    panel.UpdateServerState();
                }
            }
        }


        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<LoginPanel>();
                panel = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {

                return true;
            }
            return false;
        }


    }
}
