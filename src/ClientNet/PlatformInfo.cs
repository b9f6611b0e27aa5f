using Civilization.Launch;
using Civilization.Launch.Utils;
using System;

namespace ClientNet
{
    /// <summary>
    /// The numeric OsType values are what GetCurPlatform returns and GetPlatformSprite switches on.
    /// Renumbering them changes both.
    /// </summary>
    public class PlatformInfo
    {
        /// <summary>
        /// 系统类型
        /// </summary>
        public enum OsType
        {
            /// <summary>
            /// 默认
            /// </summary>
            Default = -1,
            /// <summary>
            /// IOS系统
            /// </summary>
            ios = 0,
            /// <summary>
            /// 安卓系统
            /// </summary>
            android = 1,
            /// <summary>
            /// 微软系统
            /// </summary>
            wp = 2,
            /// <summary>
            /// PC
            /// </summary>
            Pc = 3,
            /// <summary>
            /// Steam
            /// </summary>
            Steam = 4,
            /// <summary>
            /// 华为
            /// </summary>
            hw = 5,
            /// <summary>
            /// Uwp
            /// </summary>
            uwp = 6,
            /// <summary>
            /// 海外伊朗安卓
            /// </summary>
            cafebazaar = 7,
            /// <summary>
            /// 海外阿拉伯安卓
            /// </summary>
            myket = 8,
            /// <summary>
            /// 跨区充值
            /// </summary>
            arab = 9,
        }

        /// <summary>
        /// Checks run in order. A matching official channel name wins over the Steam flag, and
        /// Steam wins over the Galvorio channel. Anything unmatched falls to Pc, so -1 is never
        /// returned.
        /// </summary>
        public static int GetCurPlatform()
        {
            int platform = -1;
            // Channel names compare exactly and case-sensitively. The two official Android names
            // report wp, not android.
            if (Config.strChannelUniqueName.Equals("android_offical") || Config.strChannelUniqueName.Equals("android_offical_oversea"))
            {
                platform = (int)PlatformInfo.OsType.wp;
            }
            else if (LaunchInfo.bSteam)
            {
                platform = (int)PlatformInfo.OsType.Steam;
            }
            else if (Config.strChannelUniqueName.Equals("android_galvorio"))
            {
                platform = (int)PlatformInfo.OsType.hw;
            }
            else if (LaunchInfo.bUWP)
            {
                // UWP is tested before the oversea channel names, so a UWP build reports uwp
                // whatever its channel.
                platform = (int)PlatformInfo.OsType.uwp;
            }
            else if (Config.strChannelUniqueName.Equals("android_official_oversea_cafebazaar"))
            {
                platform = (int)PlatformInfo.OsType.cafebazaar;
            }
            else if (Config.strChannelUniqueName.Equals("android_official_oversea_myket"))
            {
                platform = (int)PlatformInfo.OsType.myket;
            }
            else if (Config.strChannelUniqueName.Equals("android_official_oversea_Arab"))
            {
                platform = (int)PlatformInfo.OsType.arab;
            }
            else
            {
                platform = (int)PlatformInfo.OsType.Pc;
            }
            return platform;
        }

        /// <summary>
        /// 获取平台小图标
        /// </summary>
        /// <returns></returns>
        public static string GetPlatformSprite(int osType)
        {
            string sprite = string.Empty;
            // Only codes 0, 1 and 2 have icons. Every other code, including all GetCurPlatform
            // results except wp, yields an empty string.
            switch (osType)
            {
                case 0:
                    sprite = "ios";
                    break;
                case 1:
                    sprite = "anzhuo";
                    break;
                case 2:
                    sprite = "wp";
                    break;
            }
            return sprite;
        }
    }
}
