/*
 * Checks BitUtils' 16-bit field packing. Writing 5 into bits 4–7 and 3 into bits 0–1 gives 0x0053,
 * and reading bits 4–7 returns 5 and clears them. A write is refused, leaving the value unchanged,
 * when the bits are already set, the value is too wide, the range is reversed, or it passes bit
 * 15.
 */
using SysUtils;
using Xunit;

namespace Civilization.Tests
{
    public class BitUtilsTests
    {
        [Fact]
        public void PackedFieldsRoundTrip()
        {
            ushort packed = 0;
            Assert.True(BitUtils.MakeValue_16(ref packed, 5, 4, 7));
            Assert.True(BitUtils.MakeValue_16(ref packed, 3, 0, 1));
            Assert.Equal(0x0053, packed);
            Assert.Equal(5, BitUtils.GetValue(ref packed, 4, 7));
            Assert.Equal(0x0003, packed);
        }

        [Fact]
        public void CheckedWriteRefusesBadRangesAndUsedBits()
        {
            ushort packed = 0x0010;
            Assert.False(BitUtils.MakeValue_16(ref packed, 1, 4, 7));
            Assert.False(BitUtils.MakeValue_16(ref packed, 16, 8, 11));
            Assert.False(BitUtils.MakeValue_16(ref packed, 1, 7, 4));
            Assert.False(BitUtils.MakeValue_16(ref packed, 1, 12, 16));
            Assert.Equal(0x0010, packed);
        }
    }
}
