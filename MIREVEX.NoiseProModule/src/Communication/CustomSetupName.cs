/*
 * The name of a dosimeter setting as the dosimeter stores it: up to eight ASCII characters, padded
 * with zeros.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct CustomSetupName
    {
        public const int Size = 8;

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

        /// <summary>
        /// Stores the first eight characters of name and clears the rest.
        /// </summary>
        public void SetString(string name)
        {
            for (int i = 0; i < Size; i++)
            {
                text[i] = (name != null && i < name.Length) ? (byte)name[i] : (byte)0;
            }
        }
    }
}
