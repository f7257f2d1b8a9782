// Stand-in for an Edge dock on FTDI's D2XX driver (see FTD2XXInterop): a charger the stand-in driver lists, with the
// identity it reports and up to five bays. A bay holds an instrument when it has a function, which receives each
// write made while the bay is selected and returns the bytes the instrument answers (or null for none).
using System;
using System.Collections.Generic;

namespace MIREVEX.EdgeModule.Communication
{
    public class FTD2XXDock
    {
        public string SerialNumber = string.Empty;
        public string Description = string.Empty;
        public uint VendorID;
        public uint ProductID;
        public readonly Func<byte[], byte[]>[] Bays = new Func<byte[], byte[]>[5];

        internal int SelectedBay;
        internal readonly List<byte> ReceiveQueue = new List<byte>();
    }
}
