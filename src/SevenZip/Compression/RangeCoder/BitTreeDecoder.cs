/*
 * Decodes fixed-width symbols from a range decoder using a binary tree of adaptive bit models.
 * Models is indexed from 1 to 2^n-1, and each decoded bit picks the child node.
 */
using System;

namespace SevenZip.Compression.RangeCoder
{
	struct BitTreeDecoder
	{
		BitDecoder[] Models;
		int NumBitLevels;
		
		public BitTreeDecoder(int numBitLevels)
		{
			NumBitLevels = numBitLevels;
			Models = new BitDecoder[1 << numBitLevels];
		}
		
		public void Init()
		{
			for (UInt32 i = 1; i < (1 << NumBitLevels); i++)
				Models[i].Init();
		}
		
		public UInt32 Decode(Decoder rangeDecoder)
		{
			UInt32 m = 1;
			for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
				m = (m << 1) + Models[m].Decode(rangeDecoder);
			return m - ((UInt32)1 << NumBitLevels);
		}
		
		public UInt32 ReverseDecode(Decoder rangeDecoder)
		{
			UInt32 m = 1;
			UInt32 symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				UInt32 bit = Models[m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				// LSB first, so the first bit decoded lands in bit 0.
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}
		
		public static UInt32 ReverseDecode(BitDecoder[] Models, UInt32 startIndex,
				Decoder rangeDecoder, int NumBitLevels)
		{
			UInt32 m = 1;
			UInt32 symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				// startIndex offsets into a shared array, letting several trees live in one.
				UInt32 bit = Models[startIndex + m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}
	}
}
