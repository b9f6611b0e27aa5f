/*
 * Checks StringHelper's parsing and text helpers as the game's config and UI use them. The number
 * and bool parsers return a fallback for null or unreadable text, and splitting accepts null.
 * Key-value config pairs skip malformed entries. The builders produce names, colour tags,
 * two-digit times, colours and vectors.
 */
using System;
using Civilization.GameLogic.Tools;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Framework
{
    public class StringHelperTests
    {
        private readonly StringHelper mHelper = new StringHelper();

        [Fact]
        public void ParsersFallBackOnMissingOrUnreadableText()
        {
            // Surrounding spaces are trimmed before the number is read.
            Assert.Equal(12, mHelper.IntParse(" 12 "));
            Assert.Equal(0, mHelper.IntParse(null));
            // The comma makes "1,234" unreadable, so the given fallback of 31 is returned instead.
            Assert.Equal(31, mHelper.IntParse("1,234", 31));
            Assert.Equal(1.5f, mHelper.FloatParse("1.5"));
            Assert.Equal(8589934592L, mHelper.LongParse("8589934592"));
            // Bool parsing ignores case and accepts "1", but any other word, such as "yes", gives
            // false.
            Assert.True(mHelper.BoolParse("TRUE"));
            Assert.True(mHelper.BoolParse("1"));
            Assert.False(mHelper.BoolParse("yes"));
        }

        [Fact]
        public void SplittingNothingGivesNoPieces()
        {
            Assert.Empty(mHelper.Split(null, ',', StringSplitOptions.RemoveEmptyEntries));
            // Without the remove option, empty pieces are kept, while SplitInt drops them.
            Assert.Equal(new[] { "a", "", "b" }, mHelper.Split("a,,b", ','));
            Assert.Equal(new[] { 1, 3 }, mHelper.SplitInt("1,,3"));
        }

        [Fact]
        public void ConfigPairsBecomeKeyedValues()
        {
            // HeroScoreEra: "1:30;2:40" gives 40 in age 2.
            var ages = mHelper.SplitDict("1:30;2:40;bad", ';', ':');
            // The "bad" entry has no colon and is skipped, which leaves two ages.
            Assert.Equal(2, ages.Count);
            Assert.Equal(40, ages[2]);
            Assert.Equal("Res", mHelper.SplitDictToIntStr("3:Res", ';', ':')[3]);
        }

        [Fact]
        public void TextBuildsAndColoursAsTheUiShowsIt()
        {
            Assert.Equal("BigTreasure_3", mHelper.StringBuilder("BigTreasure_", 3, null));
            Assert.Equal("<color=#FF0000>x</color>", mHelper.SetColor("x", "FF0000"));
            // Single-digit numbers are padded to two digits for time display.
            Assert.Equal("05", mHelper.GetIntTime(5));
            Assert.Equal(new Color(1f, 0f, 0f, 1f), mHelper.ColorParse("#FF0000"));
            Assert.Equal(new Vector3(1, 2, 3), mHelper.Vector3Parse("(1, 2, 3)"));
            Vector3 pos;
            // Two parts are not a vector, so the call fails and sets pos to zero.
            Assert.False(mHelper.TryParseVector3("1,2", out pos));
            Assert.Equal(Vector3.zero, pos);
        }
    }
}
