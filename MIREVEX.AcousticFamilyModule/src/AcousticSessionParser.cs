/*
 * Writes parsed session and study values into the typed acoustic tables held in _currentTable, and
 * turns a level histogram into a 100-point exceedance curve. AddSessionStatistics is the composite
 * step: it stores the histogram, derives the exceedance levels from it and stores those, both for
 * meter 0 on the Slow filter. Every other helper adds one row to one table. Every row-writing
 * helper casts _currentTable to AcousticTables, so that field must hold an acoustic table set
 * before any of them is called. Tables with their own id column take the next id from their
 * current row count.
 */
using System;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;


namespace MIREVEX.AcousticFamilyModule
{
    // Helpers for storing parsed acoustic session (SES) data
    // into the acoustic tables.
    public class AcousticSessionParser : SESParser
    {
        public AcousticSessionParser(LogNotificationMessageCallback callback) : base(callback) { }

        /// <summary>
        /// stats holds sample counts per 1 dB bin, with bin i standing for level Floor + i in the
        /// statistics table.
        /// </summary>
        protected void AddSessionStatistics(Guid sessionID, Int32[] stats, Int32 Floor)
        {
            AddSessionStatisticsTable(
                sessionID,
                stats,
                Floor,
                0,
                BaseDAL.Enumerations.FilterIDs.Slow
            );

            // Make Exceedance information from Statistics value
            Int32 minIndex = -1, maxIndex = 0;
            Int64 total = 0;
            for (Int32 itr = 0; itr < stats.Length; ++itr)
            {
                if (stats[itr] > 0)
                {
                    if (minIndex < 0)
                    {
                        minIndex = itr;
                    }
                    maxIndex = itr;
                    total += stats[itr];
                }
            }
            // Always 100 slots; when the total is 0 (an empty histogram or no positive counts)
            // every slot stays 0.
            Int32[] exceedance = new Int32[100];
            if (total > 0)
            {
                Int32 index = 0;
                Int64 sum = 0;
                // Each sample fills at most one slot, so with fewer than 100 samples the later
                // slots stay 0. Example: stats [0,2,2] with Floor 40 has total 4, and the
                // cumulative percents 25, 50, 75 and 100 fill slots 0 to 3 with 41, 41, 42 and 42.
                for (Int32 itr = minIndex; itr <= maxIndex && index < 100; ++itr)
                {
                    for (Int32 v = 0; v < stats[itr] && index < 100; ++v)
                    {
                        ++sum;
                        // A slot is filled once the cumulative percent of samples passes that
                        // slot's index; slots fill from the lowest bins upward.
                        if (((sum * 100.0) / (double)total) > index)
                        {
                            exceedance[index++] = itr + Floor;
                        }
                    }
                }
            }

            // Stored as 100 rows numbered 1 to 100, again for meter 0 on the Slow filter.
            AddSessionExceedanceTable(
                sessionID,
                exceedance,
                0,
                BaseDAL.Enumerations.FilterIDs.Slow
            );
        }

        protected void AddSessionSummaryValue(Guid QS_SessionID, BaseDAL.Enumerations.MeasurementIDs MeasurementID,
            Int32 MeterNumber, BaseDAL.Enumerations.FilterIDs FilterID, Int32 Value)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            tables.tblSessionAcousticSummary.AddtblSessionAcousticSummaryRow(QS_SessionID, MeterNumber, (Int32)MeasurementID, (Int32)FilterID, Value);
        }

