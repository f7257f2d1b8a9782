namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    #endregion

    /// <summary>
    /// The packed date that stands for "no date": the start of its count, 2006-01-01 00:00.
    /// </summary>
    public class SPDatePackedInvalid
    {
        #region Properties
        public DateTime Value
        {
            get { return SPDatePacked.Epoch; }
        }
        #endregion
    }
}
