/*
 * Runs the client network connection as a game system. Creation sets priority 3000 and registers
 * the UnityVerify callbacks with fxVerify. Load initializes fxVerify, builds a fresh GameClient
 * and GameSock, and caches the socket's receiver and sender. Each update pumps received messages
 * and, when enabled, a periodic heartbeat. mbNetInit and a non-null GameSock together gate
 * updates. Unload disconnects and clears client state, and destroy uninitializes fxVerify and
 * disconnects.
 */
using System;
using ClientNet;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Launch.Helpers;
using API = Civilization.GameLogic.API;

namespace Civilization.Core.Net
{
    public class NetSystem : Civilization.Core.Interface.ISystem
    {
        /// <summary>
        /// Set by SetHeartBeat; while false, updates still process messages but send no heartbeat.
        /// </summary>
        bool mbSendBeat = false;

        /// <summary>
        /// Zero means the interval has not been read yet. The first heartbeat call fills it from
        /// the receiver, and nothing here sets it back to zero, so the interval is read once.
        /// </summary>
        uint m_BeatDuration = 0;
        float m_BeatStartTime = 0;
        const uint MINDURATION = 5;

        public IGameClient GameClient = null;
        public IGameSock GameSock = null;
        public IGameReceiver GameRecv = null;
        public IGameSender GameSender = null;

        private bool mbNetInit = false;

        public NetSystem()
        {
        }

        public override void OnSystemCreate()
        {
            SetPrior(3000);
            InitVerify();
        }

        public override void OnSystemLoad()
        {
            // On failure mbNetInit stays false and GameRecv and GameSender stay unset, so
            // OnSystemUpdate returns early every frame.
            mbNetInit = InitNetWork(string.Empty);
            if (mbNetInit && GameSock != null)
            {
                GameRecv = GameSock.GetGameReceiver();
                GameSender = GameSock.GetGameSender();
            }
            else
            {
                LogHelper.LogError("netSystem load failed!");
            }
        }


        public override void OnSystemUpdate()
        {

            if ((!mbNetInit || GameSock == null))
                return;
            ((ClientNet.GameSock)GameSock).ProcessMessage();
            if (mbSendBeat)
            {
                SendGameHeartBeat();
            }

        }

        public void SetHeartBeat(bool bSendBeat)
        {
            mbSendBeat = bSendBeat;
        }

        private void SendGameHeartBeat()
        {
            // Example: a receiver interval of 2 is raised to 5; with the start recorded at time
            // 100, a call at 104.9 sends nothing, and the call at 105 sends custom message 17 and
            // restarts the count. The first beat waits a full interval. Disabling and re-enabling
            // keeps the old start, so the next beat may go out at once.
            if (m_BeatDuration == 0)
            {
                m_BeatStartTime = API.GameTime.Time;
                m_BeatDuration = GameRecv.GetBeatInterval();
                if (m_BeatDuration < MINDURATION)
                {
                    m_BeatDuration = MINDURATION;
                }
            }

            float now = API.GameTime.Time;
            if ((now - m_BeatStartTime) >= m_BeatDuration)
            {
                m_BeatStartTime = now;
                Helper.Net.SendCustom(17, null);
            }
        }

        public override void OnSystemUnload()
        {
            mbNetInit = false;
            Shutdown();
        }

        public override void OnSystemDestroy()
        {
            UnInitNetWork();
        }

        private void InitVerify()
        {
            fxVerify.SetFxVerify_EncodeAccount(UnityVerify.UVFxVerify_EncodeAccount);
            fxVerify.SetFxVerify_EncodePassword(UnityVerify.UVFxVerify_EncodePassword);
            fxVerify.SetFxVerify_GetChooseRoleVerify(UnityVerify.UVFxVerify_GetChooseRoleVerify);
            fxVerify.SetFxVerify_GetCustomVerify(UnityVerify.UVFxVerify_GetCustomVerify);
            fxVerify.SetFxVerify_GetInterface(UnityVerify.UVFxVerify_GetInterface);
            fxVerify.SetFxVerify_GetLoginVerify(UnityVerify.UVFxVerify_GetLoginVerify);
            fxVerify.SetFxVerify_GetRetEncodeVerify(UnityVerify.UVFxVerify_GetRetEncodeVerify);
            fxVerify.SetFxVerify_GetSelectVerify(UnityVerify.UVFxVerify_GetSelectVerify);
            fxVerify.SetFxVerify_GetVersion(UnityVerify.UVFxVerify_GetVersion);
            fxVerify.SetFxVerify_Release(UnityVerify.UVFxVerify_Release);
            fxVerify.SetFxVerify_fnSetClientCode(UnityVerify.UVFxVerify_fnSetClientCode);
            fxVerify.SetFxVerify_fnSetClientCond(UnityVerify.UVFxVerify_fnSetClientCond);
            fxVerify.SetFxVerify_AntiDebuggerCheck(UnityVerify.UVFxVerify_AntiDebuggerCheck);
            fxVerify.SetFxVerify_AntiDebuggerStop(UnityVerify.UVFxVerify_AntiDebuggerStop);
        }

        private bool InitNetWork(string strDeviceUid)
        {
            try
            {
                // An exception here is only logged, and setup goes on to build the client and
                // socket.
                fxVerify.Initalize(strDeviceUid);
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e.ToString());
            }

            GameClient = new ClientNet.GameClient();

            // Disconnects any earlier socket before replacing it, so a repeated init does not
            // leave the old one connected.
            if (GameSock != null)
            {
                GameSock.Disconnect(true);
                GameSock = null;
            }

            GameSock = new ClientNet.GameSock();
            if (!GameSock.Init(null))
                return false;

            ((ClientNet.GameReceiver)GameSock.GetGameReceiver()).SetGameClient((ClientNet.GameClient)GameClient);

            return true;
        }

        /// <summary>
        /// Returns GameClient.ClearAll's result only when a socket exists and bClearAll is set;
        /// otherwise it returns true. OnSystemUnload ignores the result.
        /// </summary>
        private bool Shutdown(bool bClearAll = true)
        {
            bool bResult1 = true, bResult2 = true;

            if (GameSock != null)
            {
                GameSock.Disconnect(true);

                if (bClearAll)
                {
                    if (GameClient != null)
                    {
                        bResult2 = GameClient.ClearAll();
                    }
                }
            }

            return bResult1 && bResult2;
        }

        private void UnInitNetWork()
        {
            fxVerify.UnInitalize();

            if (GameSock != null)
            {
                GameSock.Disconnect(true);
            }
        }
    }

    public class ServerInfo
    {
        /// <summary>
        /// No and Index start at -1, while the other numeric fields default to 0.
        /// </summary>
        public int No = -1;

        public int Index = -1;

        public string ID;

        public string Name;

        public int Area;

        public ServerStyle Recommend;

        public ServerStyle NewService;

        public int NetState;

        public ServerState State;

        public string IP;

        public int Port;

        public SpecialType mSpecialType;

        public override string ToString()
        {
            return "ServerID = " + ID + " Name = " + Name + " IP = " + IP;
        }
    }
}
