/*
 * The dosimeter's 96-bit integration accumulator, big-endian. ToDecimal reads it the way every
 * accumulator of the program is read (Accumulator.MakeAccumulatorValue: fixed point with 16
 * fraction bits), after putting its bytes in the PC's order.
 */
using System.Runtime.InteropServices;
using MIREVEX.BaseDAL;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct Float96
    {
        public const int Size = 12;

        public fixed byte data[Size];

        public decimal ToDecimal()
        {
            byte[] littleEndian = new byte[Size];
            for (int i = 0; i < Size; i++)
            {
                littleEndian[i] = data[Size - 1 - i];
            }
            return Accumulator.MakeAccumulatorValue(littleEndian);
        }
    }
}
