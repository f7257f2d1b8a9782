using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Arguments of <see cref="SerialPortHelper.PortsChanged"/>: the list of serial ports changed.
    /// </summary>
    public class PortsChangedArgs : EventArgs
    {
    }
}
