/*
 * A session put together by SLMSessionParser from its studies (it is not a record of the file):
 * study count, summed run time in samples, start and stop, overload and under-range counts, the
 * last study's additional information and the session summary. Laid out for marshalling, as the
 * parser's GetEmptyStructure fills it; the times are kept as ticks for that reason.
 */
using System;
using System.Runtime.InteropServices;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.SoundProModule.ParseSESFile
{
    [StructLayout(LayoutKind.Sequential)]
    public class SLMSessionObject
    {
        public int StudyCount;
        public int RunTimeTicks;
        public int Meter1OLCount;
        public int Meter1URCount;
        public int Meter2OLCount;
        public int Meter2URCount;
        public AdditionalInfoObject aInfo;
        public DataFileSummaryStudy Summary;

        private long _startTime;
        private long _stopTime;

        public DateTime StartTime
        {
            get { return new DateTime(_startTime); }
            set { _startTime = value.Ticks; }
        }

        public DateTime StopTime
        {
            get { return new DateTime(_stopTime); }
            set { _stopTime = value.Ticks; }
        }
    }
}
