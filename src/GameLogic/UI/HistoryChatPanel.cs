/*
 * Shows one channel's messages by reusing ChatItemCell in a loop scroll. OnShow reads the title at
 * position 0 and the List of ChatData at 1, and refills the scroll each time the panel is shown.
 * The cells bubble their own ChatPanel ids; this panel adds no listener for them. The close button
 * sends a close event.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The messages of one chat channel: the channel's title and its messages (a title string
    /// and a List of ChatData in the store). The close button asks to close with 99001.
    /// </summary>
    public class HistoryChatPanel : IPanel
    {
        private CText mTitle;
        private Button mCloseBtn;
        private LoopVerticalScrollRect mChatScroll;

        public HistoryChatPanel() : base("HistoryChatPanel", true)
        {
        }

        public override void OnStart()
        {
            mTitle = GetChild<CText>("UIFrame/Title");
            mCloseBtn = GetChild<Button>("UIFrame/CloseBtn");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
            mChatScroll = GetChild<LoopVerticalScrollRect>("UIFrame/ChatScroll");
            if (mChatScroll != null)
            {
                mChatScroll.SetCellClass<ChatItemCell>();
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // With fewer than two entries nothing is updated, and the previous title and messages
            // stay.
            if (varStore == null || varStore.GetCount() < 2)
            {
                return;
            }
            if (mTitle != null)
            {
                mTitle.text = varStore.GetString(0);
            }
            // If entry 1 is not a List of ChatData, the title still changes but the old messages
            // stay.
            List<ChatData> list = varStore.GetObject(1) as List<ChatData>;
            if (mChatScroll != null && list != null)
            {
                mChatScroll.ClearCells();
                mChatScroll.SetObjectsToFill(new ArrayList(list));
                mChatScroll.RefillCells();
            }
        }

        private void OnClickClose()
        {
            // This is raised as a UIEvent, not a BubbleEvent like the other panels here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            if (mChatScroll != null)
            {
                // Clearing the cells also runs each ChatItemCell's Destroy, which unhooks its
                // buttons.
                mChatScroll.ClearCells();
                mChatScroll = null;
            }
            base.OnDestroy();
        }
    }
}
