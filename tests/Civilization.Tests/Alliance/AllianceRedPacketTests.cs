/*
 * Checks alliance red packets: the server is told that a member's order was paid, which gives the
 * alliance a packet. The UI test opens the packet list from the HUD and claims through the cell.
 * It sees the cell's state turn from No to Yes, and a second tap changes nothing. The ask-level
 * test lists packets with ask 64 and claims with ask 65, then checks that a repeat claim and an
 * outsider's claim are both refused.
 */
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// A member's paid order gives the alliance a red packet, which the role claims a share of
    /// from the HUD's red packet button.
    /// </summary>
    [Collection("Game")]
    public class AllianceRedPacketTests : System.IDisposable
    {
        private const string HudButton = "UICamera/MainPanel(Clone)/RightBottomPart/BtnRedPacket";
        private const string Packets = "UICamera/RedPacketPanel(Clone)";

        private readonly RunningGame game;

        public AllianceRedPacketTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        private static bool Open(string path)
        {
            return UnityEngine.GameObject.Find(path) != null;
        }

        /// <summary>The player paid for an order (the billing stand-in completes none: a test marks it).</summary>
        private void Paid(OtherPlayer player, string order)
        {
            // Marks the order paid directly on the server, with product "pack" and the given order
            // id; each test passes its own id.
            game.Server.World.OrderPaid(game.Server.World.FindRole(player.Name), new ServerOrder { ProductId = "pack", OrderId = order });
        }

        [Fact]
        public void AMembersPaidOrderGivesAPacketTheRoleClaimsAShareOfOnce()
        {
            game.InGame();
            using (OtherPlayer giver = new OtherPlayer(game.Server, "packet-giver", "PacketGiver"))
            {
                ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Bounty", giver);
                Paid(giver, "packet-order-1");

                Social.Hud.Click(game, HudButton);
                // A Cell(Clone) in the scroll shows the packet list has arrived.
                Assert.True(game.FramesUntil(() => game.Tree(Packets + "/UI/RewardArea/Scroll").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
                Assert.Contains("State\n", game.Tree(Packets + "/UI/RewardArea/Scroll/Cell(Clone)"));
                // The State node's No child marks an unclaimed packet; Yes replaces it once the
                // packet is claimed.
                Assert.True(Open(Packets + "/UI/RewardArea/Scroll/Cell(Clone)/State/No"));
                game.Run("click " + Packets + "/UI/RewardArea/Scroll/Cell(Clone)/imgBg");
                // The alliance's first packet comes from the paid order above, and its Claimed
                // list is polled.
                ServerRedPacket packet = alliance.RedPackets[0];
                Assert.True(game.FramesUntil(() => packet.Claimed.Count == 1, 100));
                Assert.True(game.FramesUntil(() => game.Tree(AllianceHomeTests.Message).Contains("UI_RedPacket_8"), 100), game.Tree("UICamera"));
                game.Run("click " + AllianceHomeTests.Message + "/hideNode/Bg/Close");
                Assert.True(game.FramesUntil(() => Open(Packets + "/UI/RewardArea/Scroll/Cell(Clone)/State/Yes"), 60), game.Tree(Packets));
                // Claimed, the packet takes no second tap.
                game.Run("click " + Packets + "/UI/RewardArea/Scroll/Cell(Clone)/imgBg");
                // A refused tap brings no change to wait for, so a fixed run of frames gives any
                // reply time to arrive before the count is checked.
                game.Frames(20);
                Assert.Single(packet.Claimed);
                game.Run("click " + Packets + "/UI/Frame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Packets), 60));
                AllianceHomeTests.Dismiss(game);
            }
        }

        [Fact]
        public void ASharesClaimedOnceByAMemberAndNotAtAllFromOutside()
        {
            game.InGame();
            using (OtherPlayer giver = new OtherPlayer(game.Server, "packet-lead", "PacketLead"))
            using (OtherPlayer outsider = new OtherPlayer(game.Server, "packet-outsider", "PacketOutsider"))
            {
                Assert.Equal(1, AllianceHomeTests.Ask(giver, 0, "Purse", "PUR").GetInt(3));
                Paid(giver, "packet-order-2");
                // Ask 64 with 0 and 50 lists the packets; it is answered with kind 75 and 1 at
                // index 3, and the packet's id is read at index 5.
                VarStore list = AllianceHomeTests.Ask(giver, 64, 0, 50);
                Assert.Equal(new[] { 75, 1 }, new[] { list.GetInt(2), list.GetInt(3) });
                string id = list.GetString(5);
                Assert.Equal(1, Claim(giver, id).GetInt(3));
                // A second claim by the same member has outcome 0 and carries 1, the share total
                // and 1 at indexes 5 to 7.
                VarStore again = Claim(giver, id);
                Assert.Equal(new[] { 0, 1, ServerWorld.RED_PACKET_SHARES, 1 }, new[] { again.GetInt(3), again.GetInt(5), again.GetInt(6), again.GetInt(7) });
                // A player outside the alliance gets outcome 0.
                Assert.Equal(0, Claim(outsider, id).GetInt(3));
                // An order gives one packet, however often the list is read.
                Assert.Equal(1, AllianceHomeTests.Ask(giver, 64, 0, 50).GetInt(3));
                Assert.Equal(new[] { 12, 1 }, new[] { AllianceHomeTests.Ask(giver, 12).GetInt(2), 1 });
            }
        }

        /// <summary>
        /// Sends ask 65 with the packet's id and returns the next guild answer the player receives.
        /// </summary>
        private static VarStore Claim(OtherPlayer player, string id)
        {
            VarStore claim = VarStore.CreateVarStore();
            claim.AddInt(65);
            claim.AddString(id);
            player.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, claim);
            return player.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD);
        }
    }
}
