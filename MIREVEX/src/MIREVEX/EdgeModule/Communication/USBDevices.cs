/*
 * A plain list type for holding several USBDevice charger instances.
 */
using System.Collections.Generic;

using System.Windows;


namespace MIREVEX.EdgeModule.Communication
{
    public class USBDevices: List<USBDevice>
    {
        public USBDevices()
        {
        }
    }
}
