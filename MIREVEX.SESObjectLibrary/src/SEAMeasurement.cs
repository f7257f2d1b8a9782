namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    #endregion

    /// <summary>
    /// The energy average (equivalent level) of a run of logged levels: each level inserted, in dB,
    /// adds its energy, and SEAx10 gives the level of the mean energy in tenths of a dB.
    /// </summary>
    public class SEAMeasurement
    {
        #region Private fields
        private double _energySum;
        private int _count;
        #endregion

        #region Properties
        /// <summary>
        /// Whether the average is wanted at all; Insert does nothing while it is false.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// 10 log10 of the mean of 10^(L/10) over the inserted levels, times ten; e.g. 80 and 90 dB give
        /// 874 (87.4 dB).
        /// </summary>
        public double SEAx10
        {
            get { return 100.0 * Math.Log10(_energySum / _count); }
        }
        #endregion

        #region Public methods
        public void Insert(double level)
        {
            if (Enabled)
            {
                _energySum += Math.Pow(10.0, level / 10.0);
                _count++;
            }
        }

        /// <summary>
        /// True once an enabled average has received a level.
        /// </summary>
        public bool IsValid()
        {
            return Enabled && _count > 0;
        }
        #endregion
    }
}
