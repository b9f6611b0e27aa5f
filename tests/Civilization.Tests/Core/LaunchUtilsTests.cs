/*
 * Calls launch-side helpers directly, with no game running. It covers the text protocol's round
 * trip of a VarStore, the packing of two 16-bit tile coordinates into one uint, and the removal of
 * DictionaryEx entries by position.
 */
using Civilization.Core.Var;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Tools;
using SysUtils;
using Xunit;

namespace Civilization.Tests.Core
{
    public class LaunchUtilsTests
    {
        [Fact]
        public void RankRequestsSurviveTheTextForm()
        {
            VarStore request = VarStore.CreateVarStore();
            request.AddInt(4);
            request.AddString("rank name with spaces%");
            request.AddInt64(-9000000000L);
            request.AddBool(true);
            request.AddWideStr("名字");
            string msg = string.Empty;
            // Encode fills msg by ref and reports success. The decode below gets msg plus
            // "\r\n\0", so the decoder must accept a line end and a trailing null after the
            // fields.
            Assert.True(TextProtocal.EncodeMessage(request, ref msg));

            VarStore reply = VarStore.CreateVarStore();
            Assert.True(TextProtocal.DeocdeMessage(msg + "\r\n\0", ref reply));
            Assert.Equal(5, reply.GetCount());
            Assert.Equal(4, reply.GetInt(0));
            Assert.Equal("rank name with spaces%", reply.GetString(1));
            Assert.Equal(-9000000000L, reply.GetInt64(2));
            Assert.True(reply.GetBool(3));
            Assert.Equal("名字", reply.GetWideStr(4));

            VarStore bad = VarStore.CreateVarStore();
            // A malformed message returns false but keeps the entries decoded before the failure,
            // here one.
            Assert.False(TextProtocal.DeocdeMessage("i1 x2", ref bad));
            Assert.Equal(1, bad.GetCount());
        }

        [Fact]
        public void PackedTileCoordinatesKeepXInTheHighHalf()
        {
            uint coord = MathTools.SpellInt(513, 7);
            // 513 << 16 is 33619968, and OR 7 gives 33619975; SplitShort takes the high half back
            // as x and the low half as y.
            Assert.Equal((513u << 16) | 7u, coord);
            ushort x, y;
            MathTools.SplitShort(coord, out x, out y);
            Assert.Equal(513, x);
            Assert.Equal(7, y);
        }

        [Fact]
        public void RemovingByPositionWalkingBackKeepsTheOtherPositions()
        {
            // ShopProductData.DeleteYunyingData walks the positions backward and removes by key.
            DictionaryEx<int, string> dic = new DictionaryEx<int, string>();
            dic.Add(30, "c");
            dic.Add(10, "a");
            dic.Add(20, "b");
            // Walking from the last position down means a removal never shifts a position still to
            // be visited. With 30 "c", 10 "a", 20 "b", position 2 is kept, then positions 1 and 0
            // are removed, leaving 20 at position 0.
            for (int i = dic.Count - 1; i >= 0; --i)
            {
                if (dic.GetValue(i) != "b")
                {
                    dic.Remove(dic.GetKey(i));
                }
            }
            Assert.Single(dic);
            Assert.Equal(20, dic.GetKey(0));
            // The indexer with a new key appends at the next position, so 40 sits at position 1
            // and position 2 is out of range.
            dic[40] = "d";
            string value;
            Assert.True(dic.GetTryValue(1, out value));
            Assert.Equal("d", value);
            Assert.False(dic.GetTryValue(2, out value));
        }
    }
}
