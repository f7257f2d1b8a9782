/*
 * Plain data holders for the sound level reports: list entries for curves, reverberation studies
 * and filters, plus per-study summary values and curve data. The filter comparer treats entries as
 * equal by filter ID alone. Curves appear both as raw bytes and as a stored form that adds axis
 * bounds, line-fit results and sampled points.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq.Expressions;
using System.Windows.Documents;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.BaseDAL.DataCombiners;


namespace MIREVEX.SoundProModule
{
    #region CurveEntry

    /// <summary>
    /// Pairs a curve identifier with its date for listing.
    /// </summary>
    public class CurveEntry
    {
        public string CurveIdentifier { get; set; }
        public DateTime Date { get; set; }
    }

    #endregion

    #region ReverbStudyEntry

    /// <summary>
    /// Adds the study's Guid to a checked panel entry, so a checked item can be traced back to its
    /// study.
    /// </summary>
    public class ReverbStudyEntry : MIREVEX.BaseModule.CheckedPanelEntry
    {
        public Guid StudyID { get; set; }

        public object Tag { get; set; }
    }
    #endregion

    #region Filter Entry

    /// <summary>
    /// Filter Entry
    /// used to populate data grid for study filters
    /// </summary>
    public class ReverbFilterEntryEqualityComparer : System.Collections.Generic.IEqualityComparer<ReverbFilterEntry>
    {
        /// <summary>
        /// Only FilterID is compared, so two entries with different names or Index values but the
        /// same filter count as equal.
        /// </summary>
        public bool Equals(ReverbFilterEntry x, ReverbFilterEntry y)
        {
            return x.FilterID == y.FilterID;
        }

        /// <summary>
        /// Hashes the same field Equals compares, which keeps the hash consistent with equality.
        /// </summary>
        public int GetHashCode(ReverbFilterEntry obj)
        {
            return obj.FilterID.GetHashCode();
        }
    }

    public class ReverbFilterEntry
    {
        public MIREVEX.BaseDAL.Enumerations.FilterIDs FilterID;
        public string FilterName;

        public int Index { get; set; }

        /// <summary>
        /// Returns FilterName so that lists and grids show the filter's name.
        /// </summary>
        public override string ToString()
        {
            return FilterName;
        }
    }
    #endregion
    #region Study and Data Object

    public class ReverbStudy
    {
        public Guid StudyID;
        public string StudyName;
        public bool EditedInUse;
    }

    /// <summary>
    /// Holds one summary value for a study, filter and measurement; SummaryValue is an object, so
    /// the caller must know its actual type.
    /// </summary>
    public class ReverbData
    {
        public Guid StudyID;
        public MIREVEX.BaseDAL.Enumerations.FilterIDs FilterID;
        public string FilterName;
        public MIREVEX.BaseDAL.Enumerations.MeasurementIDs MeasurementID;
        public Object SummaryValue;
        public bool InUse;
    }

    /// <summary>
    /// Holds the curve as raw bytes together with its sampling frequency.
    /// </summary>
    public class ReverbCurveData
    {
        public Guid StudyID;
        public string StudyName;
        public bool InUse;
        public string FilterName;
        public int SamplingFreq;
        public byte[] Curve;
    }

    #endregion

    #region Reverberation Time Filter Entries For Selected Study
    //used to populate data grid for study filters
    public class ReverbTimeFilterSummary
    {
        public MIREVEX.BaseDAL.Enumerations.FilterIDs FilterID;
        public string FilterName;
        public double SummaryValue;
        public double Coordinate
        {
            get;
            set;
        }

    }
    #endregion
    #region Reverb Curve storage
    /// <summary>
    /// Holds a curve ready for drawing, with its axis bounds and line-fit results; Data stays null
    /// until a list is assigned.
    /// </summary>
    public class ReverbCurveStorage
    {
        public Guid StudyID = Guid.Empty;
        public string StudyName = String.Empty;
        public bool InUse;
        public string FilterName = String.Empty;
        public int SamplingFreq;
        public double MinX;
        public double MaxX;
        public double MinY;
        public double MaxY;
        public double Slope;
        public double Yintercept;
        public double Correlation;
        public int RT60Level;
        public List<SampledLogData> Data;

    }
    #endregion
}
