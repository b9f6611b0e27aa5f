/*
 * Confirms the account deletion through two round trips. NextBtnClick, which acts only when
 * Config.bAppleID is set, gets an Apple sign-in result and sends it to the game server as a custom
 * pay message. The reply arrives in OnGamePayCallBack, which is registered in OnStart and removed
 * in OnDestroy. On a positive result, it asks the SDK to destroy the role using the name and
 * number that step 4 left on DeactivateAccountPanel, and raises StepUI5Event1 on success; the
 * cancel button raises StepUI5Event2.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Net;
    using Civilization.Lanuch.SystemText;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using Civilization.Launch.Utils;
    using LitJson;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI.Extends;
    using UnityEngine.UI.Extensions;
    using Civilization.GameLogic.Define;

    public class StepUI5 : ISubUI
    {
        public const int StepUI5Event1 = 0x4e21;
        /// <summary>
        /// Cancel code. The panel maps it to closing without returning to login.
        /// </summary>
        public const int StepUI5Event2 = 0x4e22;
        private CButton mNextBtn;
        private CButton mCancelBtn;
        private TextPic mContent;

        public StepUI5(GameObject go) : base(go, 0, false, false)
        {
        }

        private void CancelBtnClick()
        {
            Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI5Event2, null);
            base.DispatchEvent(bEvent);
        }

        public override void OnDestroy()
        {
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_PAY, new NetReciveManager.OnCustom(this.OnGamePayCallBack));
            if (this.mNextBtn != null)
            {
                this.mNextBtn.onClick.RemoveListener(new UnityAction(this.NextBtnClick));
            }
            if (this.mCancelBtn != null)
            {
                this.mCancelBtn.onClick.RemoveListener(new UnityAction(this.CancelBtnClick));
            }
            if (this.mContent != null)
            {
                this.mContent.onHrefClick.RemoveListener(new UnityAction<string>(this.OnHrefClick));
                this.mContent = null;
            }
            base.OnDestroy();
        }

        private void OnGamePayCallBack(VarStore args)
        {
            string str;
            string str2;
            int num = 2;
            // Fields are read by moving num forward from 2: the callback type at index 2, then 3,
            // 4, 5 and 6, and the result at 7, so the reads must keep this order.
            PayShopCallBack callBack = (PayShopCallBack) args.GetInt(num++);
            // Any other callback type arriving on this message is ignored here.
            if (callBack == PayShopCallBack.SC_DELETE_ACCOUNT)
            {
                int i = args.GetInt(num++);
                string str3 = args.GetUTF8Str(num++);
                int num2 = args.GetInt(num++);
                str = args.GetString(num++);
                int result = args.GetInt(num++);
                // Only result 1 goes on to the SDK call. Any other value shows key
                // DeactivateAccountPanel031.
                if (result == 1)
                {
                    // The panel supplies name and num from step 4. If it cannot be found, nothing
                    // happens.
                    DeactivateAccountPanel panel = Helper.GUI.GetPanel<DeactivateAccountPanel>();
                    if (panel != null)
                    {
                        str2 = API.Role.AccountID.ToString();
                        // bInternet picks the SDK call the same way step 4 picked its form.
                        // Without it, DestructionRole gets the number and name; with it,
                        // DestructionRoleAccount gets the account ID and panel.name, which then
                        // holds the emailed code.
                        if (!LaunchInfo.bInternet)
                        {
                            Helper.Sdk.Aided.DestructionRole(panel.num, panel.name, API.Role.Account, Config.gameId, Config.serverId, "1", API.Role.Name, "1", delegate (JsonData info) {
                                // A null reply shows DeactivateAccountPanel031.
                                if (info == null)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel031"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                                    return;
                                }
                                string message = info["message"].ToString();
                                string s = info["msgcode"].ToString();
                                // A msgcode that parses to 1 is success and moves the panel to the
                                // last step. Anything else shows the server's message.
                                if (API.StringHelper.IntParse(s, 0) == 1)
                                {
                                    Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI5Event1, null);
                                    base.DispatchEvent(bEvent);
                                }
                                else
                                {
                                    API.CommonUI.ShowSystemText(message, Civilization.Lanuch.SystemText.SystemType.Text, false);
                                }
                            });
                        }
                        else
                        {
                            // Its reply is handled exactly like the other branch.
                            Helper.Sdk.Aided.DestructionRoleAccount(str2, Config.gameId, Config.serverId, "1", API.Role.Name, "1", panel.name, delegate (JsonData info) {
                                if (info == null)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel031"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                                    return;
                                }
                                string message = info["message"].ToString();
                                string s = info["msgcode"].ToString();
                                if (API.StringHelper.IntParse(s, 0) == 1)
                                {
                                    Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI5Event1, null);
                                    base.DispatchEvent(bEvent);
                                }
                                else
                                {
                                    API.CommonUI.ShowSystemText(message, Civilization.Lanuch.SystemText.SystemType.Text, false);
                                }
                            });
                        }
                    }
                }
                else
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel031"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                }
            }
        }

        private void OnHrefClick(string ChunkID)
        {
            if (!string.IsNullOrEmpty(ChunkID))
            {
                // The link text of the clicked chunk is opened as a URL as given, and only when it
                // is non-empty.
                Application.OpenURL(ChunkID);
            }
        }

        private void NextBtnClick()
        {
            // Without Config.bAppleID the button does nothing.
            if (Config.bAppleID)
            {
                Helper.Sdk.Aided.SignAppleLoginComplete(delegate (JsonData val) {
                    // A reply without "appleToken" shows DeactivateAccountPanel030 and sends
                    // nothing.
                    if (val.ContainsKey("appleToken"))
                    {
                        VarStore store = VarStore.CreateVarStore();
                        // Payload order: int 30, account ID, account, the role name as a wide
                        // string, loginStr, appleToken, then int 1.
                        store.AddInt(30);
                        store.AddInt(API.Role.AccountID);
                        store.AddString(API.Role.Account);
                        store.AddWideStr(API.Role.Name);
                        store.AddString(val["loginStr"].ToString());
                        store.AddString(val["appleToken"].ToString());
                        store.AddInt(1);
                        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, store);
                    }
                    else
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel030"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                    }
                });
            }
        }

        public override void OnStart()
        {
            this.mNextBtn = base.GetChild<CButton>("NextBtn");
            if (this.mNextBtn != null)
            {
                this.mNextBtn.onClick.AddListener(new UnityAction(this.NextBtnClick));
            }
            this.mCancelBtn = base.GetChild<CButton>("CancelBtn");
            if (this.mCancelBtn != null)
            {
                this.mCancelBtn.onClick.AddListener(new UnityAction(this.CancelBtnClick));
            }
            this.mContent = base.GetChild<TextPic>("Content");
            if (this.mContent != null)
            {
                // The content text can hold links, which OnHrefClick opens.
                this.mContent.text = API.Text.GetUIString("DeactivateAccountPanel010");
                this.mContent.onHrefClick.AddListener(new UnityAction<string>(this.OnHrefClick));
            }
            // Registered on each start. OnDestroy removes it with an equal delegate, so later pay
            // messages no longer reach this step.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_PAY, new NetReciveManager.OnCustom(this.OnGamePayCallBack));
        }
    }
}
