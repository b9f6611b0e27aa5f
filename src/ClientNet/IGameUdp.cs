/*
 * Declares a UDP channel opened with an IP, a port and a server IP, and ended by Close.
 */
using System;
using SysUtils;
using intptr = System.IntPtr;

namespace ClientNet
{
    public interface IGameUdp
    {
        bool Init(string strIp, int nPort, string strServerIP);

        void Close();
    }
}
