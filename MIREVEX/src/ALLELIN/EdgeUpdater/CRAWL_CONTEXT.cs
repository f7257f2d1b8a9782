/*
 * Bundles the state of one dock crawl into public fields with no logic, so whichever code holds
 * the instance reads and writes each value directly.
 */
using System.Collections.Generic;

namespace ALLELIN.EdgeUpdater
{
    public class CRAWL_CONTEXT
    {
        public EDGE_DOCK_TYPE   DockType;
        public string           DockSerialNumber;
        public bool             CrawlCompleted;
        public bool             CrawlCancel;
        public int              CrawlStatus;

        /// <summary>
        /// Created with five slots, and the length is fixed.
        /// </summary>
        public DOCK_INFO[] Dock = new DOCK_INFO[5];

        public Dictionary<PlatformType, string[]> Srecords = new Dictionary<PlatformType, string[]>();

        public string CrawlStatusText;
        public Dictionary<PlatformType, string> FirmwareRevisions = new Dictionary<PlatformType, string>();

        public CrawlRptState CurrentState;
        public CrawlRptState ReportedState;
    }
}
