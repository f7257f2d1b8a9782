/*
 * Uses a sequential layout packed on 2-byte boundaries, so the three 16-bit levels and the
 * accumulator can be marshalled straight to or from a binary record.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.SoundProModule.ParseSESFile
{
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Auto)]
    public class SP_DataFileMeasurementFilterStudy
    {
        public short MaxLevel;
        public short MinLevel;
        public short PeakLevel;
        public SESObjectLibrary.Accumulator6 Accumulator;
    }
}
