/*
 * Plain property bag for one device: its serial number, revision, feature code, path, status,
 * module object and a list of file entries.
 */
using System.Collections.Generic;

namespace MIREVEX.BaseModule
{
    public class DeviceInfo
    {
        public string SerialNumber { get; set; }
        public string Revision { get; set; }
        public int FeatureCode { get; set; }
        public string Path { get; set; }
        public string Status { get; set; }
        public BaseModule.QBaseModule Module { get; set; }
        public List<FileEntry> Files { get; set; }
    }
}
