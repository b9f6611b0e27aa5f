/*
 * Wraps a NetSystem created through AllocHelper and exposes its four ClientNet endpoints (socket,
 * receiver, client and sender) as guarded pass-through calls, alongside a ViewSystem and a
 * RecordSystem that are attached to this helper while it is loaded. The constructor creates and
 * starts the NetSystem, OnSystemLoad registers the two subsystems, and OnSystemUnload detaches and
 * clears them before the base unload runs. Forwarding methods check their endpoint first and
 * usually return a fallback (false, 0, -1, an empty string or null) instead of calling into a
 * missing object. GM command text is turned into a VarStore either as one wide string or as typed
 * keyword/value pairs, and Update ticks the NetSystem.
 */
using System.Collections.Generic;
using ClientNet;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Net;
using SysUtils;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using UnityEngine;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;

namespace Civilization.Core.Helpers
{
    public class NetHelper : BaseHelper, IUpdate
    {
        /// <summary>
        /// Sole owner of the network layer; every endpoint property below reads through this field,
        /// so it must be set before any forwarding call.
        /// </summary>
        NetSystem mNetSystem;
        ViewSystem mViewSystem;
        RecordSystem mRecordSystem;
        /// <summary>
        /// Views and records are created once in the constructor and kept for the helper's
        /// lifetime; Reset and unload clear their contents but never replace them.
        /// </summary>
        public ViewSystem View { get { return mViewSystem; } }
        public RecordSystem Record { get { return mRecordSystem; } }

        public NetHelper()
        {
            // Order matters here: the system is allocated, passed to the base Init, and only then
            // told OnSystemCreate.
            mNetSystem = AllocHelper.CreateVar<NetSystem>();
            Init(mNetSystem);
            mNetSystem.OnSystemCreate();

            // These two are built after the network system, and their callbacks are attached later
            // in OnSystemLoad, not here.
            mViewSystem = new ViewSystem();
            mRecordSystem = new RecordSystem();
        }
        public override void OnSystemLoad()
        {
            base.OnSystemLoad();

            // Base load runs first, then both subsystems register this helper; unload undoes this
            // in reverse order.
            mViewSystem.RegistCallback(this);
            mRecordSystem.RegistCallback(this);
        }
        public override void OnSystemUnload()
        {
            // Callbacks are removed before the data is cleared, and the base unload runs last,
            // mirroring the order used on load.
            mRecordSystem.UnRegistCallback(this);
            mViewSystem.UnRegistCallback(this);
            mRecordSystem.Clear();
            mViewSystem.Clear();

            base.OnSystemUnload();
        }
        /// <summary>
        /// Clears view and record data but leaves their callback registration in place, unlike
        /// OnSystemUnload.
        /// </summary>
        public void Reset()
        {  
            mRecordSystem.Clear();
            mViewSystem.Clear(); 
        }

        /// <summary>
        /// Each property rereads mNetSystem on every access, so the null checks below query the
        /// system twice per call and yield null when the system is absent.
        /// </summary>
        private ClientNet.IGameClient GameClient { get { if (mNetSystem != null) return mNetSystem.GameClient; return null; } }
        private ClientNet.IGameSock GameSock { get { if (mNetSystem != null) return mNetSystem.GameSock; return null; } }
        private ClientNet.IGameReceiver GameRecv { get { if (mNetSystem != null) return mNetSystem.GameRecv; return null; } }
        private ClientNet.IGameSender GameSender { get { if (mNetSystem != null) return mNetSystem.GameSender; return null; } }

        /// <summary>
        /// Passes the heartbeat flag directly to the network system; nothing happens if the system
        /// is missing.
        /// </summary>
        public void SetHeartBeat(bool bSendBeat)
        {
            if (mNetSystem != null)
                mNetSystem.SetHeartBeat(bSendBeat);
        }

        public void PauseNet()
        {
            if (GameSock != null)
                GameSock.OnPause();
        }

        public void ResumeNet()
        {
            if (GameSock != null)
                GameSock.OnResume();
        }

        public void SetRoleName(string strRoleName)
        {
            if (GameSock != null)
                GameSock.SetRoleName(strRoleName);
        }

        /// <summary>
        /// Opens UDP through the socket endpoint and returns false when no socket exists.
        /// </summary>
        public bool OpenUdp(string strUid, string strLocalIP, int iUdpPort, string strServerIP)
        {
            if (GameSock != null)
                return GameSock.UdpOpen(strUid, strLocalIP, iUdpPort, strServerIP);
            return false;
        }

        public void CloseUdp()
        {
            if (GameSock != null)
                GameSock.UdpClose();
        }

