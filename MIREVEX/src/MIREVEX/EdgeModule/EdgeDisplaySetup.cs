namespace MIREVEX.EdgeModule
{
    public class EdgeDisplaySetup
    {
        /// <summary>
        /// Display index
        /// </summary>
        public string DisplayIndex { get; set; }
        /// <summary>
        /// Display value
        /// </summary>
        public string DisplayValue { get; set; }
    }
}
