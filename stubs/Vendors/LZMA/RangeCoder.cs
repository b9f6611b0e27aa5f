// Stand-in for the range decoder of the LZMA SDK (SevenZip.Compression.RangeCoder, Igor Pavlov's public
// domain LZMA SDK): the decoder state and the adaptive bit model that BitTreeDecoder in src decodes with.
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
    public class Decoder
    {
        internal const uint kTopValue = (1 << 24);
        public uint Range;
        public uint Code;
        public Stream Stream;

        /// <summary>
        /// Reads the five bytes that open a range-coded stream.
        /// </summary>
        public void Init(Stream stream)
        {
            Stream = stream;
            Code = 0;
            Range = 0xFFFFFFFF;
            for (int i = 0; i < 5; i++) Code = (Code << 8) | (byte)Stream.ReadByte();
        }
    }

    public struct BitDecoder
    {
        private const int kNumBitModelTotalBits = 11;
        private const uint kBitModelTotal = (1 << kNumBitModelTotalBits);
        private const int kNumMoveBits = 5;

        private uint Prob;

        public void Init()
        {
            Prob = kBitModelTotal >> 1;
        }

        /// <summary>
        /// Decodes one bit and moves the probability toward it.
        /// </summary>
        public uint Decode(Decoder rangeDecoder)
        {
            uint newBound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
            uint bit;
            if (rangeDecoder.Code < newBound)
            {
                rangeDecoder.Range = newBound;
                Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
                bit = 0;
            }
            else
            {
                rangeDecoder.Range -= newBound;
                rangeDecoder.Code -= newBound;
                Prob -= Prob >> kNumMoveBits;
                bit = 1;
            }
            if (rangeDecoder.Range < Decoder.kTopValue)
            {
                rangeDecoder.Code = (rangeDecoder.Code << 8) | (byte)rangeDecoder.Stream.ReadByte();
                rangeDecoder.Range <<= 8;
            }
            return bit;
        }
    }
}
