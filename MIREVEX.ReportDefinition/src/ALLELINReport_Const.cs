namespace MIREVEX.ReportDefinition
{
    static public class ALLELINReport_Const
    {
        //element IDs within the generated report
        static public readonly string ChartImageName = "image.jpg";
        //element sizes within the generated report
        static public readonly int ChartImageHeight = 492;
        static public readonly int ChartImageWidth = 790;
    }
    public class Filter
    {
        public int FilterID { get; set; }
        public string Name { get; set; }
        public double Value { get; set; }
    }

}
