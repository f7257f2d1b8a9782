/*
 * What the "what if" panel shows of one meter: its summary values, the parameters they were measured with and the
 * session's meters (1-based).
 */
using System.Collections.Generic;
using MIREVEX.BaseModule;

namespace MIREVEX.AcousticFamilyModule
{
    public class WhatIfDataStorage
    {
        public List<WhatIfSnapshotSummary> Summary { get; set; }

        public List<WhatIfSnapshotParameter> Parameters { get; set; }

        public List<int> DosimeterList { get; set; }
    }
}
