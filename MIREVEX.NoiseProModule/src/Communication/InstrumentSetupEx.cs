/*
 * The measuring setup that the dosimeter keeps with its setup and with each recorded session:
 * the four dosimeter settings and their names, projection time (s), logging interval, sample rate
 * (samples per second), what is logged (logLavg: bits 0-3 = Lavg of dosimeters 1-4; logOther: bits
 * 0-6 = slow Lmax, fast Lmax, slow Lmin, fast Lmin, Lpeak, slow and fast ceiling counts, as in
 * DataPacketLoggingFlags), the ceiling levels (tenths of dB), the vibration triggers (vibControl:
 * bit 0 overall TWA trigger, bit 1 interval Lavg trigger; vibTwa and vibLogLavg their levels in
 * dB), the last calibration (level in tenths of dB and time) and the firmware revision. 151 bytes.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct InstrumentSetupEx
    {
        public CustomSetup SettingD1;
        public CustomSetup SettingD2;
        public CustomSetup SettingD3;
        public CustomSetup SettingD4;
        public CustomSetupName NamedSetupD1;
        public CustomSetupName NamedSetupD2;
        public CustomSetupName NamedSetupD3;
        public CustomSetupName NamedSetupD4;
        public Word16 projTimeForDoseLEP;
        public Word16 loggingInterval;
        public byte sampleRate;
        public byte logLavg;
        public byte logOther;
        public Word16 intervalSlowCeilingLevel;
        public Word16 intervalFastCeilingLevel;
        public byte vibControl;
        public byte vibTwa;
        public byte vibLogLavg;
        public Word16 dosimeterCalLevel;
        public TimeDate dosimeterPrecal;
        public RevString firmwareRev;
        public fixed byte unused[59];

        public bool LogDosimeter1Lavg { get { return GetBit(logLavg, 0); } set { SetBit(ref logLavg, 0, value); } }
        public bool LogDosimeter2Lavg { get { return GetBit(logLavg, 1); } set { SetBit(ref logLavg, 1, value); } }
        public bool LogDosimeter3Lavg { get { return GetBit(logLavg, 2); } set { SetBit(ref logLavg, 2, value); } }
        public bool LogDosimeter4Lavg { get { return GetBit(logLavg, 3); } set { SetBit(ref logLavg, 3, value); } }
        public bool LogSlowLmax { get { return GetBit(logOther, 0); } set { SetBit(ref logOther, 0, value); } }
        public bool LogFastLmax { get { return GetBit(logOther, 1); } set { SetBit(ref logOther, 1, value); } }
        public bool LogSlowLmin { get { return GetBit(logOther, 2); } set { SetBit(ref logOther, 2, value); } }
        public bool LogFastLmin { get { return GetBit(logOther, 3); } set { SetBit(ref logOther, 3, value); } }
        public bool LogLPeak { get { return GetBit(logOther, 4); } set { SetBit(ref logOther, 4, value); } }
        public bool LogSlowCeilingExceedance { get { return GetBit(logOther, 5); } set { SetBit(ref logOther, 5, value); } }
        public bool LogFastCeilingExceedance { get { return GetBit(logOther, 6); } set { SetBit(ref logOther, 6, value); } }

        public bool TwaTriggerEnabled { get { return GetBit(vibControl, 0); } set { SetBit(ref vibControl, 0, value); } }
        public bool LavgTriggerEnabled { get { return GetBit(vibControl, 1); } set { SetBit(ref vibControl, 1, value); } }

        public byte TwaTriggerValue
        {
            get { return vibTwa; }
            set { vibTwa = value; }
        }

        public byte LavgTriggerValue
        {
            get { return vibLogLavg; }
            set { vibLogLavg = value; }
        }

        private static bool GetBit(byte flags, int bit)
        {
            return (flags & (1 << bit)) != 0;
        }

        private static void SetBit(ref byte flags, int bit, bool value)
        {
            flags = value ? (byte)(flags | (1 << bit)) : (byte)(flags & ~(1 << bit));
        }
    }
}
