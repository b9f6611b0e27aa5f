/*
 * Android channel payment that overrides GetOrderIdStr from AndroidPay to forward a known order id
 * to the game server as a custom pay message. It sends nothing unless the Android flag is set and
 * the app is running on an Android device.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Lanuch.SystemText;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using UnityEngine;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;

public class VivoChannelPay : AndroidPay
{
    public const string ChannelId = "android_vivo";

    public VivoChannelPay()
    {
    }

    protected override void GetOrderIdStr(string orderId, string param2, string param3)
    {
        if (string.IsNullOrEmpty(orderId))
        {
            var str = API.StringHelper.StringBuilder(new object[]{"ErrorCode", param3});
            API.CommonUI.ShowSystemText(API.Text.GetSysString(str), SystemType.Text, false);
        }
        else if (LaunchInfo.bAndroid)
        {
            // Both the launch flag and the runtime platform must say Android. In the editor or on
            // other devices a valid order id is dropped without a message.
            if (Application.platform == RuntimePlatform.Android)
            {
                // Unlike the desktop layout there is no service-data string: 1, config ID, order
                // id, constant 1, name, callback URL.
                var store = VarStore.CreateVarStore();
                store.AddInt(1);
                store.AddString(data.ID);
                store.AddString(orderId);
                store.AddInt(1);
                store.AddString(data.Name);
                store.AddString(Config.payCallBackURL);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, store);
            }
        }
    }
}
