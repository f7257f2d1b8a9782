namespace DMS.DataTables
{
    /// <summary>
    /// How a column is written as XML: as a child element of the row or as an attribute of it.
    /// </summary>
    public enum DMSMappingType
    {
        Element = 1,
        Attribute = 2
    }
}
