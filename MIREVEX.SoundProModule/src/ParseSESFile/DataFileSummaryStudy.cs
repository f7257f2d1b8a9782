/*
 * Defines the in-memory layout of a summary study record: a broadband measurement followed by one
 * measurement for each one-third-octave band from 12.5 Hz to 20 kHz. The fields are marshalled in
 * the order they are declared, so their order is the record format.
 */
using System.Runtime.InteropServices;
namespace MIREVEX.SoundProModule.ParseSESFile
{
    /// <summary>
    /// Sequential layout keeps the declared field order. Pack = 2 aligns the fields on boundaries
    /// of at most two bytes. Inserting, removing or reordering a field shifts every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto, Pack = 2)]
    public class DataFileSummaryStudy
    {
        /// <summary>
        /// The broadband result comes first, ahead of all the band results.
        /// </summary>
        public MIREVEX.SoundProModule.ParseSESFile.DataFileMeasurementBroadbandStudy MeasurementBroadband;
        /// <summary>
        /// Thirty-three band fields follow, in ascending order from 12.5 Hz to 20000 Hz. No band is
        /// skipped.
        /// </summary>
        public SP_DataFileMeasurementFilterStudy Measurement12_5Hz;
        public SP_DataFileMeasurementFilterStudy Measurement16Hz;
        public SP_DataFileMeasurementFilterStudy Measurement20Hz;
        public SP_DataFileMeasurementFilterStudy Measurement25Hz;
        public SP_DataFileMeasurementFilterStudy Measurement31_5Hz;
        public SP_DataFileMeasurementFilterStudy Measurement40Hz;
        public SP_DataFileMeasurementFilterStudy Measurement50Hz;
        public SP_DataFileMeasurementFilterStudy Measurement63Hz;
        public SP_DataFileMeasurementFilterStudy Measurement80Hz;
        public SP_DataFileMeasurementFilterStudy Measurement100Hz;
        public SP_DataFileMeasurementFilterStudy Measurement125Hz;
        public SP_DataFileMeasurementFilterStudy Measurement160Hz;
        public SP_DataFileMeasurementFilterStudy Measurement200Hz;
        public SP_DataFileMeasurementFilterStudy Measurement250Hz;
        public SP_DataFileMeasurementFilterStudy Measurement315Hz;
        public SP_DataFileMeasurementFilterStudy Measurement400Hz;
        public SP_DataFileMeasurementFilterStudy Measurement500Hz;
        public SP_DataFileMeasurementFilterStudy Measurement630Hz;
        public SP_DataFileMeasurementFilterStudy Measurement800Hz;
        public SP_DataFileMeasurementFilterStudy Measurement1000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement1250Hz;
        public SP_DataFileMeasurementFilterStudy Measurement1600Hz;
        public SP_DataFileMeasurementFilterStudy Measurement2000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement2500Hz;
        public SP_DataFileMeasurementFilterStudy Measurement3150Hz;
        public SP_DataFileMeasurementFilterStudy Measurement4000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement5000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement6300Hz;
        public SP_DataFileMeasurementFilterStudy Measurement8000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement10000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement12500Hz;
        public SP_DataFileMeasurementFilterStudy Measurement16000Hz;
        public SP_DataFileMeasurementFilterStudy Measurement20000Hz;
    }
}
