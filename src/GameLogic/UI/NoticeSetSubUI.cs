/*
 * Builds the push-notification settings screen: one toggle row per notice topic, plus a panel
 * showing whether a push token is held. Rows come from NoticeDataService, each toggle change sends
 * a custom push message, and service update events redraw the rows from the service's list. The
 * token panel reads Helper.Sdk.Login.UWPPushToken at start and again whenever the global
 * NoticeToken event fires. When a token is present, that handler reports it to the server. The
 * get-token button sends a request to native code.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Row for one NoticeData; mNoticeData keeps the bound item so a toggle change knows which
    /// topic it belongs to.
    /// </summary>
    public class NoticeSetSubUIScrollItem : ScrollCellBase
    {
        private NoticeData mNoticeData;
        private CToggle mNoticeToggle;
        private CText mTitle;
        public override void Init()
        {
            mNoticeToggle = this.GetChild<CToggle>("Toggle");
            if (mNoticeToggle!=null)
            {
                mNoticeToggle.onValueChanged.AddListener(OnNoticeHandler);
            }
            
            mTitle = this.GetChild<CText>("title");
        }

        /// <summary>
        /// State 0 means enabled: the toggle is on only for NoticeState 0 and off for any other
        /// state. The title key is UI_SystemSetting_Push_ followed by the NoticeID.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mNoticeData = value as NoticeData;
            if (mNoticeData!=null)
            {
                if (mTitle!=null)
                {
                    mTitle.text = API.Text.GetUIString(API.StringHelper.StringBuilder("UI_SystemSetting_Push_", mNoticeData.NoticeID));
                }

                if (mNoticeToggle!=null)
                {
                    mNoticeToggle.isOn = mNoticeData.NoticeState == 0;
                }
            }
        }

        /// <summary>
        /// Sends ints in this order: 2, the NoticeID, then 0 when switched on or 1 when off, the
        /// same encoding SetData reads from NoticeState. Nothing is sent before SetData has bound a
        /// row.
        /// </summary>
        private void OnNoticeHandler(CToggle toggle)
        {
            if (toggle!=null&&mNoticeData!=null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(2);
                varStore.AddInt(mNoticeData.NoticeID);
                varStore.AddInt(toggle.isOn ? 0 : 1);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUSH, varStore);
            }
        }
        
        /// <summary>
        /// All toggle listeners are removed, not just OnNoticeHandler.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (mNoticeToggle!=null)
            {
                mNoticeToggle.onValueChanged.RemoveAllListeners();
                mNoticeToggle = null;
            }
            
        }
    }

    public class NoticeSetSubUI : ISubUI
    {
        private LoopVerticalScrollRect mScroll;
        private CButton mGetTokenBtn; 
        private CText mTokenVal;
        public NoticeSetSubUI(GameObject obj)
            : base(obj)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mScroll = this.GetChild<LoopVerticalScrollRect>("Scroll");
            if (mScroll!=null)
            {
                mScroll.SetCellClass<NoticeSetSubUIScrollItem>();
                
                // Rows and the update listener are only set up when the service is already running
                // at start; a service started later is not picked up by this screen.
                if (API.DataService.StateRunning<NoticeDataService>())
                {
                    NoticeDataService nds = API.DataService.Get<NoticeDataService>();
                    if (nds!=null)
                    {
                        nds.AddEventListener(NoticeDataService.NoticeDataServiceUpdateEvent,OnBubbleEventHandler);

                        List<NoticeData> data = nds.GetNoticaData();
                        if (data!=null)
                        {
                            mScroll.SetObjectsToFill(new System.Collections.ArrayList(data));
                        }
                    }
                }
            }

            mGetTokenBtn = this.GetChild<CButton>("TokenStatus/CButton");
            if (mGetTokenBtn!=null)
            {
                mGetTokenBtn.onClick.AddListener(OnGetTokenBtnClick);
            }
            
            // The text uses key UI_SystemSetting_49 with the button hidden when a token is held.
            // It uses UI_SystemSetting_48 with the button shown when the token is null or empty.
            mTokenVal = this.GetChild<CText>("TokenStatus/val");
            if (mTokenVal!=null)
            {
                if (!string.IsNullOrEmpty(Helper.Sdk.Login.UWPPushToken))
                {
                    mTokenVal.text = API.Text.GetUIString("UI_SystemSetting_49");
                    if (mGetTokenBtn!=null)
                    {
                        mGetTokenBtn.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mTokenVal.text = API.Text.GetUIString("UI_SystemSetting_48");
                    if (mGetTokenBtn!=null)
                    {
                        mGetTokenBtn.gameObject.SetActive(true);
                    }
                }
            }
            
            // Registered even when the list is missing, so token updates reach this screen for its
            // whole life; OnDestroy removes it.
            API.Event.Add(EventDefine.NoticeToken,OnNoticeTokenHanlder);
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
        }

        public override void OnDestroy()
        {
            // Mirrors OnStart: the update listener is only removed if the service is still
            // running.
            if (API.DataService.StateRunning<NoticeDataService>())
            {
                NoticeDataService nds = API.DataService.Get<NoticeDataService>();
                if (nds!=null)
                {
                    nds.RemoveEventListener(NoticeDataService.NoticeDataServiceUpdateEvent,OnBubbleEventHandler);
                }
            }

            if (mGetTokenBtn!=null)
            {
                mGetTokenBtn.onClick.RemoveListener(OnGetTokenBtnClick);
                mGetTokenBtn = null;
            }
            
            API.Event.Remove(EventDefine.NoticeToken,OnNoticeTokenHanlder);
            base.OnDestroy();
        }

        public void OnBubbleEventHandler(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            // Only events carrying data trigger a redraw. The rows are taken again from the
            // service's list, so topics added since the screen opened come in too.
            if (be!=null&&be.data!=null)
            {
                if (mScroll!=null)
                {
                    NoticeDataService nds = API.DataService.Get<NoticeDataService>();
                    List<NoticeData> data = nds!=null ? nds.GetNoticaData() : null;
                    if (data!=null)
                    {
                        mScroll.SetObjectsToFill(new System.Collections.ArrayList(data));
                    }
                    mScroll.RefreshCells();
                }
            }
        }
        
        /// <summary>
        /// The click only sends the request to native code; the screen itself changes in
        /// OnNoticeTokenHanlder when NoticeToken fires.
        /// </summary>
        private void OnGetTokenBtnClick()
        {
            InterOp.SendMessageToNative(4,"GetToken");
        }
        
        /// <summary>
        /// Reads the token from the SDK login state, not from the event. With a token, the UI shows
        /// the held state and the server gets, in order: the token notice type, the current
        /// language version, the get-token option, the UWP client type, the INFO control value and
        /// the token string. Without one, the button and the 48 text return and nothing is sent.
        /// </summary>
        private void OnNoticeTokenHanlder(ObjectEvent oEvent)
        {
            if (!string.IsNullOrEmpty(Helper.Sdk.Login.UWPPushToken))
            {
                if (mGetTokenBtn!=null)
                {
                    mGetTokenBtn.gameObject.SetActive(false);
                }

                if (mTokenVal!=null)
                {
                    mTokenVal.text = API.Text.GetUIString("UI_SystemSetting_49");
                }
                
                VarStore store = VarStore.CreateVarStore();
                store.AddInt((int)PushPanelNoticeType.NoticeType_Token);
                store.AddInt((int)Launch.Language.Language.LanguageVersion);

                store.AddInt((int)PushNoticeMsgInfo.OPT_GET_TOKEN);
                store.AddInt((int)ClientType.CLIENT_UWP);
                store.AddInt((int) CtlPushSet.INFO);
                
                store.AddString(Helper.Sdk.Login.UWPPushToken);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUSH, store);
            }
            else
            {
                if (mGetTokenBtn!=null)
                {
                    mGetTokenBtn.gameObject.SetActive(true);
                }

                if (mTokenVal!=null)
                {
                    mTokenVal.text = API.Text.GetUIString("UI_SystemSetting_48");
                }
            }
        }
    }
}
