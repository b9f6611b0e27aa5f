/*
 * Draws one ChatData inside a reused scroll cell and turns its three buttons into bubble events.
 * Init looks up the children once and hooks up the buttons. SetData then runs each time the cell
 * is given a message and sets every field again. The click handlers read the message that SetData
 * last stored and pack it into a VarStore under ids that come from virtual properties. A subclass
 * can therefore raise its own ids and keep the same layout and payloads. Destroy unhooks the
 * buttons and drops the message.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One chat message in the chat panel: the speaker's portrait, name and alliance tag, the text
    /// (or its translation once translated) and the time. Tapping the portrait asks for the
    /// speaker's details (the message, portrait id and frame id), tapping a shared position asks
    /// to go there (x, y), and the translate button asks to translate the message.
    /// </summary>
    public class ChatItemCell : ScrollCellBase
    {
        /// <summary>
        /// These are looked up by path in Init, and any of them may be missing from the prefab, so
        /// every use checks for null first.
        /// </summary>
        private Button mHeadBtn;
        private CImage mHeadIcon;
        private CImage mHeadFrame;
        private CText mName;
        private ImageText mContent;
        private CText mTime;
        private Button mShareBtn;
        private Button mTranslateBtn;

        /// <summary>
        /// Null until SetData gets a ChatData, and the click handlers do nothing while it is null.
        /// </summary>
        protected ChatData mChatData;

        /// <summary>
        /// This is virtual so a subclass can bubble its own id; by default it uses ChatPanel's id.
        /// </summary>
        protected virtual int ClickItemEvent
        {
            get { return ChatPanel.ONCLICKITEM; }
        }

        protected virtual int SharePointEvent
        {
            get { return ChatPanel.OnSHAREPOINT; }
        }

        protected virtual int TranslationEvent
        {
            get { return ChatPanel.ONCLICKTRANSLATION; }
        }

        public override void Init()
        {
            mHeadBtn = GetChild<Button>("Head");
            mHeadIcon = GetChild<CImage>("Head/Icon");
            mHeadFrame = GetChild<CImage>("Head/Frame");
            mName = GetChild<CText>("Name");
            mContent = GetChild<ImageText>("Content/Text");
            mTime = GetChild<CText>("Time");
            mShareBtn = GetChild<Button>("Content/ShareBtn");
            mTranslateBtn = GetChild<Button>("TranslateBtn");
            if (mHeadBtn != null)
            {
                mHeadBtn.onClick.AddListener(OnClickHead);
            }
            if (mShareBtn != null)
            {
                mShareBtn.onClick.AddListener(OnClickShare);
            }
            if (mTranslateBtn != null)
            {
                mTranslateBtn.onClick.AddListener(OnClickTranslate);
            }
        }

        /// <summary>
        /// A value that is not a ChatData sets mChatData to null and returns. The labels keep the
        /// previous message's text, but the buttons stop doing anything.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mChatData = value as ChatData;
            if (mChatData == null)
            {
                return;
            }
            if (mName != null)
            {
                // For example, GuildShort "ABC" and Name "Hero" give "[ABC]Hero"; an empty or null
                // tag gives just the name.
                mName.text = string.IsNullOrEmpty(mChatData.GuildShort)
                    ? mChatData.Name
                    : API.StringHelper.StringBuilder("[", mChatData.GuildShort, "]", mChatData.Name);
            }
            if (mContent != null)
            {
                // Only the TranslatedSuccess state shows the translated text; every other state
                // shows the original Context.
                bool translated = mChatData.ShowTranslationContent == TranslationDataManager.TranslationState.TranslatedSuccess;
                mContent.text = translated ? mChatData.TranslationContent : mChatData.Context;
            }
            if (mTime != null)
            {
                mTime.text = mChatData.strTimer;
            }
            if (mHeadIcon != null)
            {
                API.UITools.SetPortrait(mHeadIcon, mChatData.HeadIcon);
            }
            if (mHeadFrame != null)
            {
                API.UITools.SetHeadFrame(mHeadFrame, mChatData.HeadFrame);
            }
            if (mShareBtn != null)
            {
                // Both buttons are shown or hidden on every call, so a reused cell does not keep
                // the buttons of its last message.
                mShareBtn.gameObject.SetActive(mChatData.SharePosition);
            }
            if (mTranslateBtn != null)
            {
                mTranslateBtn.gameObject.SetActive(mChatData.CanTranslate);
            }
        }

        private void OnClickHead()
        {
            if (mChatData == null)
            {
                return;
            }
            // The listener reads by position: the ChatData at 0, the portrait id as a string at 1,
            // and the frame id as an int at 2.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mChatData);
            varStore.AddString(mChatData.HeadIcon.ToString());
            varStore.AddInt(mChatData.HeadFrame);
            DispatchEvent(new BubbleEvent(ClickItemEvent, varStore));
        }

        private void OnClickShare()
        {
            // This also checks SharePosition, so a message without a shared position never sends
            // coordinates, even if the button was left visible.
            if (mChatData == null || !mChatData.SharePosition)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            // X goes in at 0 and Y at 1.
            varStore.AddInt(mChatData.SharePosX);
            varStore.AddInt(mChatData.SharePosY);
            DispatchEvent(new BubbleEvent(SharePointEvent, varStore));
        }

        private void OnClickTranslate()
        {
            if (mChatData == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mChatData);
            DispatchEvent(new BubbleEvent(TranslationEvent, varStore));
        }

        public override void Destroy()
        {
            if (mHeadBtn != null)
            {
                mHeadBtn.onClick.RemoveListener(OnClickHead);
            }
            if (mShareBtn != null)
            {
                mShareBtn.onClick.RemoveListener(OnClickShare);
            }
            if (mTranslateBtn != null)
            {
                mTranslateBtn.onClick.RemoveListener(OnClickTranslate);
            }
            // Clearing the message makes any click that still arrives return early.
            mChatData = null;
            base.Destroy();
        }
    }
}
