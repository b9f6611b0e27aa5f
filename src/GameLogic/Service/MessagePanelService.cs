/*
 * Shows modal message boxes through a MessagePanel on the highest UI layer. The panel is created
 * in Start, but ShowMsgPanel can be called before the panel raises its start event. Until then,
 * the call's arguments are written into mCache, and only the latest call is kept.
 * OnPaneStartHandler sets bstart and replays the cached call once. Closing hides the panel and
 * starts serviceDelayAction, each shown message resets it, and DelayDestroy, the IDelayDestroy
 * entry point, calls Stop.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.GameLogic.UI;
    using Civilization.Launch.Event;
    using Civilization.GameLogic.Utils;
    using Civilization.Core.Helpers;
    using UnityEngine;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;

    public class MessagePanelService:BaseService,IDelayDestroy
    {
        public bool Destroied
        {
            get;
            set;
        }

        private MessagePanel mPanel;
        private Civilization.GameLogic.Utils.ServiceDelayAction serviceDelayAction;
        /// <summary>
        /// Holds one pending ShowMsgPanel call as eleven values in a fixed order, which
        /// OnPaneStartHandler reads back in that same order.
        /// </summary>
        private VarStore mCache= VarStore.CreateVarStore();
        private bool bstart;

        public override bool Create()
        {
            if (base.Create())
            {
               // serviceDelayAction is created once per Create and is started on close, reset on
               // each message and destroyed in Destroy.
               serviceDelayAction = new ServiceDelayAction(this, 60);
               return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanelHighest<MessagePanel>(varStore,true);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_START, OnPaneStartHandler);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnPanelCloseHandler);
                return true;
            }
            return false;
        }

        private void OnPaneStartHandler(BubbleEventBase bEvent)
        {
            bstart = true;

            if (mCache!=null&& mCache.GetCount() > 0)
            {
                //pos 0
                mCache.Position= 0;

                string text = mCache.GetString();
                MessageBoxType type = (MessageBoxType)mCache.GetInt();
                MessagePanel.MsgOkCallBack okCall = mCache.GetObject() as MessagePanel.MsgOkCallBack;
                VarStore okParams = mCache.GetObject() as VarStore;
                MessagePanel.MsgOkCallBack cancelCall = mCache.GetObject() as MessagePanel.MsgOkCallBack;
                VarStore cancelParams = mCache.GetObject() as VarStore ;
                string confrContent = mCache.GetString();
                string cancelContent = mCache.GetString();
                string titleContent = mCache.GetString();
                bool showTipToggle = mCache.GetBool();
                bool alwaysShow = mCache.GetBool();
                // Clearing after reading means the cached call is replayed once, even if the start
                // event fires again.
                mCache.Clear();

                ShowMsgPanel(text, type, okCall, okParams, cancelCall, cancelParams, confrContent, cancelContent, titleContent, showTipToggle, alwaysShow);
            }
        }

        private void OnPanelCloseHandler(BubbleEventBase bEvent)
        {
            serviceDelayAction.Start();
            if (mPanel!= null)
            {
                mPanel.OnHide();
            }
        }
 
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_START, OnPaneStartHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnPanelCloseHandler);
                Helper.GUI.DestroyPanel<MessagePanel>();
                mPanel = null;
                // With bstart false again, calls made after the next Start are cached until that
                // panel raises its start event.
                bstart = false;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                serviceDelayAction.Destroy();
                    Destroied= true;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        #region 业务逻辑
        /// <summary>
        /// 显示弹框面板
        /// </summary>
        public void ShowMsgPanel(string text, MessageBoxType type = MessageBoxType.OK, MessagePanel.MsgOkCallBack okCall = null, VarStore okParams = null, MessagePanel.MsgOkCallBack cancelCall = null, VarStore cancelParams = null, string confrContent = "", string cancelContent = "", string titleContent = "", bool showTipToggle = false, bool alwaysShow = false)
        {
            if (mPanel != null)
            {
                if (bstart)
                {
                    if (!mPanel.IsShow())
                    {
                        mPanel.OnShow();
                    }
                    mPanel.ShowMsgPanel(text, type, okCall, okParams, cancelCall, cancelParams, confrContent, cancelContent, titleContent, showTipToggle, alwaysShow);
                    serviceDelayAction.Reset();
                }
                else
                {
                    // Clearing before writing means a second early call replaces the first, so
                    // only the latest message is shown once the panel starts.
                    mCache.Clear();
                    mCache.AddString(text);
                    mCache.AddInt((int)type);
                    mCache.AddObject(okCall);
                    mCache.AddObject(okParams);
                    mCache.AddObject(cancelCall);
                    mCache.AddObject(cancelParams);
                    mCache.AddString(confrContent);
                    mCache.AddString(cancelContent);
                    mCache.AddString(titleContent);
                    mCache.AddBool(showTipToggle);
                    mCache.AddBool(alwaysShow);
                  
                }
             
            }
        }

        #endregion

        public void DelayDestroy()
        {
            Stop();
        }
    }
}
