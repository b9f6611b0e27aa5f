/*
 * Checks the client's wire format and row-event handling without any network. A VarStore holding
 * one value of every kind is framed into a MemoryStream by NetMessage.Write and read back by
 * NetMessage.Read. A GameReceiver bound to a GameClient is then fed hand-built argument lists,
 * showing how a player's table grows, changes and shrinks. The scene entry naming the player's uid
 * is processed before any object or row event refers to that uid.
 */
using System.IO;
using ClientNet;
using Civilization.Core.Var;
using SysUtils;
using Xunit;

namespace Civilization.Tests.Net
{
    /// <summary>
    /// What the game socket carries and what the receiver makes of it: every kind of value
    /// crosses the framing unchanged, and the player's tables follow the server's row events.
    /// </summary>
    public class ClientWorldTests
    {
        [Fact]
        public void FramingCarriesEveryValueKind()
        {
            // One value of each kind, so a kind lost or converted by the framing shows up as a
            // mismatch in GetVarType below.
            VarStore args = VarStore.CreateVarStore();
            args.AddBool(true);
            args.AddByte(200);
            args.AddShort(-3);
            args.AddInt(-70000);
            // 1L << 40 needs more than 32 bits, so a 64-bit value cut short in the framing would
            // not compare equal.
            args.AddInt64(1L << 40);
            args.AddFloat(1.5f);
            args.AddDouble(-2.25);
            // A non-ASCII string shows that the string encoding survives the round trip.
            args.AddString("名字");
            args.AddWideStr("wide");
            args.AddUniqueID(new UniqueID(7, 9));
            args.AddBytes(new byte[] { 1, 2, 3 });
            args.AddVector3(new UnityEngine.Vector3(1, 2, 3));

            MemoryStream stream = new MemoryStream();
            NetMessage.Write(stream, NetEventCode.on_custom, args);
            // A second frame follows at once, so the first Read must stop exactly at the first
            // frame's end; the null arguments come back as an empty store.
            NetMessage.Write(stream, NetEventCode.on_close, null);
            // Reading starts from the first frame, not from where writing left the stream.
            stream.Position = 0;

            int code;
            VarStore read = NetMessage.Read(stream, out code);
            Assert.Equal(NetEventCode.on_custom, code);
            Assert.Equal(args.GetCount(), read.GetCount());
            for (int i = 0; i < args.GetCount(); i++)
            {
                // Kinds are compared one by one, because the ToString comparison below could
                // render two different kinds alike.
                Assert.Equal(args.GetVarType(i), read.GetVarType(i));
            }
            Assert.Equal(args.ToString(), read.ToString());
            // The byte array was the eleventh value added, so it sits at index 10.
            Assert.Equal(new byte[] { 1, 2, 3 }, read.GetBytes(10));

            Assert.Equal(0, NetMessage.Read(stream, out code).GetCount());
            Assert.Equal(NetEventCode.on_close, code);
            // Reading past the last frame yields null rather than throwing.
            Assert.Null(NetMessage.Read(stream, out code));
        }

        [Fact]
        public void PlayerTablesFollowRowEvents()
        {
            GameClient client = new GameClient();
            GameReceiver receiver = new GameReceiver();
            receiver.SetGameClient(client);
            UniqueID player = new UniqueID(5, 1);

            // The entry event carries the player's uid and then a second uid.
            VarStore entry = VarStore.CreateVarStore();
            entry.AddUniqueID(player);
            entry.AddUniqueID(new UniqueID(1, 1));
            receiver.Process(NetEventCode.on_entry_scene, entry);

            // The values after the uid follow the receiver's add_object layout; the table ends up
            // with one row whose first value is the int 10.
            VarStore add = VarStore.CreateVarStore();
            add.AddUniqueID(player);
            add.AddInt(0);
            add.AddInt(1);
            add.AddString("task_rec");
            add.AddInt(2);
            add.AddInt(1);
            add.AddInt(10);
            add.AddString("first");
            receiver.Process(NetEventCode.on_add_object, add);
            IGameRecord record = client.GetCurrentPlayer().GetRecord("task_rec");
            Assert.Equal(1, record.GetRowCount());

            // Two rows are inserted at row 0, giving 20/"second", 30/"third", then the old
            // 10/"first" at index 2, as the asserts below show.
            VarStore rows = VarStore.CreateVarStore();
            rows.AddUniqueID(player);
            rows.AddString("task_rec");
            rows.AddInt(0);
            rows.AddInt(2);
            rows.AddInt(20);
            rows.AddString("second");
            rows.AddInt(30);
            rows.AddString("third");
            receiver.Process(NetEventCode.on_record_add_row, rows);
            Assert.Equal(3, record.GetRowCount());
            Assert.Equal(20, record.GetInt(0, 0));
            Assert.Equal(10, record.GetInt(2, 0));

            // Only row 2's column 1 changes; its int stays 10, and FindRecordIntRow still finds
            // that row after the cell event.
            VarStore cell = VarStore.CreateVarStore();
            cell.AddUniqueID(player);
            cell.AddString("task_rec");
            cell.AddInt(2);
            cell.AddInt(1);
            cell.AddString("changed");
            receiver.Process(NetEventCode.on_record_single_grid, cell);
            Assert.Equal("changed", record.GetString(2, 1));
            Assert.Equal(10, record.GetInt(2, 0));
            Assert.NotNull(client.GetCurrentPlayer().FindRecordIntRow("task_rec", 10));

            // Removing row 0 leaves 30 and 10, and a lookup for the removed 20 no longer finds a
            // row.
            VarStore remove = VarStore.CreateVarStore();
            remove.AddUniqueID(player);
            remove.AddString("task_rec");
            remove.AddInt(0);
            receiver.Process(NetEventCode.on_record_remove_row, remove);
            Assert.Equal(2, record.GetRowCount());
            Assert.Equal(30, record.GetInt(0, 0));
            Assert.Null(client.GetCurrentPlayer().FindRecordIntRow("task_rec", 20));
        }
    }
}