        /// <summary>
        /// Returns false only when a socket exists and its Connect fails; with no socket at all it
        /// returns true.
        /// </summary>
        public bool Connect(string strServerIP, int iServerPort, string strSysInfo)
        {           
            if (GameSock != null)
            {
                if (!GameSock.Connect(strServerIP, iServerPort, strSysInfo))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A missing socket counts as not connected.
        /// </summary>
        public bool Connected()
        {
            if (GameSock != null)
                return GameSock.Connected();
            return false;
        }

        public bool Disconnect(bool bShutdown)
        {
            if (GameSock != null)
                return GameSock.Disconnect(bShutdown);
            return false;
        }

        public void InitUserSock()
        {
            if (GameSock != null)
                GameSock.InitUserSock();
        }

        public void RegistSockCallBack(int iEventID, OnNetSystemEvent onEvent)
        {
            if (GameSock != null)
                GameSock.RegistCallBack(iEventID, onEvent);
        }

        /// <summary>
        /// Removes the handler by event ID alone; the onEvent argument is not used.
        /// </summary>
        public void UnRegistSockCallBack(int iEventID, OnNetSystemEvent onEvent)
        {
            if (GameSock != null)
                GameSock.RemoveCallBack(iEventID);
        }

        /// <summary>
        /// Receiver callbacks are keyed by event ID, separate from the socket callbacks above.
        /// </summary>
        public void RegistRecvCallBack(int iEventID, OnNetSystemEvent onEvent)
        {             
            if (GameRecv != null)
                GameRecv.RegistCallBack(iEventID, onEvent);
        }

        public void UnRegistRecvCallBack(int iEventID)
        {
            if (GameRecv != null)
                GameRecv.RemoveCallBack(iEventID);
        }

        /// <summary>
        /// The role queries read from the receiver; with no receiver the count is 0, so index loops
        /// run zero times.
        /// </summary>
        public int GetRoleCount()
        {
            if (GameRecv != null)
                return GameRecv.GetRoleCount();
            return 0;
        }

        public int GetRoleIndex(int index)
        {
            if (GameRecv != null)
                return GameRecv.GetRoleIndex(index);
            // A -1 from the role index, system flags or deleted queries here means no receiver was
            // available.
            return -1;
        }

        public string GetRoleName(int index)
        {
            if (GameRecv != null)
                return GameRecv.GetRoleName(index);
            // Text queries fall back to an empty string rather than null.
            return string.Empty;
        }

        public string GetRolePara(int index)
        {
            if (GameRecv != null)
                return GameRecv.GetRolePara(index);
            return string.Empty;
        }

        public int GetRoleSysFlags(int index)
        {
            if (GameRecv != null)
                return GameRecv.GetRoleSysFlags(index);
            return -1;
        }

        public int GetRoleDeleted(int index)
        {
            if (GameRecv != null)
                return GameRecv.GetRoleDeleted(index);
            return -1;
        }

        public string GetServerInfo(int index)
        {
            if (GameRecv != null)
                return GameRecv.GetServerInfo(index);
            return string.Empty;
        }

        /// <summary>
        /// Scene, object and view queries go through the client endpoint and return null when it is
        /// missing.
        /// </summary>
        public ClientNet.IGameScene GetCurrentScene()
        {
            if (GameClient != null)
                return GameClient.GetCurrentScene();
            return null;
        }

        /// <summary>
        /// This is the only getter that logs an error when the client is missing.
        /// </summary>
        public ClientNet.IGameSceneObj GetCurrentPlayer()
        {
            if (GameClient != null)
                return GameClient.GetCurrentPlayer();
            LogHelper.LogError("NetHelper::GetCurrentPlayer GameClient is null.");
            return null;
        }

        public bool IsPlayer(UniqueID ident)
        {
            if (GameClient != null)
                return GameClient.IsPlayer(ident);
            return false;
        }

        public ClientNet.IGameSceneObj GetSceneObj(UniqueID ident)
        {
            if (GameClient != null)
                return GameClient.GetSceneObj(ident);
            return null;
        }

        public ClientNet.IGameView GetView(int viewident)
        {
            if (GameClient != null)
                return GameClient.GetView(viewident);
            return null;
        }


        public ClientNet.IGameViewObj GetViewObj(int viewident, int itemident)
        {
            if (GameClient != null)
                return GameClient.GetViewObj(viewident, itemident);
            return null;
        }


        public int GetViewCount()
        {
            if (GameClient != null)
                return GameClient.GetViewCount();
            return 0;
        }

        /// <summary>
        /// Message ID used by SendGM when the whole command is sent as one wide string.
        /// </summary>
        public const int CLIENT_CUSTOMMSG_GM = 1;


        public bool ClearAll()
        {
            if (GameClient != null)
                return GameClient.ClearAll();
            return false;
        }

        /// <summary>
        /// The store, which may be null, is passed on as-is and is not destroyed here.
        /// </summary>
        public bool SendCustom(int iMSG, VarStore varStore = null)
        {
            if (GameSender == null)
                return false;
            return GameSender.Custom(iMSG, varStore);
        }

        //处理GM命令。
        public bool SendGM(string content)
        {
            // A command starting with "C2S" has every "C2S" occurrence removed and the rest
            // trimmed, then is parsed as typed pairs; for example "C2S INT 5" becomes "INT 5". Any
            // other text is sent whole as one wide string under message ID 1.
            if (GameSender == null)
                return false;
            if (content.StartsWith("C2S"))
            {
                content = content.Replace("C2S", string.Empty);
                return SendCustomGM(content.Trim());
            }
            else
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddWideStr(content);
                if (GameSender.Custom(NetHelper.CLIENT_CUSTOMMSG_GM, varStore))
                    return true;
            }            
            return false;
            
        }


        static Dictionary<string, int> gmCommandIds;
        public bool SendCustomGM(string content)
        {
            if (GameSender == null)
                return false;


            VarStore varStore = VarStore.CreateVarStore();
            // Splitting on single spaces yields alternating type keywords and values; "INT 5
            // STRING hi" gives four tokens and adds an int 5 and the string "hi". Repeated spaces
            // produce empty tokens.
            string[] paramsInfo = content.Split(' ');
            int len = paramsInfo.Length;
            // With an odd token count nothing is parsed, yet the empty store is still sent below;
            // "INT 5 STRING" has three tokens and sends no values.
            if (len % 2 == 0)
            {
                for (int i = 0; i < len; ++i)
                {
                    // Keywords are upper-cased, so "int" and "INT" match the same case. An unknown
                    // keyword consumes only itself, so the token after it is then tested as a
                    // keyword.
                    switch (paramsInfo[i].ToUpper())
                    {
                        case "BOOL":
                            {
                                // The pre-increment reads the value token and steps past it, so
                                // the loop's own increment lands on the next keyword.
                                string s = paramsInfo[++i];
                                {
                                    // Convert.ToBoolean accepts "true" or "false" in any letter
                                    // case; other text throws a FormatException that is not caught
                                    // here.
                                    varStore.AddBool(System.Convert.ToBoolean(s));
                                }
                            }
                            break;
                        case "INT":
                            {
                                string s = paramsInfo[++i];
                                {
                                    // Text that is not a valid integer throws a FormatException,
                                    // and an out-of-range value throws an OverflowException.
                                    varStore.AddInt(System.Convert.ToInt32(s));
                                }
                            }
                            break;
                        case "INT64":
                            {
                                string s = paramsInfo[++i];
                                {   
                                    varStore.AddInt64(System.Convert.ToInt64(s));
                                }
                            }
                            break;
                        case "FLOAT":
                            {
                                string s = paramsInfo[++i];
                                {
                                    varStore.AddFloat(System.Convert.ToSingle(s));
                                }
                            }
                            break;
                        case "DOUBLE":
                            {
                                string s = paramsInfo[++i];
                                {
                                    varStore.AddDouble(System.Convert.ToDouble(s));
                                }
                            }
                            break;
                        case "STRING":
                            {
                                string s = paramsInfo[++i];
                                {
                                    // STRING and WIDESTR take the same token unchanged and differ
                                    // only in which VarStore add method stores it.
                                    varStore.AddString(s);
                                }
                            }
                            break;
                        case "WIDESTR":
                            {
                                string s = paramsInfo[++i];
                                {
                                    varStore.AddWideStr(s);
                                }
                            }
                            break;
                       // Unrecognised keywords are skipped without error.
                       default:
                            break;
                    }
                }
            }

            // This Custom overload takes the store by reference and no message ID; the store is
            // destroyed after the send whether or not it succeeded.
            if (GameSender.Custom(ref varStore))
            {
                varStore.Destroy();
                return true;
            }
            varStore.Destroy();
            return false;

        }
        public bool RequestJump(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float move_speed, float jump_speed, float gravity)
        {
            if (GameSender == null)
                return false;
            // Returns exactly the sender's result; the if only restates it as true or false.
            if (GameSender.RequestJump(iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ, move_speed, jump_speed, gravity))
                return true;
            return false;
        }

        public bool RequestJumpTo(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float move_speed)
        {
            if (GameSender == null)
                return false;
            if (GameSender.RequestJumpTo(iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ, move_speed))
                return true;
            return false;
        }

        public bool RequestFly(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqY, float fReqZ, float fSpeed, float fOrient)
        {
            if (GameSender == null)
                return false;
            if (GameSender.RequestFly(iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqY, fReqZ, fSpeed, fOrient))
                return true;
            return false;
        }

        /// <summary>
        /// Two RequstMove overloads exist; this one omits orientation, and the next one passes it
        /// as an extra final argument.
        /// </summary>
        public bool RequstMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ)
        {
            if (GameSender == null)
                return false;
            if (GameSender.RequestMove(iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ))
                return true;
            return false;
        }

