/*
 * Announces the end of a USB device enumeration: EDGComm.DetectUSBDevices raises EnumDevicesComplete,
 * from its worker thread, with the docks it found; the download panel and the device tree listen to it.
 */
namespace MIREVEX.EdgeModule.Communication
{
    public class USBComm
    {
        public static event EnumDevicesEventHandler EnumDevicesComplete;

        protected static void OnEnumDevicesComplete(object sender, USBDevices devices)
        {
            EnumDevicesEventHandler handler = EnumDevicesComplete;
            if (handler != null)
            {
                handler(sender, new EnumDevicesEventArgs(devices));
            }
        }
    }
}
