/*
 * Builds socket endpoints from IPv4 strings and tracks whether the device is on an IPv6 network.
 * On iPhone the SDK login helper supplies both the IPv6 flag and the converted address. On other
 * platforms the string is parsed as given and the flag stays false.
 */
using Civilization.Core.Helpers;
using Civilization.Launch;
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Civilization.Core.Net
{
    public class IPEndPointTool
    {
        /// <summary>
        /// 当前是否Ipv6模式
        /// </summary>
        public static bool Ipv6 { get { return bIpv6; } }
        static bool bIpv6 = false;
        /// <summary>
        /// 在初始化程序的地方调用一次需要使用Native的功能
        /// </summary>
        public static void InitInternet()
        {
            if (LaunchInfo.bIPhone)
            {
                // Passes OnInternetConnection as the change callback, so the SDK refreshes the
                // flag when the network switches.
                bIpv6 = Helper.Sdk.Login.U3D_IsIPv6(OnInternetConnection);
            }
        }
        public static IPEndPoint GetIPEndPoint(string ipv4, int port)
        {
            IPEndPoint endPoint = null;
            if (LaunchInfo.bIPhone)
            {
                string iOsIpv6 = Helper.Sdk.Login.U3DGetIPv6(ipv4);
                // An empty result, or one equal to the input, means no conversion was made, so the
                // plain IPv4 string is used instead.
                if (string.IsNullOrEmpty(iOsIpv6) || ipv4.Equals(iOsIpv6))//没有获取转换结果
                {
                    endPoint = new IPEndPoint(IPAddress.Parse(ipv4), port);
                }
                else
                {
                    endPoint = new IPEndPoint(IPAddress.Parse(iOsIpv6), port);
                }
            }
            else
            {
                endPoint = new IPEndPoint(IPAddress.Parse(ipv4), port);
            }
            return endPoint;
        }
        /// <summary>
        /// 网络变化的回调函数
        /// 当在iOS中网络环境改变的时候（WiFi4G切换等），回调函数被调用，需要在此处重新查询是否进入IPv6环境并且进行相关处理,
        /// </summary>
        public static void OnInternetConnection()
        {
            // Passes itself again so that later network changes keep calling back.
            bIpv6 = Helper.Sdk.Login.U3D_IsIPv6(OnInternetConnection);
        }
    }
}
