namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// Declaration of the enumeration delegate 
    /// </summary>
    public delegate void EnumDevicesEventHandler(object sender, EnumDevicesEventArgs e);

    /// <summary>
    /// The docks found by an enumeration, each with the instruments in its bays
    /// </summary>
    public class EnumDevicesEventArgs : System.EventArgs
    {
        public USBDevices enumDevices;

        public EnumDevicesEventArgs(USBDevices devices)
        {
            enumDevices = devices;
        }
    }
}
