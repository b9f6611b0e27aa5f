using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using UnityEngine;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class MailTests
    {
        private readonly RunningGame game;

        public MailTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void MailWrittenToAnotherRoleArrivesAndItsAnswerShowsInThePlayersBox()
        {
            game.InGame();
            GameChat.Ready(game);
            using (OtherPlayer beta = new OtherPlayer(game.Server, "mail-beta", "MailBeta", 6))
            {
                Hud.Click(game, Hud.Mail);
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/MailPanel(Clone)") != null, 30));
                game.Run("click UICamera/MailPanel(Clone)/BtnWriteMail");
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/WriteMailPanel(Clone)") != null, 30));
                game.Run("type UICamera/WriteMailPanel(Clone)/WriteMail/InputRecipients MailBeta");
                game.Run("type UICamera/WriteMailPanel(Clone)/WriteMail/InputContent see you at dawn");
                game.Run("click UICamera/WriteMailPanel(Clone)/WriteMail/BtnSend");
                // The letter written in the panel reaches beta's connection with the sender in
                // field 1 and the text in field 3. The server's copy is marked Delivered, because
                // beta is online.
                Assert.True(game.FramesUntil(() => { beta.Pump(); return beta.Letters.Count > 0; }, 200));
                Assert.Equal(API.Role.Name, beta.Letters[0].GetString(1));
                Assert.Equal("see you at dawn", beta.Letters[0].GetString(3));
                ChatServer.ChatLetter kept = game.Server.Chat.LettersTo(beta.Uid).Last();
                Assert.True(kept.Delivered);
                Assert.Equal(API.Role.Name, kept.From);

                // The player tab is selected before beta answers, so the reply has to show up in
                // the open list without the panel being reopened.
                game.Run("click UICamera/MailPanel(Clone)/TabGroup/TabButtonPlayer");
                beta.SendLetter(API.Role.UniqueId, API.Role.Name, "dawn it is");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/MailPanel(Clone)").Contains("\"dawn it is\""), 200));
                game.Run("click UICamera/MailPanel(Clone)/Frame/BtnClose");
                Assert.False(API.UIService.StateRunning<MailPanelService>());
            }
        }
    

        /// <summary>
        /// Gives the index of the mail row with this serial in column 0. FindIndex returns -1 when
        /// no row matches, and the tests read that as deleted.
        /// </summary>
        private static int Row(ServerRole role, string serial)
        {
            return role.Tables[RecordNameDefine.RECORDNAME_MAILRECORD].Rows.FindIndex(r => r.GetString(0) == serial);
        }

        /// <summary>
        /// A null serial leaves the string off, as in the request with no mail named (sub-request
        /// 2).
        /// </summary>
        private static VarStore MailRequest(int sub, string serial)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            if (serial != null)
                args.AddString(serial);
            return args;
        }

        [Fact]
        public void MailFromTheServerShowsInTheSystemBoxIsReadWhenShownAndDeletedFromThePanel()
        {
            game.InGame();
            GameChat.Ready(game);
            ServerRole alpha = game.Server.World.FindRole(API.Role.Name);
            // PostMail writes the mail into alpha's table and returns its serial. The mail has an
            // empty attachment, so nothing holds it back from deletion.
            string serial = game.Server.World.PostMail(alpha, 1, "board", "notice-title", "notice-body", string.Empty);
            Hud.Click(game, Hud.Mail);
            Assert.True(game.FramesUntil(() => GameObject.Find("UICamera/MailPanel(Clone)") != null, 30));
            game.Run("click UICamera/MailPanel(Clone)/TabGroup/TabButtonSystem");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MailPanel(Clone)/MailScroll").Contains("notice-title"), 100));
            // The newest mail is shown at once, which reads it.
            Assert.True(game.FramesUntil(() => alpha.Tables[RecordNameDefine.RECORDNAME_MAILRECORD].Rows[Row(alpha, serial)].GetInt(7) == 1, 100));

            // The delete button acts on the mail that is shown, so the serial's row must disappear
            // from the server and the title from the list.
            game.Run("click UICamera/MailPanel(Clone)/Content/BtnDelete");
            Assert.True(game.FramesUntil(() => Row(alpha, serial) < 0, 100));
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera/MailPanel(Clone)/MailScroll").Contains("notice-title"), 100));
            game.Run("click UICamera/MailPanel(Clone)/Frame/BtnClose");
        }

        [Fact]
        public void MailWithItsAttachmentStillThereIsKeptUntilPickedAndDeleteAllSparesUnreadMail()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "box-beta", "BoxBeta"))
            {
                ServerRole role = game.Server.World.FindRole("BoxBeta");
                string gift = game.Server.World.PostMail(role, 1, "board", "gift", "take it", "1001,1");
                string unread = game.Server.World.PostMail(role, 1, "board", "later", "read me", string.Empty);

                // Sub-request 1 on the mail with the "1001,1" attachment is refused: field 2 is 1,
                // field 3 is 2, and the row stays.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, MailRequest(1, gift));
                VarStore refused = beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL);
                Assert.Equal(1, refused.GetInt(2));
                Assert.Equal(2, refused.GetInt(3));
                Assert.True(Row(role, gift) >= 0);

                // The first sub-request 3 on the gift answers 1 and the second answers 0, so it
                // only succeeds once per mail.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, MailRequest(3, gift));
                Assert.Equal(1, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, MailRequest(3, gift));
                Assert.Equal(0, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));

                // Sub-request 5 on the gift comes before the one with no serial. After it, that
                // request removes the gift but leaves the unread mail posted alongside it.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, MailRequest(5, gift));
                Assert.Equal(1, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, MailRequest(2, null));
                Assert.Equal(1, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));
                Assert.True(Row(role, gift) < 0);
                Assert.True(Row(role, unread) >= 0);

                // A serial the role does not have is answered 4 in field 3.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, MailRequest(1, "no-such-mail"));
                Assert.Equal(4, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));
            }
        }
    

        [Fact]
        public void AllianceMailReachesTheOtherMembersOnlyAndNeedsAnAlliance()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "guild-beta", "GuildBeta"))
            {
                ServerRole sender = game.Server.World.FindRole("GuildBeta");
                ServerRole member = game.Server.World.FindRole(API.Role.Name);
                // Sub-request 6 carries only the text. The sender's alliance comes from its
                // GuildName property on the server.
                VarStore mass = VarStore.CreateVarStore();
                mass.AddInt(6);
                mass.AddWideStr("rally at noon");
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, mass);
                // With no GuildName set, the alliance mail is refused with 0 in field 3.
                Assert.Equal(0, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));

                // Both roles get the same GuildName, so the client's role is the other member who
                // should receive the mail.
                sender.SetProp("GuildName", VAR_TYPE.VAR_TYPE_WIDESTR, "Herons");
                member.SetProp("GuildName", VAR_TYPE.VAR_TYPE_WIDESTR, "Herons");
                try
                {
                    int before = sender.Tables[RecordNameDefine.RECORDNAME_MAILRECORD].Rows.Count;
                    beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, mass);
                    Assert.Equal(1, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL).GetInt(3));
                    // The member's newest mail has 2 in column 1, the sender in column 2 and the
                    // text in column 4.
                    VarStore mail = member.Tables[RecordNameDefine.RECORDNAME_MAILRECORD].Rows.Last();
                    Assert.Equal(2, mail.GetInt(1));
                    Assert.Equal("GuildBeta", mail.GetWideStr(2));
                    Assert.Equal("rally at noon", mail.GetWideStr(4));
                    // The sender's own row count does not change, so the sender gets no copy of
                    // its own alliance mail.
                    Assert.Equal(before, sender.Tables[RecordNameDefine.RECORDNAME_MAILRECORD].Rows.Count);
                    // The member's client has it in its box at once.
                    Assert.True(game.FramesUntil(() => API.DataService.Get<MailDataService>().MailData.Any(m => m.strMailContent == "rally at noon"), 100));
                }
                finally
                {
                    member.SetProp("GuildName", VAR_TYPE.VAR_TYPE_WIDESTR, string.Empty);
                }
            }
        }
    }
}
