/*
 * Drives a rebate sub-view with an amount label, a check button and a claim button. Both buttons
 * send the same custom client message, differing only in the sub-type int at its head. The
 * server's replies come back through the callback registered under 602, where a sub-type 0 reply
 * updates the label. The claim button's enabled state follows the role's RechargeFlag, set once in
 * OnStart and then tracked through BindProp, and OnDestroy undoes the callback, the property
 * binding and both button listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Core.Helpers;
using UnityEngine.Events;
using Civilization.GameLogic.Define;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 返利
    /// </summary>
    public class FanLiPart : ISubUI
    {
        private NumText mtxtNum;
        private CButton mBtnGet;

        private CButton mBtnCheck;

        /// <summary>
        /// These values are written as the first int of the outgoing message and compared against
        /// index 2 of each reply, so they are part of the exchange with the server and renumbering
        /// them changes what is sent.
        /// </summary>
        private enum GLOBAL_EAI_SUB
        {
            //请求返利
            REQUEST_GLOBAL_EAI_GIFT = 0,
            //领取返利
            GET_GLOBAL_EAI_GIFT = 1,
        }

        public FanLiPart(GameObject go) : base(go, 0, false, false)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            mtxtNum = this.GetChild<NumText>("txtReward/txtNum");
            if (null != mtxtNum)
            {
                // The label shows 0 until a reply with an amount arrives.
                mtxtNum.Num = 0;
            }

            mBtnCheck = this.GetChild<CButton>("BtnCheck");
            if (null != mBtnCheck)
            {
                mBtnCheck.onClick.AddListener(this.OnBtnCheckClick);   // 查看返利
            }

            mBtnGet = this.GetChild<CButton>("BtnGet");
            if (null != mBtnGet)
            {
                mBtnGet.onClick.AddListener(this.OnBtnGetClick);      // 领取返利

                // A flag of 1 disables claiming and any other value enables it, the same rule
                // IsRechargeFlag applies on later changes.
                if(API.Role.IsRechargeFlag == 1)
                {
                    mBtnGet.interactable = false;
                }
                else
                {
                    mBtnGet.interactable = true;
                }
            }

            // OnDestroy unregisters this handler with the same id and the same delegate.
            API.Recived.RegistCustomCallback(602, OnEventHandler);

            API.Role.BindProp("RechargeFlag", IsRechargeFlag,false);
        }

        /// <summary>
        /// 打开UI
        /// </summary>
        /// <param name="store"></param>
        public override void Open(VarStore store)
        {
            base.Open(store);

            // Reopening resets the label to 0, so an amount shows again only after the check
            // button brings a new reply.
            if(null != mtxtNum)
            {
                mtxtNum.Num = 0;
            }
        }

        public override void Close(){
            base.Close();
        }

        public override void OnDestroy()
        {
            API.Role.UnBindProp("RechargeFlag", IsRechargeFlag);

            API.Recived.UnRegistCustomCallback(602, OnEventHandler);

            if(null != mBtnCheck)
            {
                mBtnCheck.onClick.RemoveListener(this.OnBtnCheckClick);
                this.mBtnCheck = null;
            }
            
            if(null != mBtnGet)
            {
                mBtnGet.onClick.RemoveListener(this.OnBtnGetClick);
                this.mBtnGet = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// On a flag of 1 the label is zeroed and the button disabled; otherwise the button is
        /// re-enabled but the label is left as it was.
        /// </summary>
        void IsRechargeFlag()
        {
            if(API.Role.IsRechargeFlag == 1)
            {
                if(null != mtxtNum)
                {
                    mtxtNum.Num = 0;
                }
                if(null != mBtnGet)
                {
                    mBtnGet.interactable = false;
                }
            }
            else
            {
                if(null != mBtnGet)
                {
                    mBtnGet.interactable = true;
                }
            }
        }

        private void OnEventHandler(VarStore args)
        {
            // The sub-type sits at index 2 and its value at index 3. For example, a reply holding
            // 0 at index 2 and 150 at index 3 sets the label to 150; replies with any other
            // sub-type, including 1, fall through the switch and change nothing.
            var index = 2;
            var eventType = args.GetInt(index++);
            switch (eventType)
            {
                case (int)GLOBAL_EAI_SUB.REQUEST_GLOBAL_EAI_GIFT:
                    {
                        var num = args.GetInt(index);
                        if (null != mtxtNum)
                        {
                            mtxtNum.Num = num;
                        }
                    }
                    break;
            }
        }

        private void OnBtnCheckClick()
        {
            // The request carries only the sub-type; the amount arrives later through
            // OnEventHandler.
            var store = VarStore.CreateVarStore();
            store.AddInt((int)GLOBAL_EAI_SUB.REQUEST_GLOBAL_EAI_GIFT);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_REQUEST_GIFT, store);

        }

        private void OnBtnGetClick()
        {
            // Claiming changes nothing locally; the button's state moves only when RechargeFlag is
            // updated.
            var store = VarStore.CreateVarStore();
            store.AddInt((int)GLOBAL_EAI_SUB.GET_GLOBAL_EAI_GIFT);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_REQUEST_GIFT, store);
        }
    }
}