        public bool RequstMove(int iMode, float fsrcX, float fsrcY, float fsrcZ, float fReqX, float fReqZ, float orient)
        {
            if (GameSender == null)
                return false;
            if (GameSender.RequestMove(iMode, fsrcX, fsrcY, fsrcZ, fReqX, fReqZ, orient))
                return true;
            return false;
        }

        public bool RequstStop(float fsrcX, float fsrcY, float fsrcZ, float orient)
        {
            if (GameSender == null)
                return false;
            // A stop is sent as RequestMove with mode 0, the current position and orientation, and
            // no target coordinates.
            if (GameSender.RequestMove(0, fsrcX, fsrcY, fsrcZ, orient))
                return true;
            return false;

        }

        public bool Select(UniqueID strIdent, int iFuncId)
        {
            // From here on, each request returns false when the sender is missing, so false can
            // mean either a failed send or no sender at all.
            if (GameSender == null)
                return false;
            return GameSender.Select(strIdent, iFuncId);
        }

        public bool Speech(string strInfo)
        {
            if (GameSender == null)
                return false;
            return GameSender.Speech(strInfo);
        }


        public bool ClientReady()
        {
            if (GameSender == null)
                return false;
            return GameSender.ClientReady();
        }

        public bool ClientRetEncode()
        {
            if (GameSender == null)
                return false;
            return GameSender.ClientRetEncode();
        }

