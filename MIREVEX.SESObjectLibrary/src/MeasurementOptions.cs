namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    #endregion

    /// <summary>
    /// Option bits of the feature code a MeterFeaturesObject holds.
    /// </summary>
    [Flags]
    public enum MeasurementOptions : uint
    {
        UserDefinedWeighting = 0x0001
    }
}
