namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Class for storing the values that are used potentiall by the
    /// HPD for displaying the data in enhanced panels.  
    /// </summary>
    public class HPDHelper
    {
        #region Help Panel HPD Support

        /// <summary>
        /// Measurement value for the first block of data implemented
        /// </summary>
        public object measValue0 { get; set; }

        /// <summary>
        /// First text block for displaying a user readable version of this
        /// measurement's value
        /// </summary>
        public string measText0 { get; set; }

        /// <summary>
        /// Flag indicating that this measurement value should be displayed
        /// </summary>
        public bool HPDStatus0 { get; set; }

        /// <summary>
        /// Measurement value for the second data block group for HPD
        /// </summary>
        public object measValue1 { get; set; }

        /// <summary>
        /// Text for the second data block group for HPD
        /// </summary>
        public string measText1 { get; set; }

        /// <summary>
        ///  Visibility value for the second data block group for HPD
        /// </summary>
        public bool HPDStatus1 { get; set; }

        /// <summary>
        /// Measurement value for the third data block group for HPD
        /// </summary>
        public object measValue2 { get; set; }

        /// <summary>
        /// Text for the third data block group for HPD
        /// </summary>
        public string measText2 { get; set; }
        
        /// <summary>
        ///  Visibility value for the third data block group for HPD
        /// </summary>
        public bool HPDStatus2 { get; set; }

        /// <summary>
        /// Measurement value for the fourth data block group for HPD
        /// </summary>
        public object measValue3 { get; set; }

        /// <summary>
        /// Text for the fourth data block group for HPD
        /// </summary>
        public string measText3 { get; set; }

        /// <summary>
        ///  Visibility value for the fourth data block group for HPD
        /// </summary>
        public bool HPDStatus3 { get; set; }

        #endregion
    }
}
