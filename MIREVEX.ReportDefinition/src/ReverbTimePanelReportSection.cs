using MIREVEX.CommonClasses;

namespace MIREVEX.ReportDefinition
{
    /// <summary>
    /// This class contains all of the information necessary to output a special panel used for displaying data on a power systems
    /// Edge-generated report.
    /// </summary>
    /// <remarks>None</remarks>
    public class ReverbTimePanelReportSection : LoggedDataTablePanelReportSection
    {
        /// <summary>
        /// Initializes a new instance of the ReverbTimePanelReportSection class.
        /// </summary>
        /// <remarks>none</remarks>
        public ReverbTimePanelReportSection()
        {
        }
    }
}
