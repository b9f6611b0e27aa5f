/*
 * Drives automatic reconnection after the game connection drops. StartConnect opens a wait panel
 * and starts a repeat timer. Each tick tears down and reopens the user socket, then reconnects to
 * the current server through the gateway helper. Success is detected when the record and view
 * helpers report finished (the view is not required in the create scene); that queues
 * ConnectSucceed, which stops the timer and runs the update checks. If the tick count passes the
 * limit, EndConnect gives up and invokes the callback passed to StartConnect. ConnectState,
 * ErrorCode and InitiativeShutDown decide whether a new run may start.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Utils;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
namespace Civilization.GameLogic.Net
{
    public class NetBlockConnect
    {
        /// <summary>
        /// Give-up callback from StartConnect; only EndConnect invokes it, and Clear drops it
        /// without calling it when reached from StopConnect or Destroy.
        /// </summary>
        private Action mBlackConnectCallBack;

        private const string OnNetBlockTimerKey = "OnNetBlockTimer";

        /// <summary>
        /// Seconds between attempts. With the release limit of 5, ticks fire at 0, 5, 10, 15 and 20
        /// seconds, and the give-up tick comes about 25 seconds after StartConnect.
        /// </summary>
        private float mfConnectTimeInterval = 5f;
        /// <summary>
        /// Ticks since StartConnect, including the immediate first one; Clear resets it to 0.
        /// </summary>
        private int miCurrentCount = 0;

        public EnumErrorCode ErrorCode { get; private set; }

        public bool InitiativeShutDown { get; private set; }

        /// <summary>
        /// Highest tick count that still reconnects; in debug mode the limit is so large that
        /// attempts continue for a very long time.
        /// </summary>
        private int miMaxCount
        {
            get
            {
                if (Config.debugModel)
                {
                    return 9999999;
                }
                return 5;
            }
        }

        public bool ConnectState { get; private set; }

        /// <summary>
        /// Any code other than GS_NONE makes CheckErrorCode fail, so StartConnect refuses until the
        /// code is set back to GS_NONE.
        /// </summary>
        public void SetStateByErrorCode(EnumErrorCode iErrorCode)
        {
            ErrorCode = iErrorCode;
        }

        /// <summary>
        /// Returns false with no side effects when a run is already active, a socket teardown from
        /// ConnectNet is in progress, or ErrorCode is not GS_NONE.
        /// </summary>
        public bool StartConnect(System.Action callback)
        {
            if(ConnectState)
            {
                return false;
            }

            if(InitiativeShutDown)
            {
                return false;
            }

            if(!CheckErrorCode())
            {
                return false;
            }

            LogHelper.Log("NetBlockConnect::StartConnect.");

            // Both finished callbacks go to OnRecordViewFinished, which checks both flags, so
            // success waits for whichever helper finishes last.
            Helper.Net.Record.SetCreateRecordFinished(OnRecordViewFinished);
            Helper.Net.View.SetCreateViewFinished(OnRecordViewFinished);
            API.Connect.LoginGame.Reset();

            mBlackConnectCallBack = callback;
            ConnectState = true;

            API.CommonUI.OpenWaitPanel(99999999, SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_CONNECT);
            Helper.Timer.CreateRepeatTimer(OnNetBlockTimerKey, mfConnectTimeInterval, OnNetBlockTimer);
            // Runs the first attempt immediately instead of waiting one interval; this counts as
            // tick 1.
            OnNetBlockTimer(null);

            return true;
        }

        public void Destroy()
        {
            Clear();
        }

        private void OnRecordViewFinished()
        {
            // Queued on API.NextFrame instead of calling ConnectSucceed directly; ConnectSucceed
            // ignores the call if the run has already ended.
            if(Helper.Net.Record.Finished && (Helper.Net.View.Finished || API.Scene.CurSceneType == Manager.SceneManager.SceneType.CreatScene))
            {
                API.NextFrame.Add(3, (varStore) =>
                {
                    ConnectSucceed();
                });
            }
        }

        private bool CheckErrorCode()
        {
            // Only GS_NONE allows reconnection; the listed codes reach the same false result as
            // every other value.
            switch (ErrorCode)
            {
                case EnumErrorCode.GS_NONE:
                    return true;
                case EnumErrorCode.GS_KICK_ASSEMBLY_LINE:
                case EnumErrorCode.GS_ZENIT:
                case EnumErrorCode.GS_REPLACE_ERROR:
                case EnumErrorCode.GS_FIGHT_SERVER_CLOSE:
                case EnumErrorCode.GS_LOGIN_PASSWORD_ERROR:

                default:
                    return false;
            }
        }

        /// <summary>
        /// Cancels a running reconnection without invoking the give-up callback; returns false if
        /// no run was active.
        /// </summary>
        public bool StopConnect()
        {
            LogHelper.Log("NetBlockConnect::StopConnect. ConnectState = ", ConnectState);

            if (!ConnectState) { return false; }
            ConnectState = false;
            Clear();
            return true;
        }

        public void ConnectSucceed()
        {
            LogHelper.Log("NetBlockConnect::ConnectSucceed. ConnectState = ", ConnectState);

            if (ConnectState)
            {
                LogHelper.LogWarning("NetBlockConnect::ConnectSucceed !");

                // Clearing the code lets a later StartConnect pass CheckErrorCode.
                ErrorCode = EnumErrorCode.GS_NONE;

                StopConnect();

                // When CheckNewVersion reports true, the SDK update check runs; otherwise any
                // pending client update is offered in a message box whose OK resets the app.
                CheckUpdateUtils.CheckNewVersion(result =>
                {
                    if (result)
                    {
                        Helper.Sdk.Aided.CheckNewVersionUpdate(Civilization.Launch.Utils.Config.ClientInstallUrl, OnCheckVersionUpdate);
                    }
                    else
                    {
                        uint size = 0;
                        string url = string.Empty;
                        string version = string.Empty;
                        if (CheckUpdateUtils.CheckUpdate(out size, out url, out version))
                        {
                            // Bytes to megabytes, rounded to two places; for example, 1572864
                            // bytes gives 1.5.
                            double sizeToDouble = System.Math.Round(((float)size / 1024.0f / 1024.0f), 2);
                            if (version.Contains("_"))
                            {
                                // Keeps only the part before the first underscore, so "1.2.3_x" is
                                // shown as "1.2.3".
                                version = version.Remove(version.IndexOf("_"));
                            }
                            API.CommonUI.ShowMsgBox(API.Text.GetSysString("system_need_update", new object[] { sizeToDouble, version }), MessageBoxType.OK_CANCEL, OnClickOkHandler, cancelCallBack: OnClickCancelHandler);
                        }
                        else
                        {
                            CheckUpdateUtils.CheckLibUpdate(libNeedsUpdate =>
                            {
                            });
                        }
                    }
                });

                CheckUpdateUtils.CheckEnd();
            }
        }

        private void OnCheckVersionUpdate(string message)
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

        /// <summary>
        /// Give-up path: the callback runs before Clear nulls it, and Clear then closes the wait
        /// panel and destroys the timer.
        /// </summary>
        private void EndConnect()
        {
            LogHelper.Log("NetBlockConnect::ConnectSucceed. ConnectState = ", ConnectState);

            ConnectState = false;

            if (mBlackConnectCallBack != null) { mBlackConnectCallBack(); }

            Clear();
        }

        private void Clear()
        {
            mBlackConnectCallBack = null;
            miCurrentCount = 0;

            API.CommonUI.CloseWaitPanel();

            Helper.Timer.DestroyTimer(OnNetBlockTimerKey);
        }

        /// <summary>
        /// Restarts the repeat timer so the next attempt is a full interval away; the tick count is
        /// kept, so this adds no attempts.
        /// </summary>
        public bool ResetTimeIntral()
        {
            if(!ConnectState) { return false; }
            Helper.Timer.DestroyTimer(OnNetBlockTimerKey);

            Helper.Timer.CreateRepeatTimer(OnNetBlockTimerKey, mfConnectTimeInterval, OnNetBlockTimer);

            return true;
        }

        private void OnNetBlockTimer(VarStore varStore)
        {
            // The count is compared after incrementing, so with a limit of 5, ticks 1 to 5
            // reconnect and tick 6 gives up.
            ++miCurrentCount;

            if (miCurrentCount > miMaxCount)
            {
                EndConnect();
            }
            else
            {
                ConnectNet();
            }
        }

        private bool ConnectNet()
        {
            // Set around the teardown so any StartConnect reached while the old socket is being
            // disconnected is refused.
            InitiativeShutDown = true;

            Helper.Net.Disconnect(false);
            Helper.Net.InitUserSock();

            InitiativeShutDown = false;

            // Goes straight to the stored member server instead of repeating the gateway lookup.
            API.Connect.Gateway.ConnecToMember(NetServerInfo.GetCurrentServer());

            LogHelper.LogWarning("NetBlockConnect::ConnectNet Try to repair the connection !");

            return true;
        }
    }
}
