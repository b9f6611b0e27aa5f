/*
 * Builds a length-prefixed packet in a fixed 1024-byte buffer. WriteInt appends four bytes at
 * m_nCurPosi in the machine's byte order, and WriteEnd then prepends the body length.
 */
using System;
using UnityEngine;

using Civilization.Launch.Helpers;
namespace Civilization.Core.Net
{
    public class ByteArray
    {
        const int maxDataBytes = 1024;
        public byte[] m_pData;
        public int m_nCurPosi;

        public ByteArray()
        {
            m_pData = AllocHelper.CreateArray<byte>(maxDataBytes);
            m_nCurPosi = 0;
        }

        public void WriteInt(int iVal)
        {
            byte[] pTemp = null;
            pTemp = BitConverter.GetBytes(iVal);

            pTemp.CopyTo(m_pData, m_nCurPosi);
            m_nCurPosi += 4;
        }

        public bool WriteEnd()
        {
            // This limit keeps the body plus its 4-byte prefix within the 1024-byte buffer.
            if (m_nCurPosi > 1020)
                return false;

            byte[] iVal = null;
            iVal = BitConverter.GetBytes(m_nCurPosi);
            // Copies backwards so the overlapping 4-byte right shift reads each byte before
            // overwriting it; e.g. at position 8, bytes 0–7 move to 4–11, 8 is written to 0–3, and
            // the position becomes 12.
            for (int i = m_nCurPosi - 1; i >= 0; i--)
            {
                m_pData[i + 4] = m_pData[i];
            }
            Array.Copy(iVal, 0, m_pData, 0, 4);

            m_nCurPosi += 4;
            return true;
        }
    }
}
