using System;
using SysUtils;
using SockConst = SysUtils.Const;
using Gmaf = SysUtils.ExternMethods;
using intptr = System.IntPtr;

namespace ClientNet
{
    public interface IGameUdp
    {
        /// <summary>
        /// The address parameters are the same as IGameSock.UdpOpen, without the uid.
        /// </summary>
        bool Init(string strIp, int nPort, string strServerIP);

        void Close();
    }
}
