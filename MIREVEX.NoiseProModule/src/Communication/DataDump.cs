/*
 * The bytes of a data transfer from a dosimeter (a setup or its whole memory): RawBytes holds
 * DataSize received bytes.
 */
namespace MIREVEX.NoiseProModule.Communication
{
    public class DataDump
    {
        public byte[] RawBytes;

        public int DataSize;

        public DataDump(byte[] rawBytes, int dataSize)
        {
            RawBytes = rawBytes;
            DataSize = dataSize;
        }
    }
}
