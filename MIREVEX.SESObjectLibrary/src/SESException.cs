namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    #endregion

    /// <summary>
    /// A session file that cannot be read as it stands: a cut-off object, or records that do not fit
    /// together.
    /// </summary>
    public class SESException : ApplicationException
    {
        #region Constructors
        public SESException(string message)
            : base(message)
        {
        }
        #endregion
    }
}
