/*
 * One dosimeter setting as the dosimeter stores it: threshold, exchange rate, upper limit,
 * criterion level, criterion time and the two alert levels, one byte each (dB, hours), and a byte
 * of flags: bit 0 enabled, bits 1-2 response (ResponseType), bit 3 range (RangeType), bits 4-5 RMS
 * weighting (RMSWeightingType) and bits 6-7 peak weighting (PeakWeightingType); a zero field reads
 * as Unknown.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct CustomSetup
    {
        public byte TH;
        public byte EX;
        public byte UL;
        public byte CL;
        public byte CT;
        public byte AL1;
        public byte AL2;
        public byte flags;

        public bool Enabled
        {
            get { return (flags & 0x01) != 0; }
        }

        public ResponseType ResponseSetting
        {
            get
            {
                int value = (flags >> 1) & 0x03;
                return value == 0 ? ResponseType.Unknown : (ResponseType)value;
            }
            set { flags = (byte)((flags & ~0x06) | (value == ResponseType.Unknown ? 0 : ((int)value & 0x03) << 1)); }
        }

        public RangeType Range
        {
            get { return (flags & 0x08) != 0 ? RangeType.High : RangeType.Low; }
            set { flags = (byte)((flags & ~0x08) | (value == RangeType.High ? 0x08 : 0)); }
        }

        public RMSWeightingType RMSWeighting
        {
            get
            {
                int value = (flags >> 4) & 0x03;
                return value == 0 ? RMSWeightingType.Unknown : (RMSWeightingType)value;
            }
        }

        public PeakWeightingType PeakWeighting
        {
            get
            {
                int value = (flags >> 6) & 0x03;
                return value == 0 ? PeakWeightingType.Unknown : (PeakWeightingType)value;
            }
        }

        public void SetRMS_PeakWeighting(RMSWeightingType rms, PeakWeightingType peak)
        {
            int rmsBits = rms == RMSWeightingType.Unknown ? 0 : (int)rms & 0x03;
            int peakBits = peak == PeakWeightingType.Unknown ? 0 : (int)peak & 0x03;
            flags = (byte)((flags & 0x0F) | (rmsBits << 4) | (peakBits << 6));
        }
    }
}
