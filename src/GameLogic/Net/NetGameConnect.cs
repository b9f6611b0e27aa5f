/*
 * Tracks the game socket's state through the socket callbacks it registers. A connect moves the
 * state to Connected and starts the user login. A close or block while Connected, outside the
 * login scene, hands control to the block reconnector, with BlockConnectEnd as its give-up
 * callback. A connect failure stops any reconnection and returns the player to login through a
 * message box. After an application pause, a two-second check starts reconnection if the socket is
 * not Connected by then.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Net
{
    public class NetGameConnect
    {
        private const string ONAPPLICATIONPAUSE = "OnApplicationPause";

        public ConnectState mConnectState
        {
            get;
            private set;
        }

        public void Close()
        {
            // The state is reset before disconnecting, so any close callback raised by the
            // disconnect finds the state not Connected and starts no reconnection.
            mConnectState = ConnectState.None;

            Helper.Net.Disconnect(true);
            Helper.Net.ClearAll();
        }

        public void Destroy()
        {
            UnRegistCallback();
            Close();
        }

        public void Reset()
        {
            // Removes earlier registrations before adding the handlers again.
            Close();
            UnRegistCallback();
            RegistCallback();
        }

        public void RegistCallback()
        {
            Helper.Net.RegistSockCallBack(SockCallbackType.CONNECTED, on_connected);
            Helper.Net.RegistSockCallBack(SockCallbackType.CONNECT_FAIL, on_connect_fail);
            Helper.Net.RegistSockCallBack(SockCallbackType.CONNECT_BLOCK, on_connect_block);
            Helper.Net.RegistSockCallBack(SockCallbackType.CLOSE, on_close);
        }

        public void UnRegistCallback()
        {
            Helper.Net.UnRegistSockCallBack(SockCallbackType.CONNECTED, on_connected);
            Helper.Net.UnRegistSockCallBack(SockCallbackType.CONNECT_FAIL, on_connect_fail);
            Helper.Net.UnRegistSockCallBack(SockCallbackType.CONNECT_BLOCK, on_connect_block);
            Helper.Net.UnRegistSockCallBack(SockCallbackType.CLOSE, on_close);
        }

        private void on_close(VarStore varStore)
        {
            LogHelper.Log("on_close!!");
            // The state becomes ConnectBlocked only if StartConnect accepted the request; a
            // refused start leaves it Connected.
            if (mConnectState == ConnectState.Connected && API.Scene.CurSceneType != SceneManager.SceneType.LoginScene)
            {
                if (API.Connect.Block.StartConnect(BlockConnectEnd))
                {
                    mConnectState = ConnectState.ConnectBlocked;
                }
            }
        }
        private void OnCloseHandler(VarStore var)
        {
            API.Scene.GoBackLogin();
        }

        private void on_connect_block(VarStore varStore)
        {
            LogHelper.Log("on_connect_block!! mConnectState = ", mConnectState);

            // Unlike on_close, this moves the state to ConnectBlocked whatever StartConnect
            // returns.
            if (mConnectState == ConnectState.Connected && API.Scene.CurSceneType != SceneManager.SceneType.LoginScene)
            {
                mConnectState = ConnectState.ConnectBlocked;

                API.Connect.Block.StartConnect(BlockConnectEnd);
            }
        }

        public void ApplicationPaused()
        {
            Helper.Net.SendCustom(SocketEvents.ONAPPLICATIONPAUSE, null);
            // One-shot check two seconds later; StopCheckTimer cancels it by the same key.
            Helper.Timer.CreateNormalTimer(ONAPPLICATIONPAUSE, 2, OnResetGameNet, null);
        }

        public void StopCheckTimer()
        {
            LogHelper.LogWarning("NetGameConnect::StopCheckTimer");
            Helper.Timer.DestroyTimer(ONAPPLICATIONPAUSE);
        }

        private void OnResetGameNet(VarStore varStore)
        {
            // Any state other than Connected triggers this; if a run is already active,
            // StartConnect returns false and nothing changes.
            if (mConnectState != ConnectState.Connected && API.Scene.CurSceneType != SceneManager.SceneType.LoginScene)
            {
                API.Connect.Block.StartConnect(BlockConnectEnd);
            }
        }

        /// <summary>
        /// Runs only when the reconnector uses up its attempts; the OK button leads back to login.
        /// </summary>
        private void BlockConnectEnd()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("on_close"), MessageBoxType.OK, okCallBack: OnSwitchLoginHandler);
        }
        private void OnSwitchLoginHandler(VarStore var)
        {
            API.CommonUI.CloseWaitPanel();
            API.Scene.GoBackLogin();
        }

        private void on_connect_fail(VarStore varStore)
        {
            LogHelper.Log("on_connect_fail = ", mConnectState);
            // The guard shows the failure box once; further failures while already ConnectFailed
            // are ignored.
            if (mConnectState != ConnectState.ConnectFailed)
            {
                mConnectState = ConnectState.ConnectFailed;
                API.Connect.Block.StopConnect();
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("on_connect_fail"), MessageBoxType.OK, okCallBack: OnSwitchLoginHandler, cancelCallBack: OnSwitchLoginHandler);
            }
        }

        private void on_connected(VarStore varStore)
        {
            LogHelper.Log("ConnectStage::on_connected");

            // Also the way back from ConnectBlocked when a reconnect attempt connects, which
            // starts the login again.
            if (mConnectState != ConnectState.Connected)
            {
                mConnectState = NetGameConnect.ConnectState.Connected;
                API.Connect.LoginGame.UserLogin();
            }
        }

        /// <summary>
        /// This class assigns only None, Connected, ConnectFailed and ConnectBlocked.
        /// </summary>
        public enum ConnectState
        {
            None = 0,

            Connected = 1,

            ConnectFailed = 2,

            ConnectBlocked = 3,

            ConnectClosed = 4,

            Disconnected = 5,

            RepeatConnect = 6,

            InitiativeDis = 7,
        }
    }
}
