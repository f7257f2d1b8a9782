/*
 * Where the studies of a session lie in a NoisePro memory image: the first one right after the
 * session's header and statistics tables (Study_1_Offset), each further one where the study before
 * it points (its offsetNextStudy within page pageNextStudy, both big-endian words, pages counted
 * like the sessions' from SessionDataStart).
 */
namespace MIREVEX.ModuleManager
{
    public partial class NFDFileParser
    {
        private uint GetSessionStudyOffset(int session, int study)
        {
            uint offset = this.GetSessionPageOffset(session) + Study_1_Offset;
            for (int i = 0; i < study; i++)
            {
                this.EnsureBufferRange(offset, 4);
                uint offsetNextStudy = (uint)((this._workingData[offset] << 8) | this._workingData[offset + 1]);
                uint pageNextStudy = (uint)((this._workingData[offset + 2] << 8) | this._workingData[offset + 3]);
                offset = pageNextStudy * Atmel_Dataflash_PageSize + SessionDataStart + offsetNextStudy;
            }

            return offset;
        }
    }
}
