/*
 * Converts a decimal to and from a 16-byte little-endian form of the four 32-bit words that
 * decimal.GetBits returns: low, middle, high, then flags. Feeding GetBytes output to ToDecimal at
 * start 0 rebuilds the same value.
 */
using System;

namespace MIREVEX.BaseDAL
{
    public static class DecimalTypeExtensions
    {
        /// <summary>
        /// Reads 16 bytes from start, so start + 15 must lie inside the array. The decimal
        /// constructor throws ArgumentException when the flags word holds an invalid scale or sign.
        /// </summary>
        public static decimal ToDecimal(Byte[] bytes, int start) 
        {
            decimal retValue = new decimal(
                new int[] { 
                    bytes[start+0] | (bytes[start+1] << 8) | (bytes[start + 2] << 16) | (bytes[start + 3] << 24), 
                    bytes[start+4] | (bytes[start+5] << 8) | (bytes[start + 6] << 16) | (bytes[start + 7] << 24), 
                    bytes[start+8] | (bytes[start+9] << 8) | (bytes[start + 10] << 16) | (bytes[start + 11] << 24),
                    bytes[start+12] | (bytes[start+13] << 8) | (bytes[start + 14] << 16) | (bytes[start + 15] << 24) });
             return retValue;
        }

        public static byte[] GetBytes(decimal d)
        {
            byte[] bytes = new byte[16];
            Int32[] bits = decimal.GetBits(d);
            int lo = bits[0];
            int mid = bits[1];
            int hi = bits[2];
            int flags = bits[3];

            // For 1m the bits are {1, 0, 0, 0}, so only bytes[0] is 1 and the other fifteen bytes
            // are 0.
            bytes[0] = (byte)lo;
            bytes[1] = (byte)(lo >> 8);
            bytes[2] = (byte)(lo >> 16);
            bytes[3] = (byte)(lo >> 24);
            bytes[4] = (byte)mid;
            bytes[5] = (byte)(mid >> 8);
            bytes[6] = (byte)(mid >> 16);
            bytes[7] = (byte)(mid >> 24);
            bytes[8] = (byte)hi;
            bytes[9] = (byte)(hi >> 8);
            bytes[10] = (byte)(hi >> 16);
            bytes[11] = (byte)(hi >> 24);
            bytes[12] = (byte)flags;
            bytes[13] = (byte)(flags >> 8);
            bytes[14] = (byte)(flags >> 16);
            bytes[15] = (byte)(flags >> 24);
            return bytes;
        }
    }
}
