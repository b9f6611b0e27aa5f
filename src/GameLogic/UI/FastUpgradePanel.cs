/*
 * Runs a one-click upgrade speed-up offer. Each Open queries the server and sets the price label,
 * and the reply handled in OnCustom sets the status text and decides whether the buy button can be
 * pressed. OnStart leaves the button non-interactable, so it becomes clickable only after a reply
 * with a positive cooldown while the main city level is at least 10. A hyperlink in the
 * description moves the city camera to a chunk and closes the welfare panel. OnDestroy removes the
 * click, hyperlink and server callbacks that OnStart added.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using UnityEngine;
using Civilization.Launch;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Manager;
using Civilization.Logic.InnerCity;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Civilization.Core.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class FastUpgradePanel : ISubUI
    {
        /// <summary>
        /// Payment config key used both for the price label in Open and for the purchase in
        /// OnClick.
        /// </summary>
        const string FastUpgradeItem = "40up98";

        private CButton mBtnGet;
        private CText mDayTxt;
        private CText mDesTxt;
        private TextPic mTextPic;
        private CText mPriceTxt;

        public FastUpgradePanel(GameObject go) : base(go) { }

        public override void OnStart()
        {
            base.OnStart();
            mBtnGet = GetChild<CButton>("BtnGet");
            if (mBtnGet != null)
            {
                mBtnGet.onClick.AddListener(OnClick);
                // The button stays disabled until OnCustom enables it.
                mBtnGet.interactable = false;
            }
            mDayTxt = GetChild<CText>("Day");
            mDesTxt = GetChild<CText>("DescBg/Notice");
            mTextPic = GetChild<TextPic>("Desc/Notice1");
            mPriceTxt = GetChild<CText>("BtnGet/Text");

            if (mTextPic != null)
            {
                mTextPic.hyperlinkColor = "#00FF00";
                mTextPic.text = API.Text.GetUIString("UI_Welfare_53");
                mTextPic.onHrefClick.AddListener(OnHrefClick);
            }

            // OnCustom receives the replies to the query sent in Open. The same id is unregistered
            // in OnDestroy.
            API.Recived.RegistCustomCallback(238, OnCustom);
        }

        /// <summary>
        /// The link text is a chunk id, resolved to a position through TaskDataService. posToGo
        /// stays at Vector3.zero when that service isn't running or can't be found.
        /// </summary>
        void OnHrefClick(string ChunkID)
        {
            if (!string.IsNullOrEmpty(ChunkID))
            {
                int chunk = ChunkID.IntParse(0);
                Vector3 posToGo = Vector3.zero;
                if (API.DataService.StateRunning<TaskDataService>())
                {
                    TaskDataService TasksTeamService = API.DataService.Get<TaskDataService>();
                    if (TasksTeamService != null)
                    {
                        posToGo = TasksTeamService.GetInnerCityChunckPosition(chunk);
                    }
                }
                // Inside the main city the camera jumps directly, using only x and y of the
                // position and adding an RtsCameraControl if the camera has none. Anywhere else,
                // the city scene is loaded with the position.
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    UnityEngine.Camera mCamera = API.Camera.MainCityCamera;
                    if (mCamera != null)
                    {
                        RtsCameraControl rtsCameraControl = mCamera.GetComponent<RtsCameraControl>();
                        if (rtsCameraControl == null)
                        {
                            rtsCameraControl = mCamera.gameObject.AddComponent<RtsCameraControl>();
                        }

                        if (rtsCameraControl != null)
                        {
                            rtsCameraControl.JumpTo(new Vector3(posToGo.x, posToGo.y, 0), false);
                        }
                    }
                }
                else
                {
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, posToGo);
                }
            }
            // This runs even for an empty link, so any link click closes the welfare panel.
            API.UIService.Close<WelfarePanelService>();
        }

        public void OnCustom(VarStore args)
        {
            // Fields are read in order starting at position 2: first the message kind, then ints
            // specific to that kind. The first two values are not read here.
            int index = 2;
            SPEED_UPGRADE_SC_QUERY MsgId = (SPEED_UPGRADE_SC_QUERY)args.GetInt(index++);
            switch (MsgId)
            {
                case SPEED_UPGRADE_SC_QUERY.SPEED_UPGRADE_SC_QUERY_BUY:
                    int buyResult = args.GetInt(index++);
                    int outPutResID = args.GetInt(index++);
                    int curCD = args.GetInt(index++);

                    if (mDesTxt != null)
                    {
                        mDesTxt.text = API.Text.GetUIString("UI_Welfare_50", outPutResID);
                    }
                    // A cooldown of zero or less disables the button and shows the finished text.
                    // Otherwise the level check applies before the button is enabled.
                    if (curCD <= 0)
                    {
                        if (mBtnGet != null)
                        {
                            mBtnGet.interactable = false;
                        }
                        if (mDayTxt != null)
                        {
                            mDayTxt.text = API.Text.GetUIString("UI_Welfare_52", outPutResID);
                        }
                    }
                    else
                    {
                        if (API.Role.MainCityLevel < 10)
                        {
                            //等級達到主城10級時即可進行一鍵升級加速
                            if (mBtnGet != null)
                            {
                                mBtnGet.interactable = false;
                            }
                            if (mDayTxt != null)
                            {
                                mDayTxt.text = API.Text.GetUIString("UI_Welfare_55");
                            }
                            // Returning here leaves mDayTxt showing the level notice instead of
                            // the purchase details.
                            return;
                        }
                        if (mBtnGet != null)
                        {
                            // Reactivates the button object and also enables it. This branch is
                            // the only place that makes the button clickable.
                            mBtnGet.gameObject.SetActive(true);
                            mBtnGet.interactable = true;
                        }
                        if (mDayTxt != null)
                        {
                            mDayTxt.text = API.Text.GetUIString("UI_Welfare_51", buyResult, outPutResID, curCD);
                        }
                    }
                    break;
                case SPEED_UPGRADE_SC_QUERY.SPEED_UPGRADE_SC_UPDATE_HERO:
                    int updateResult = args.GetInt(index++);
                    // Only a result of 1 shows the notice, and any other value is ignored.
                    if (updateResult == 1)
                    {
                        API.CommonUI.ShowSystemText("UI_Welfare_54", SystemType.Text);
                    }
                    break;
            }
        }
        public override void Open(VarStore store)
        {
            base.Open(store);
            // Each Open sends a fresh query, so the button state and the texts are rebuilt from
            // the reply rather than kept from the previous opening.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)SPEED_UPGRADE_CS_QUERY.SPEED_UPGRADE_CS_QUERY_BUY);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SPEED_UPGRADE, args);

            PaymentConfigData paymentConfigData = Helper.shopHelper.GetPaymentConfigData(FastUpgradeItem);
            if (paymentConfigData!=null)
            {
                // Steam builds use GetSteamShowPrice and others use ShowPrice. A missing config
                // entry leaves the label unchanged.
                if (LaunchInfo.bSteam)
                {
                    mPriceTxt.text = paymentConfigData.GetSteamShowPrice();
                }
                else
                {
                    mPriceTxt.text = paymentConfigData.ShowPrice;
                }                
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            if (mBtnGet != null)
            {
                mBtnGet.onClick.RemoveListener(OnClick);
                mBtnGet = null;
            }
            if (mTextPic != null)
            {
                mTextPic.onHrefClick.RemoveListener(OnHrefClick);
                mTextPic = null;
            }

            API.Recived.UnRegistCustomCallback(238, OnCustom);

            base.OnDestroy();
        }

        void OnClick()
        {
            PaymentConfigData paymentConfigData = Helper.shopHelper.GetPaymentConfigData(FastUpgradeItem);
            if (paymentConfigData!=null)
            {   
                GamePay.PayResult result = Helper.Sdk.Gamepay.Pay(paymentConfigData);
            }
        }

        /// <summary>
        /// Request kinds sent to the server, written as an int in Open.
        /// </summary>
        private enum SPEED_UPGRADE_CS_QUERY
        {
            SPEED_UPGRADE_CS_QUERY_BUY = 1,
        }

        /// <summary>
        /// Reply kinds, read in OnCustom from the third value of a reply.
        /// </summary>
        private enum SPEED_UPGRADE_SC_QUERY
        {
            SPEED_UPGRADE_SC_QUERY_BUY = 1,
            SPEED_UPGRADE_SC_UPDATE_HERO = 2,
        }
    }
}
