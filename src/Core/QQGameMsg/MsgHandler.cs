// Stands in for the connection to the QQ game hall, the host program that starts the client on
// that channel and signs the player in. No hall runs here: there are no keys to hand out, and the
// hall's pay and VIP pages cannot be opened; leaving the game quits the client.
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
