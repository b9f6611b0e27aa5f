using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Launch.Helpers;

namespace Fm_ChatNet
{
    /// <summary>
    /// The client's link to the chat server whose address the game server gave
    /// (GameNetData.ChatAddr, ChatPort). SetLoginStr connects and logs in with the login string
    /// the game server handed out; a good login (S2C_Login, result 0) sets bLoginSuccess and calls
    /// the login callback. UpdateChatSys, called every frame, raises what came in and, while
    /// reconnect protection is on, connects again after a lost link.
    /// </summary>
    public class NetChatConnect
    {
        /// <summary>
        /// Seconds between reconnect tries.
        /// </summary>
        public const int RECONNECT_SECONDS = 5;

        private readonly ChatSock mSock;
        private ChatSock.ChatCallBack mLoginCallBack;
        private string mLoginStr = string.Empty;
        private bool mReconnect;
        private DateTime mNextConnect = DateTime.MinValue;

        public bool bLoginSuccess
        {
            get;
            private set;
        }

        public NetChatConnect()
        {
            mSock = new ChatSock(OnSockEvent);
            mSock.RegistCallback((int)S2CChatMsgType.S2C_Login, OnLogin);
        }

        public void RegisterLoginChat(ChatSock.ChatCallBack callBack)
        {
            mLoginCallBack = callBack;
        }

        public void RegistCallback(S2CChatMsgType type, ChatSock.ChatCallBack callBack)
        {
            mSock.RegistCallback((int)type, callBack);
        }

        public void UnRegistCallback(S2CChatMsgType type)
        {
            mSock.UnRegistCallback((int)type);
        }

        /// <summary>
        /// A new login string drops the link it replaces and logs in again with it.
        /// </summary>
        public void SetLoginStr(string loginStr)
        {
            mLoginStr = loginStr ?? string.Empty;
            mSock.Disconnect();
            bLoginSuccess = false;
            Connect();
        }

        public void PersistentConnectProtect(bool open)
        {
            mReconnect = open;
        }

        public void UpdateChatSys()
        {
            mSock.ProcessMessage();
            if (mReconnect && !mSock.Busy && !string.IsNullOrEmpty(mLoginStr) && DateTime.UtcNow >= mNextConnect)
                Connect();
        }

        public bool Send(C2SChatMsgType type, VarStore args)
        {
            return mSock.Send((int)type, args);
        }

        public void UnInitNetWork()
        {
            mSock.Disconnect();
            mLoginStr = string.Empty;
            bLoginSuccess = false;
        }

        private void Connect()
        {
            mNextConnect = DateTime.UtcNow.AddSeconds(RECONNECT_SECONDS);
            if (!mSock.Connect(GameNetData.ChatAddr, GameNetData.ChatPort))
                LogHelper.LogWarning("NetChatConnect: no chat server at ", GameNetData.ChatAddr, ":", GameNetData.ChatPort);
        }

        private void OnSockEvent(ChatSock.SockEvent sockEvent)
        {
            if (sockEvent == ChatSock.SockEvent.Connected)
            {
                VarStore login = VarStore.CreateVarStore();
                login.AddString(mLoginStr);
                mSock.Send((int)C2SChatMsgType.C2S_Login, login);
            }
            else
            {
                bLoginSuccess = false;
            }
        }

        /// <summary>
        /// S2C_Login: the result, 0 for a good login.
        /// </summary>
        private void OnLogin(VarStore args)
        {
            bLoginSuccess = args.GetInt(0) == 0;
            if (!bLoginSuccess)
            {
                LogHelper.LogWarning("NetChatConnect: chat login refused, result ", args.GetInt(0));
                return;
            }
            if (mLoginCallBack != null)
                mLoginCallBack(args);
        }
    }
}