        protected void AddSessionParameter(Guid sessionID, BaseDAL.Enumerations.ParameterIDs parameterID, Int32 meterNumber, Object parameterValue)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            tables.tblSessionAcousticParameters.AddtblSessionAcousticParametersRow(sessionID, (Int32)parameterID, meterNumber, parameterValue);
        }

        protected void AddStudyMeasurementValue(Guid QS_StudyID, BaseDAL.Enumerations.MeasurementIDs MeasurementID, Int32 MeterNumber, Int32 Value)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            // Stored as text with an "L" prefix, e.g. 90 becomes "L90".
            tables.tblStudyAcousticMeasurements.AddtblStudyAcousticMeasurementsRow(QS_StudyID, (Int32)MeasurementID, MeterNumber, "L" + Value.ToString());
        }

        protected void AddStudySummaryValue(Guid QS_StudyID, BaseDAL.Enumerations.MeasurementIDs MeasurementID,
            Int32 MeterNumber, BaseDAL.Enumerations.FilterIDs FilterID, Int32 Value)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            tables.tblStudyAcousticSummary.AddtblStudyAcousticSummaryRow(QS_StudyID, MeterNumber, (Int32)MeasurementID, (Int32)FilterID, Value);
        }

        protected void AddStudyAccumulator(Guid QS_StudyID, BaseDAL.Enumerations.MeasurementIDs MeasurementID, Int32 Meter,
            BaseDAL.Enumerations.FilterIDs FilterID, Byte[] data)
        {
            // Converts the raw bytes to a decimal and delegates to the decimal overload.
            Decimal accumulator = BaseDAL.Accumulator.MakeAccumulatorValue(data);
            AddStudyAccumulator(
                QS_StudyID,
                MeasurementID,
                Meter,
                FilterID,
                accumulator
            );
        }

        protected void AddStudyAccumulator(Guid QS_StudyID, BaseDAL.Enumerations.MeasurementIDs MeasurementID, Int32 Meter,
            BaseDAL.Enumerations.FilterIDs FilterID, Decimal accumulator)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            tables.tblStudyAccumulator.AddtblStudyAccumulatorRow(
                QS_StudyID,
                Meter,
                (Int32)MeasurementID,
                (Int32)FilterID,
                accumulator
            );
        }

        protected void InsertAcousticLogRecord(Int32 QS_LogMeasurementID, Int32 TickCount, UInt16 Flags, Int16 Value)
        {
            // The same Value is passed as both value arguments of AddLoggedData.
            _logManager.AddLoggedData(
                QS_LogMeasurementID,
                Value,
                Value
            );
        }

        protected Int32 AddLogAcousticMeasurement(
            Guid QS_StudyID,
            BaseDAL.Enumerations.MeasurementIDs MeasurementID,
            Int32 MeterNumber,
            BaseDAL.Enumerations.FilterIDs FilterID,
            Boolean bDataExists)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            // New id is one more than the current row count, e.g. 3 rows give id 4.
            Int32 id = tables.tblLoggedAcousticMeasurements.Count + 1;
            tables.tblLoggedAcousticMeasurements.AddtblLoggedAcousticMeasurementsRow(
                id,
                (Int32)MeasurementID,
                MeterNumber,
                (Int32)FilterID,
                QS_StudyID
            );
            // The returned id is the QS_LogMeasurementID that InsertAcousticLogRecord takes.
            return id;
        }

        protected void InsertAcousticStudySummaryValue(Guid QS_StudyID, Int32 MeterNumber,
            BaseDAL.Enumerations.FilterIDs FilterID, Int32 SummaryValue, BaseDAL.Enumerations.MeasurementIDs MeasurementID)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            tables.tblStudyAcousticSummary.AddtblStudyAcousticSummaryRow(QS_StudyID, MeterNumber, (Int32)MeasurementID, (Int32)FilterID, SummaryValue);
        }

        protected void InsertCalibration(Guid sessionID, Boolean isVerification, DateTime calDate, String CalibratorSerialNumber, Int32 CalibratorFrequency, Int32 CalibratorLevel)
        {
            // The short form fills meter, microphone and deviation with -1 and range ceiling with
            // 0.
            InsertCalibration(sessionID, isVerification, calDate, CalibratorSerialNumber, CalibratorFrequency, CalibratorLevel, -1, -1, -1, 0);
        }
        protected void InsertCalibration(Guid sessionID, Boolean isVerification, DateTime calDate,
            String CalibratorSerialNumber, Int32 CalibratorFrequency, Int32 CalibratorLevel,
            Int32 MeterNumber, Int32 Microphone, Int32 Deviation, Int32 RangeCeiling)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            // Same id scheme as the logged measurements: row count plus one.
            Int32 id = tables.tblCalibrationHistory.Count + 1;
            tables.tblCalibrationHistory.AddtblCalibrationHistoryRow(
                id,
                sessionID,
                MeterNumber,
                Microphone,
                Deviation,
                RangeCeiling,
                CalibratorSerialNumber,
                CalibratorFrequency,
                CalibratorLevel,
                calDate,
                isVerification
            );
        }

        protected void AddSessionStatisticsTable(Guid QS_SessionID, Int32[] PercentValues, Int32 RangeBase,
            Int32 MeterNumber, BaseDAL.Enumerations.FilterIDs FilterID)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            for (Int32 itr = 0; itr < PercentValues.Length; ++itr)
            {
                // One row per bin, e.g. RangeBase 30 and bin 5 give 35 dB; the constant 0 is
                // passed for every row.
                Int32 db = RangeBase + itr;
                tables.tblSessionStatistics.AddtblSessionStatisticsRow(
                    QS_SessionID,
                    db,
                    PercentValues[itr],
                    MeterNumber,
                    0,
                    (Int32)FilterID
                );
            }
        }

        protected void AddSessionExceedanceTable(Guid QS_SessionID, Int32[] ExceedanceValues, Int32 MeterNumber,
            BaseDAL.Enumerations.FilterIDs FilterID)
        {
            AcousticTables tables = (AcousticTables)_currentTable;
            for (Int32 itr = 0; itr < ExceedanceValues.Length; ++itr)
            {
                // Exceedance rows are numbered from 1, so array slot 0 is stored as index 1; -1 is
                // passed for every row.
                Int32 index = itr + 1;
                tables.tblSessionExceedance.AddtblSessionExceedanceRow(
                    QS_SessionID,
                    index,
                    ExceedanceValues[itr],
                    MeterNumber,
                    -1,
                    (Int32)FilterID
                );
            }
        }
    }
}