        public bool GetVerify()
        {
            if (GameSender == null)
                return false;
            return GameSender.GetVerify();
        }

        public bool GetWorldInfo(int type)
        {
            if (GameSender == null)
                return false;
            return GameSender.GetWorldInfo(type);
        }

        public bool ChooseRole(string role_name)
        {
            if (GameSender == null)
                return false;
            return GameSender.ChooseRole(role_name);
        }

        /// <summary>
        /// Unlike the neighbouring methods, this returns an empty string when the sender is
        /// missing.
        /// </summary>
        public string GetLocalAddress()
        {
            if (GameSender == null)
                return string.Empty;
            return GameSender.GetLocalAddress();
        }

        public bool ReviveRole(string role_name)
        {
            if (GameSender == null)
                return false;
            return GameSender.ReviveRole(role_name);
        }

        public bool DeleteRole(string role_name)
        {
            if (GameSender == null)
                return false;
            return GameSender.DeleteRole(role_name);
        }

        public bool GetWorldInfo2(int type, string info)
        {
            if (GameSender == null)
                return false;
            return GameSender.GetWorldInfo2(type, info);
        }

        public bool LoginByString(string account, string login_string, string device_uid)
        {
            if (GameSender == null)
                return false;
            return GameSender.LoginByString(account, login_string, device_uid);
        }

        public bool Login(string account, string password, string device_uid)
        {
            if (GameSender == null)
                return false;
            return GameSender.Login(account, password, device_uid);
        }

        /// <summary>
        /// The role arguments are passed by reference to the sender, which may act on the caller's
        /// store.
        /// </summary>
        public bool CreateRole(ref VarStore args)
        {
            if (GameSender == null)
                return false;
            return GameSender.CreateRole(ref args);
        }

        public bool LoginByShield(string account, string password, string login_string, string device_uid)
        {
            if (GameSender == null)
                return false;
            return GameSender.LoginByShield(account, password, login_string, device_uid);
        }

        public bool LoginVerify(string account, string password, string verify, string device_uid)
        {
            if (GameSender == null)
                return false;
            return GameSender.LoginVerify(account, password, verify, device_uid);
        }

        /// <summary>
        /// The stub flag, role name and role info default to false and empty strings, so callers
        /// can omit them.
        /// </summary>
        public bool LoginReconnect(string account, string password, string login_string, string device_uid, bool in_stub = false, string strRoleName = "", string strRoleInfo = "")
        {
            if (GameSender == null)
                return false;
            return GameSender.LoginReconnect(account, password, login_string, device_uid, in_stub, strRoleName, strRoleInfo);
        }


        public bool SendTracert(uint uType = 0)
        {
            if (GameSender == null)
                return false;
            return GameSender.SendTracert(uType);
        }


        /// <summary>
        /// This opens UDP through the sender endpoint, a different path from OpenUdp, which goes
        /// through the socket.
        /// </summary>
        public bool UdpOpen(string strIp, int nPort)
        {
            if (GameSender == null)
                return false;
            return GameSender.UdpOpen(strIp, nPort);
        }


        public bool UdpClose()
        {
            if (GameSender == null)
                return false;
            return GameSender.UdpClose();
        }

        /// <summary>
        /// Called through IUpdate; each call ticks the network system once if it exists.
        /// </summary>
        public void Update()
        {
            if (mNetSystem != null)
                mNetSystem.OnSystemUpdate();
        }
    }
}
