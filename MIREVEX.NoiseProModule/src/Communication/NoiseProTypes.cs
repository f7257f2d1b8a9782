/*
 * Declares the measurement option codes and the packed records that carry interval samples,
 * session and study summaries and the instrument setup block. All structs use sequential layout
 * with Pack=1, so field order is the byte order of the marshalled data and changing a field moves
 * every offset after it. SessionSummaryInfo pairs an InstrumentSetupEx with a SessionData, and
 * Setup ends with the same InstrumentSetupEx, so a change to that type alters both records.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    public enum DescriptorType
    {
        BASIC = 1,
        IEC_ISO
    }

    /// <summary>
    /// Unknown is -1 and real values start at 1, so the default value 0 is neither Unknown nor a
    /// named response; the two weighting enums below follow the same scheme, with peak weighting
    /// adding Z = 3.
    /// </summary>
    public enum ResponseType
    {
        Unknown = -1,
        Slow = 1,
        Fast,
        Impulse
    }

    public enum RMSWeightingType
    {
        Unknown = -1,
        A = 1,
        C = 2
    }

    public enum PeakWeightingType
    {
        Unknown = -1,
        A = 1,
        C = 2,
        Z = 3
    }

    public enum RangeType
    {
        Low = 0,
        High
    }

    /// <summary>
    /// Eleven ushort fields make 22 bytes; they follow the same order as the DataPacketLoggingFlags
    /// members, d1 to d4 first and the two ceiling counts last.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct IntervalPacket
    {
        public ushort d1;
        public ushort d2;
        public ushort d3;
        public ushort d4;
        public ushort slowMax;
        public ushort fastMax;
        public ushort slowMin;
        public ushort fastMin;
        public ushort peak;
        public ushort intervalSlowCeilingCount;
        public ushort intervalFastCeilingCount;
    }

    /// <summary>
    /// Carries the same measurement fields as StudyDataInfo, but noMic and lowBatteryShutdown sit
    /// at other positions among the unused bytes, so code reading one record cannot reuse the
    /// other's offsets.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct SessionData
    {
        public TimeDate startTime;
        public Word32 s_count;
        public Word32 ol_count;
        public Word32 ur_count;
        public byte noMic;
        public byte unused1;
        public byte lowBatteryShutdown;
        public byte unused2;
        public Word16 SlowMaxLevel;
        public TimeDate SlowMaxLevelTime;
        public Word16 FastMaxLevel;
        public TimeDate FastMaxLevelTime;
        public Word16 SlowMinLevel;
        public TimeDate SlowMinLevelTime;
        public Word16 FastMinLevel;
        public TimeDate FastMinLevelTime;
        public Word16 PeakLevel;
        public TimeDate PeakLevelTime;
        public Word32 ul_countD1;
        public Word32 ul_countD2;
        public Word32 ul_countD3;
        public Word32 ul_countD4;
        public Float96 AccD1;
        public Float96 AccD2;
        public Float96 AccD3;
        public Float96 AccD4;
        public byte unused3;
        public byte StudiesInSession;
        public Word32 LengthOfSession;
        public Word24 unused4;
    }

    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct SessionSummaryInfo
    {
        public InstrumentSetupEx instSetupEx;
        public SessionData data;
    }

    /// <summary>
    /// The order of these fields, from alarmSetup to instSetupEx, fixes where each setting lies in
    /// the marshalled block, so no field may be reordered or dropped, even those named unused.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct Setup
    {
        public Alarm alarmSetup;
        public byte runtimeMode;
        public Word24 runtimeTimedRunSeconds;
        public MeterSetup meterSetup;
        public MenuState menuState;
        public CommSettings comm;
        public PrintSetup printSetup;
        public byte Contrast;
        public SerialNum serialNum;
        public TimeDate lastDosiCertification;
        public CustomSetup CustomSetup1;
        public CustomSetup CustomSetup2;
        public CustomSetup CustomSetup3;
        public CustomSetup CustomSetup4;
        public CustomSetupName CustomSetupName1;
        public CustomSetupName CustomSetupName2;
        public CustomSetupName CustomSetupName3;
        public CustomSetupName CustomSetupName4;
        public UnusedBlock4 unusedBlock4;
        public SecurityCode securityCode1;
        public SecurityCode securityCode2;
        public SecurityStatus securityStatus;
        public CalScratch CALScratch;
        public FRAM_RUN_FLAG framRunFlag;
        public InstrumentSetupEx instSetupEx;
    }

    /// <summary>
    /// Begins with two fields naming the offset and page of the next study, and ends with fields
    /// that SessionData lacks: Partial_lCount, postCalLevel and its time.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct StudyDataInfo
    {
        public Word16 offsetNextStudy;
        public Word16 pageNextStudy;
        public TimeDate startTime;
        public Word32 s_count;
        public Word32 ol_count;
        public Word32 ur_count;
        public byte unused2;
        public byte noMic;
        public byte unused1;
        public byte lowBatteryShutdown;
        public Word16 SlowMaxLevel;
        public TimeDate SlowMaxLevelTime;
        public Word16 FastMaxLevel;
        public TimeDate FastMaxLevelTime;
        public Word16 SlowMinLevel;
        public TimeDate SlowMinLevelTime;
        public Word16 FastMinLevel;
        public TimeDate FastMinLevelTime;
        public Word16 PeakLevel;
        public TimeDate PeakLevelTime;
        public Word32 ul_countD1;
        public Word32 ul_countD2;
        public Word32 ul_countD3;
        public Word32 ul_countD4;
        public Float96 AccD1;
        public Float96 AccD2;
        public Float96 AccD3;
        public Float96 AccD4;
        public Word32 Partial_lCount;
        public Word32 unused3;
        public Word16 postCalLevel;
        public TimeDate postCalLevelTime;
    }
}
