// Stands in for the connection to the QQ game hall, the host program that starts the client on
// that channel and signs the player in. No hall runs here: this one signs in a player of its own,
// made once for the user's data folder and kept in its PlayerPrefs (plain made-up OpenID, OpenKey
// and PfKey, no real keys); the hall's pay and VIP pages cannot be opened; leaving the game quits
// the client.
using System;
using Civilization.Core.Interface;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.Core.QQGameMsg
{
    public class MsgHandler : ISystem
    {
        public string OpenID { get; private set; } = string.Empty;
        public string OpenKey { get; private set; } = string.Empty;
        public string PfKey { get; private set; } = string.Empty;

        public override void OnSystemCreate()
        {
            OpenID = Kept("QQHallOpenID");
            OpenKey = Kept("QQHallOpenKey");
            PfKey = Kept("QQHallPfKey");
        }

        /// <summary>The value kept under the key, made on the first start.</summary>
        private static string Kept(string key)
        {
            string value = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(value))
            {
                value = Guid.NewGuid().ToString("N").ToUpperInvariant();
                PlayerPrefs.SetString(key, value);
                PlayerPrefs.Save();
            }
            return value;
        }

        public void GameExit()
        {
            Application.Quit();
        }

        public void OpenVip()
        {
            LogHelper.LogWarning("MsgHandler::OpenVip no game hall");
        }

        public void OpenPayUrl(string param)
        {
            LogHelper.LogWarning("MsgHandler::OpenPayUrl no game hall ", param);
        }

        public void OpenBuyVipUrl(string param)
        {
            LogHelper.LogWarning("MsgHandler::OpenBuyVipUrl no game hall ", param);
        }
    }
}
