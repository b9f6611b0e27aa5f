/*
 * Runs the mail writing panel. Start shows the panel and registers five handlers: close, the
 * friend and contact queries, and the two send actions. The query handlers turn the friend or
 * contact records into Addressee entries with name, choice type, uid and head icon, and give them
 * to the panel. The person send goes out as a private chat, and the alliance or squad send goes
 * out as a custom system mail message. Both send handlers close the service once the message is
 * sent or requested. Stop unhooks all five handlers before it hides the panel.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Chat;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Writing a mail. The recipient lists come from the friend and contact records; a mail to a
    /// player goes out as a private chat message, a mail to the alliance or to the player's squad
    /// as an alliance or squad mass mail (custom message 305).
    /// </summary>
    public class WriteMailPanelService : BaseService
    {
        private WriteMailPanel mPanel;

        public WriteMailPanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<WriteMailPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(WriteMailPanel.QUERYALLFRIEND, OnQueryFriends);
                mPanel.AddEventListener(WriteMailPanel.QUERYALLCONTACT, OnQueryContacts);
                mPanel.AddEventListener(WriteMailPanel.SEND_PERSON_MAIL, OnSendPersonMail);
                mPanel.AddEventListener(WriteMailPanel.SEND_GUILD_MAIL, OnSendGuildMail);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(WriteMailPanel.QUERYALLFRIEND, OnQueryFriends);
                    mPanel.RemoveEventListener(WriteMailPanel.QUERYALLCONTACT, OnQueryContacts);
                    mPanel.RemoveEventListener(WriteMailPanel.SEND_PERSON_MAIL, OnSendPersonMail);
                    mPanel.RemoveEventListener(WriteMailPanel.SEND_GUILD_MAIL, OnSendGuildMail);
                    Helper.GUI.HidePanel<WriteMailPanel>();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<WriteMailPanel>();
                return true;
            }
            return false;
        }

        private void OnQueryFriends(BubbleEventBase bEvent)
        {
            List<Addressee> list = new List<Addressee>();
            // If FriendsDataService is not running, the panel is still shown a list, but an empty
            // one.
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                List<FriendsData> friends = API.DataService.Get<FriendsDataService>().FriendsData;
                if (friends != null)
                {
                    for (int i = 0; i < friends.Count; i++)
                    {
                        // Friends are tagged Friend and contacts are tagged Contacter, so the
                        // panel can tell the two lists apart; the head id becomes the icon.
                        Addressee addressee = new Addressee(friends[i].playerName, WriteMailPanel.eChooseType.Friend, friends[i].uID);
                        addressee.nIcon = friends[i].headID;
                        list.Add(addressee);
                    }
                }
            }
            if (mPanel != null)
            {
                mPanel.ShowPlayerList(list);
            }
        }

        private void OnQueryContacts(BubbleEventBase bEvent)
        {
            List<Addressee> list = new List<Addressee>();
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                List<ContactsData> contacts = API.DataService.Get<FriendsDataService>().ContactsData;
                if (contacts != null)
                {
                    for (int i = 0; i < contacts.Count; i++)
                    {
                        Addressee addressee = new Addressee(contacts[i].playerName, WriteMailPanel.eChooseType.Contacter, contacts[i].uID);
                        addressee.nIcon = contacts[i].headID;
                        list.Add(addressee);
                    }
                }
            }
            if (mPanel != null)
            {
                mPanel.ShowPlayerList(list);
            }
        }

        /// <summary>
        /// Recipient name, content and, when known, the recipient uid; without it the uid is asked
        /// for by name and the letter goes once it comes.
        /// </summary>
        private void OnSendPersonMail(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            // Both name and content are required. With fewer than two values nothing is sent and
            // the panel stays open.
            if (evt == null || evt.data == null || evt.data.GetCount() < 2)
            {
                return;
            }
            string name = evt.data.GetWideStr(0);
            string content = evt.data.GetWideStr(1);
            // The uid is optional third data; without it the value is empty and the name lookup
            // below is used.
            string uid = evt.data.GetCount() > 2 ? evt.data.GetString(2) : string.Empty;
            // A recipient typed by name has no uid yet: the game server names it first.
            if (string.IsNullOrEmpty(uid))
            {
                // The callback sends using the name and uid returned by the lookup and the content
                // captured here. The panel closes right after the lookup is requested, without
                // waiting for the answer.
                API.Chat.GetUIDByName(name, (n, u) => API.Chat.SendSecretChat(n, u, content));
            }
            else
            {
                API.Chat.SendSecretChat(name, uid, content);
            }
            API.UIService.Close<WriteMailPanelService>();
        }

        /// <summary>
        /// A leading 1, the chosen channel and the content. The alliance channel sends an alliance
        /// mass mail; a squad channel sends a squad mail with the squad's chat room type.
        /// </summary>
        private void OnSendGuildMail(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            // Three values are required, but the value at index 0 is never read.
            if (evt == null || evt.data == null || evt.data.GetCount() < 3)
            {
                return;
            }
            // If index 1 is not a MailChannelCellData, the cast gives null; nothing is then sent
            // and the panel stays open.
            MailChannelCellData channel = evt.data.GetObject(1) as MailChannelCellData;
            string content = evt.data.GetWideStr(2);
            if (channel == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            // The alliance channel sends the MASS sub message followed directly by the content.
            // Any other channel sends the GROUP sub message, then its chat room type as an int,
            // then the content. For example, a squad gives GROUP, type, content.
            if (channel.chatTypeData == ChatTypeData.CHATROOMTYPE_GUILD)
            {
                varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_MASS);
            }
            else
            {
                varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_GROUP);
                varStore.AddInt((int)channel.chatTypeData);
            }
            // The content is written as a wide string, matching how it was read from the event.
            varStore.AddWideStr(content);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, varStore);
            API.UIService.Close<WriteMailPanelService>();
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<WriteMailPanelService>();
        }
    }
}
