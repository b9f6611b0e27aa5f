/*
 * Fills one reusable list cell from whichever of two data types it is given and reports taps to
 * the mail panel. SetData chooses by type test. A mail shows its title, sender and formatted post
 * time with unread and attachment markers, and a conversation shows its newest message. Any other
 * value changes no text. The null-checked helpers let the cell work with prefabs that lack some of
 * these children.
 */
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One line of the mail panel's list: a mail (its title, sender, post date, and whether it is
    /// unread and has an attachment left) or a private conversation (the other player and the
    /// last message, marked while unread). Tapping it bubbles MailPanel.OPEN_Mail_INFO with the
    /// line's object.
    /// </summary>
    public class MailCell : ScrollCellBase
    {
        private Button mButton;
        private CText mTitle;
        private CText mSender;
        private CText mTime;
        private GameObject mUnread;
        private GameObject mAttach;
        private GameObject mSelected;

        public override void Init()
        {
            mButton = GetChild<Button>("Button");
            mTitle = GetChild<CText>("Button/Title");
            mSender = GetChild<CText>("Button/Sender");
            mTime = GetChild<CText>("Button/Time");
            mUnread = GetChild("Button/Unread");
            mAttach = GetChild("Button/Attach");
            mSelected = GetChild("Button/Selected");
            if (mButton != null)
            {
                mButton.onClick.AddListener(OnClick);
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            MailData mail = value as MailData;
            FriendChatData chat = value as FriendChatData;
            if (mail != null)
            {
                // System mails hold text keys for title and sender, which are resolved through
                // GetUIString; player mails show them exactly as written.
                bool system = MailDataService.IsSystemMail(mail.eMailType);
                SetText(mTitle, system ? API.Text.GetUIString(mail.strMailTitle) : mail.strMailTitle);
                SetText(mSender, system ? API.Text.GetUIString(mail.strSendName) : mail.strSendName);
                DateTime time = API.GameTime.ConvertSecsToServerDataTime(mail.lPostTime);
                // The post time arrives in server seconds and is converted first, then shown as
                // four-digit year, month and day, followed by 24-hour hours and minutes.
                SetText(mTime, time.ToString("yyyy-MM-dd HH:mm"));
                SetActive(mUnread, !mail.bReadFlag);
                // The attachment marker needs both a non-empty item string and an unpicked flag,
                // so an attachment already collected hides it.
                SetActive(mAttach, !string.IsNullOrEmpty(mail.strItem) && !mail.bPickFlag);
            }
            else if (chat != null)
            {
                // The newest message is the list's last entry; with no messages at all, the title
                // and the time go blank.
                ChatData last = chat.mChatRecordList.Count > 0 ? chat.mChatRecordList[chat.mChatRecordList.Count - 1] : null;
                SetText(mTitle, last != null ? last.Context : string.Empty);
                SetText(mSender, chat.Name);
                SetText(mTime, last != null ? last.strTimer : string.Empty);
                SetActive(mUnread, chat.bFlag);
                SetActive(mAttach, false);
            }
            // Runs for every value, so the selection marker follows Selected even when the value
            // matched neither type.
            SetActive(mSelected, Selected);
        }

        private static void SetText(CText text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }

        private static void SetActive(GameObject go, bool active)
        {
            if (go != null)
            {
                go.SetActive(active);
            }
        }

        private void OnClick()
        {
            // Selected is set before the dispatch. The store carries the cell's current data at
            // index 0, whether it is a mail or a conversation.
            Selected = true;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(GetData());
            DispatchEvent(new BubbleEvent(MailPanel.OPEN_Mail_INFO, varStore));
        }

        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClick);
            }
            base.Destroy();
        }
    }
}
