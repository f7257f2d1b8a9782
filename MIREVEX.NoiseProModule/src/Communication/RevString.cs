/*
 * The firmware revision as the dosimeter stores it: up to six ASCII characters (a letter and the
 * revision number), padded with zeros.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct RevString
    {
        public const int Size = 6;

        public fixed byte text[Size];

        public override string ToString()
        {
            StringBuilder buff = new StringBuilder();
            for (int i = 0; i < Size && text[i] != 0; i++)
            {
                buff.Append((char)text[i]);
            }
            return buff.ToString().Trim();
        }
    }
}
