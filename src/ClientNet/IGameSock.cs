/*
 * Holds the constants and contract for the client's network socket: event ids for callbacks,
 * socket state and event enums, delay bounds and an address length. IGameSock is set up with an
 * ISockCallee and gives access to its sender, receiver and UDP parts. It connects by address, port
 * and a net_sys string, disconnects and reports its SockState. Callbacks are registered per int
 * event id with an OnNetSystemEvent delegate and removed by that id alone.
 */
using System;
using SysUtils;
using intptr = System.IntPtr;
using OnNetSystemEvent = Civilization.Launch.Delegate.OnNetSystemEvent;

namespace ClientNet
{
    /// <summary>
    /// 客户端网络事件EventID
    /// </summary>
    public static class NET_DUMPER_EVENT
    {
        public const int NET_DELAY_EVNET = 0; // 延时网络

        public const int FPS_EVENT = 1; // 帧数网络

        public const int SET_ROLE_INFO_EVENT = 2; // 设置角色信息

        public const int SEND_NET_INFO_EVENT = 3; // 设置发送网络信息

        public const int ROLE_NAME_EVENT = 4;     // 角色名

        public const int CLIENT_ADDR_EVENT = 5;   // 客户端地址

        public const int CLIENT_NET_INFO = 6;     // 客户端网络信息

        public const int CONNECT_SERVER_EVENT = 7; // 连接服务器

        public const int SET_SERVER_ADDR_EVENT = 8; // 设置服务器地址

        /// <summary>
        /// One past the last event id: ids run 0 to 8, so 9 can size an array indexed by event id.
        /// </summary>
        public const int MAX_NET_DUMPER_EVENT = 9; // 最大网络事件数量值
    }

    /// <summary>
    /// 服务器SOCK状态
    /// </summary>
    public enum SockState
    {
        Idle = 0,

        Connecting = 1,

        Connected = 2,

        Listening = 3,

        Failed = 4,
    }

    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum SockEventType
    {
        /// <summary>
        /// Accept and Connected are 0 and 1, and the rest lie between 10054 and 10066 with gaps, so
        /// the values can't be treated as a dense range.
        /// </summary>
        Accept = 0,	        // 有连接请求

        Connected = 1,     // 已连接

        ConnectFail = 10061,     // 连接超时

        Error = 10062,		// 非法包或连接错误

        Closed = 10063,      // 连接断开

        Send = 10064,		// 需要发包

        Receive = 10065,		// 需要接收包

        PutInfo = 10066,      // 传递信息

        ServerDisconnect = 10054,    // 由服务器断开连接

        SaveByteLog = 10055,	// 缓冲区满，灌入硬盘
    }

    /// <summary>
    /// 客户端SOCK延时
    /// </summary>
    public enum NET_DELAY
    {
        /// <summary>
        /// Both values are in milliseconds; 375 is exactly five steps of 75.
        /// </summary>
        PER_DELAY = 75, // 每步的延时，单位：毫秒

        MAX_DELAY = 375, // 延时的最大值，单位：毫秒
    }

    /// <summary>
    /// 服务器SOCK延时
    /// </summary>
    public enum SERVER_DELAY
    {
        /// <summary>
        /// The maximum of 30 is three times the per-request delay of 10.
        /// </summary>
        SERVER_DELAY = 10, // 服务器每次接收请求的延时时间

        MAX_SERVER_DELAY = 30, // 服务器最大接收请求延时时间
    }

    public enum ADDR
    {
        ADDR_LEN = 32,
    }

    public interface IGameSock
    {
        bool Init(ISockCallee sockcall);

        void InitUserSock();

        IGameSender GetGameSender();

        IGameReceiver GetGameReceiver();

        IGameUdp GetGameUdp();

        bool Connect(string addr, int port, string net_sys);

        bool Connected();

        bool Disconnect(bool bShutDown);

        SockState GetState();

        bool IsNetBlock();

        /// <summary>
        /// Takes an id from NET_DUMPER_EVENT; RemoveCallBack needs only that id, not the delegate.
        /// </summary>
        bool RegistCallBack(int iEventID, OnNetSystemEvent callBack);

        bool RemoveCallBack(int iEventID);

        /// <summary>
        /// Takes the same IP, port and server IP as IGameUdp.Init, plus a uid string.
        /// </summary>
        bool UdpOpen(string uid, string strIp, int nPort, string strServerIP);

        bool UdpClose();

        void SetRoleName(string strRoleName);

        void OnPause();

        void OnResume();
    }
}
