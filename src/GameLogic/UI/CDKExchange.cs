/*
 * Sends a typed code to the server for exchange, with a short guard against repeated clicks.
 * OnStart caches the button and the input field and hooks up the click handler, and OnDestroy
 * removes that listener.
 */
using Civilization.Core.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using UnityEngine.UI.Extends;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class CDKExchange : ISubUI
    {
        private CButton mBtnGet;
        private CInputField mInput;
        public CDKExchange(GameObject go) : base(go) { }

        public override void OnStart()
        {
            base.OnStart();
            mBtnGet = GetChild<CButton>("BtnGet");
            if (mBtnGet != null)
            {
                mBtnGet.onClick.AddListener(OnClick);
            }
            mInput = GetChild<CInputField>("InputField/Input");
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            if(mBtnGet != null)
            {
                mBtnGet.onClick.RemoveListener(OnClick);
                mBtnGet = null;
            }

            base.OnDestroy();
        }

        void OnClick()
        {
            // Each click disables the button for one second, and a named timer re-enables it. The
            // callback checks mBtnGet again because OnDestroy may have set it to null in the
            // meantime.
            if(mBtnGet!=null)
            {
                mBtnGet.interactable = false;
                Helper.Timer.CreateNormalTimer("CDKExchangeGetBtn", 1f, (varStore)=> 
                {
                    if(mBtnGet!=null)
                    {
                        mBtnGet.interactable = true;
                    }
                });
            }

            if(mInput!=null)
            {
                // Only the message is shown in this case, and nothing goes to the server.
                if(string.IsNullOrEmpty(mInput.text))
                  {
                    //输入不能为空
                    string text = API.Text.GetUIString("CDKExchange001");
                    API.CommonUI.ShowSystemText(text, SystemType.Text);
                }
                else
                {
                    // The payload is the int 10 followed by the code as a wide string, in that
                    // order, sent on the pay custom message.
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(10);
                    store.AddWideStr(mInput.text);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, store);
                }
            }
        }
    }
}
