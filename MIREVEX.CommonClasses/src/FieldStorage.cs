namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A field that can be picked: its internal name, the name shown for it and a value that goes with
    /// it (e.g. its data type).
    /// </summary>
    public class FieldStorage
    {
        #region Public Members

        public string FieldName { get; set; }

        public string DisplayName { get; set; }

        public object Tag { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }

        #endregion
    }
}
