/*
 * Packs small unsigned values into inclusive bit ranges of a 16-bit word, counted from the least
 * significant bit, and reads them back. MakeValue_16 ORs a value into a range, and GetValue
 * extracts a range and clears it.
 */
using System;

namespace SysUtils
{
    public class BitUtils
    {
        // 按位写入：把value写到ret的begin到end位，bCheck为true时要求这些位原来为0且value不越界
        public static bool MakeValue_16(ref ushort ret, ushort value, ushort begin, ushort end, bool bCheck = true)
        {
            if (begin > end)
                return false;
            if (end >= 16)
                return false;

            //获取第几到第几个bit位
            ushort left = (ushort)(15 - (end - begin));
            ushort right = (ushort)(left - begin);

            if (bCheck)
            {//对应bit必须为0
                if (value >= Math.Pow(2, end - begin + 1))
                {
                    return false;
                }
                ushort temp = ret;
                temp <<= right;
                temp >>= left;
                if (temp > 0)
                    return false;
            }

            //赋值转换成ushort
            value <<= left; value >>= right;
            ret = (ushort)(ret | value);
            return true;
        }

        public static ushort GetValue(ref ushort value, ushort begin, ushort end)
        {
            // 取出begin到end之间的bit位的数据，同时把原值中这些bit位清零

            ushort ret = 0b_1111_1111_1111_1111;
            ushort temp = value;
            ushort left = (ushort)(15 - end);
            temp = (ushort)(temp << left);
            ret = (ushort)(ret << left);
            left = (ushort)(left + begin);
            temp = (ushort)(temp >> left);
            ret = (ushort)(ret >> left);
            // The mask now has ones exactly on bits begin..end. For 2..4 it is 28, so reading 20
            // returns 5 and leaves the word at 0.
            ret = (ushort)(ret << begin);
            value = (ushort)(value & (ushort)(~ret)); //解析出data的数值，同时也把自身赋值归零
            return temp;
        }
    }
}
