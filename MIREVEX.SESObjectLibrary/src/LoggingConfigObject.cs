namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// The logging setup of the Edge and SoundPro meters: the interval in seconds and a list of the
    /// logged quantities. Each entry names a meter (from 0), a channel of it (from 0), the quantity,
    /// whether the quantity is logged per band too, and a setting that goes with it.
    /// </summary>
    public class LoggingConfigObject : SESObject, ILoggingConfigInfo
    {
        #region Nested classes
        public class MeasurementEntry
        {
            public byte Meter;
            public byte Channel;
            public LoggingMeasurement Measurement;
            public bool FilterLogging;
            public short MeterInfo;
        }
        #endregion

        #region Public fields
        public ushort DataLoggingInterval;
        public List<MeasurementEntry> Measurements = new List<MeasurementEntry>();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.LoggingConfig; }
        }

        ushort ILoggingConfigInfo.DataLoggingInterval
        {
            get { return DataLoggingInterval; }
        }
        #endregion

        #region Public methods
        public bool ContainsMeasurement(int meter, LoggingMeasurement measurement)
        {
            return Measurements.Exists(m => m.Meter == meter && m.Measurement == measurement);
        }

        public bool ContainsMeasurement(int meter, int channel, LoggingMeasurement measurement)
        {
            return Find(meter, channel, measurement) != null;
        }

        public bool IsFilterLoggingEnabled(int meter, LoggingMeasurement measurement)
        {
            return Measurements.Exists(m => m.Meter == meter && m.Measurement == measurement && m.FilterLogging);
        }

        /// <summary>
        /// The setting stored with the entry, or -1 when the quantity is not logged on that channel.
        /// </summary>
        public int FindMeasurementMeterInfo(int meter, int channel, LoggingMeasurement measurement)
        {
            MeasurementEntry entry = Find(meter, channel, measurement);
            return entry == null ? -1 : entry.MeterInfo;
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref DataLoggingInterval);
            int count = stream.Count(Measurements.Count);
            for (int i = 0; i < count; ++i)
            {
                if (stream.IsReading)
                {
                    Measurements.Add(new MeasurementEntry());
                }
                MeasurementEntry entry = Measurements[i];
                stream.Byte(ref entry.Meter);
                stream.Byte(ref entry.Channel);
                stream.Enum(ref entry.Measurement);
                stream.Bool(ref entry.FilterLogging);
                stream.Int16(ref entry.MeterInfo);
            }
        }
        #endregion

        #region Private methods
        private MeasurementEntry Find(int meter, int channel, LoggingMeasurement measurement)
        {
            return Measurements.Find(m => m.Meter == meter && m.Channel == channel && m.Measurement == measurement);
        }
        #endregion
    }
}
