/*
 * Shows a general message box on the highest UI layer. A message requested before the panel
 * reports that it has started is queued in mCache. The panel's start event replays that cached
 * message, and later messages are shown directly. Closing the panel hides it and starts the delay
 * action. Each shown message calls Reset on that action. DelayDestroy stops the service, which
 * destroys the panel and clears the started flag. Destroy disposes of the delay action and sets
 * Destroied.
 */
using System.Text;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
namespace Civilization.GameLogic.Service
{
    public class BigMessagePanelService : BaseService, IDelayDestroy
    {
        BigMessagePanel mPanel;
        public bool Destroied { get; set; }
        GameLogic.Utils.ServiceDelayAction serviceDelayAction;
        /// <summary>
        /// Set by the panel's start event and cleared in Stop. While it is false, messages are
        /// cached and not shown.
        /// </summary>
        bool bstart = false;
        /// <summary>
        /// Holds at most one pending message. Each cached call clears the store first, so if two
        /// messages arrive before start, only the second is shown.
        /// </summary>
        VarStore mCache = VarStore.CreateVarStore();
        public BigMessagePanelService() : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // This is created only in Create. OnPanelCloseHandler, ShowMsgPanel and Destroy
                // all use it without a null check.
                serviceDelayAction = new GameLogic.Utils.ServiceDelayAction(this, 60);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanelHighest<BigMessagePanel>(varStore, true);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_START, OnPaneStartHandler);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnPanelCloseHandler);
                return true;
            }
            return false;
        }

        void OnPaneStartHandler(BubbleEventBase bEvent)
        {
            bstart = true;
            if(mCache != null && mCache.GetCount()>0)
            {
                // The position is rewound so that reads start at the first entry. They must follow
                // the write order in ShowMsgPanel: text, type, four objects, then three strings.
                mCache.Position = 0;
                var text = mCache.GetString();
                var type = (MessageBoxType)mCache.GetInt();
                var okCall = mCache.GetObject() as BigMessagePanel.MsgOkCallBack;
                var okParams = mCache.GetObject() as VarStore;
                var cancelCall = mCache.GetObject() as BigMessagePanel.MsgOkCallBack;
                var cancelParams = mCache.GetObject() as VarStore;
                var confrContent = mCache.GetString();
                var cancelContent = mCache.GetString();
                var titleContent = mCache.GetString();
                // The cache is cleared before replaying. Because bstart is already true,
                // ShowMsgPanel shows the message instead of caching it again.
                mCache.Clear();
                ShowMsgPanel(text, type, okCall, okParams, cancelCall, cancelParams, confrContent, cancelContent, titleContent);
                
            }
        }

        void OnPanelCloseHandler(BubbleEventBase bEvent)
        {
            // The panel is only hidden here. The service stays running, so a new message can
            // re-show the same panel.
            serviceDelayAction.Start();
            if (mPanel != null)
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
                Helper.GUI.DestroyPanel<BigMessagePanel>();
                mPanel = null;
                // After a restart, messages are cached again until the new panel raises its start
                // event.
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
                Destroied = true;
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

        /// <summary>
        /// 显示通用信息框，可设定：
        /// 1. 可以添加自定义按钮，点击某按钮无论是否关闭窗口均调用按钮回调
        /// 2. 某按钮可带参数
        /// 3. 消息类型
        /// 4. 可以添加描述信息
        /// </summary>
        public void ShowMsgPanel(string text, MessageBoxType type = MessageBoxType.OK, BigMessagePanel.MsgOkCallBack okCall = null, VarStore okParams = null, BigMessagePanel.MsgOkCallBack cancelCall = null, VarStore cancelParams = null, string confrContent = "", string cancelContent="", string titleContent = "")
        {
            // With no panel, because the service has not started or has been stopped, the message
            // is dropped and not cached.
            if (mPanel != null)
            {
                if (bstart)
                {
                    // The close handler may have hidden the panel, so it is shown again before the
                    // new text is applied.
                    if(!mPanel.IsShow())
                    {
                        mPanel.OnShow(null);
                    }
                    mPanel.ShowMsgPanel(text, type, okCall, okParams, cancelCall, cancelParams, confrContent, cancelContent, titleContent);
                    serviceDelayAction.Reset();
                }
                else
                {
                    // The cache is cleared first so that it holds exactly one message in the fixed
                    // field order read by OnPaneStartHandler.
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
                }
            }
        }

        /// <summary>
        /// This member of IDelayDestroy only stops the service. The delay action and the service
        /// object remain until Destroy.
        /// </summary>
        public void DelayDestroy()
        {
            this.Stop();
        }
    }
}
