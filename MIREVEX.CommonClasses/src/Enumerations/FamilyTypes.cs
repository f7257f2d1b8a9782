namespace MIREVEX.CommonClasses.Enumerations
{
    /// <summary>
    /// The instrument families whose modules the program holds; a module's data (its DAL's FamilyType) names its family
    /// with these names.
    /// </summary>
    public enum FamilyTypes
    {
        None,
        Noise,
        Sound,
        HeatStress,
        IAQ
    }
}
