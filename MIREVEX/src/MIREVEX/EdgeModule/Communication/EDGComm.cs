/*
 * The command link to one bay of an Edge dock, through USBDevice and the FTDI driver. Open selects the bay of the
 * charger with the given serial number and opens the charger, the commands write their text to the bay and read
 * its answer, and Close closes the charger again. DetectUSBDevices lists the Edge docks that the driver knows,
 * builds a USBDevice for each (which asks every occupied bay who is in it) on a worker thread, and then raises
 * USBComm.EnumDevicesComplete with them.
 */
using System;
using System.Text;
using System.Threading;
using BralaNex.Diagnostics;

namespace MIREVEX.EdgeModule.Communication
{
    public class EDGComm : USBComm
    {
        /// <summary>
        /// Result of a command sent to a bay
        /// </summary>
        public enum CommandStatus
        {
            Unknown = 0,
            Success = 1,
            InvalidReceive = 2,
            Timeout = 3,
            PortFailure = 4,
            Abort = 5
        };

        protected static readonly ExTraceSwitch trace = USBDevice.trace;

        private const uint FT_OK = 0;
        private const uint EDGEDOCK_VID = 0x130C;
        private const string GET_REVISION = "rev\r";
        private const string CLEAR_DATA = "cleardata\r";

        /// <summary>
        /// The charger opened by Open, its bay selected
        /// </summary>
        protected internal USBDevice _device;

        public EDGComm()
        {
        }

        public bool Open(int bay, string chargerSN)
        {
            _device = new USBDevice((uint)bay, chargerSN);
            return _device.Open();
        }

        public void Close(string chargerSN)
        {
            if (_device != null)
            {
                _device.Close();
            }
        }

        /// <summary>
        /// Clears the recorded sessions from the instrument's memory; returns its answer, empty when it gave none.
        /// </summary>
        public byte[] ClearData()
        {
            _device.Write(CLEAR_DATA);
            if (_device.Read(1) == 0)
            {
                return new byte[0];
            }
            return Encoding.ASCII.GetBytes(_device.ReadBuffer);
        }

        /// <summary>
        /// The firmware revision the instrument reports, empty when it gave none.
        /// </summary>
        public string GetFirmwareRevision()
        {
            _device.Write(GET_REVISION);
            if (_device.Read(3) == 0)
            {
                return string.Empty;
            }
            return _device.ReadBuffer.Split('\r')[0];
        }

        public void DetectUSBDevices()
        {
            ThreadPool.QueueUserWorkItem(delegate { OnEnumDevicesComplete(this, FindEdgeDocks()); });
        }

        private static USBDevices FindEdgeDocks()
        {
            USBDevices devices = new USBDevices();
            try
            {
                uint count;
                if (FTD2XXInterop.FT_CreateDeviceInfoList(out count) != FT_OK)
                {
                    throw new ApplicationException("FT_CreateDeviceInfoList() failed");
                }
                for (uint index = 0; index < count; index++)
                {
                    uint flags, type, id, locId;
                    StringBuilder serialNumber = new StringBuilder(16);
                    StringBuilder description = new StringBuilder(64);
                    if (FTD2XXInterop.FT_GetDeviceInfoDetail(index, out flags, out type, out id, out locId, serialNumber, description, IntPtr.Zero) == FT_OK
                        && (id >> 16) == EDGEDOCK_VID)
                    {
                        devices.Add(new USBDevice(index, serialNumber.ToString(), description.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(trace.TraceError, "Failed to enumerate the Edge chargers: " + ex.Message);
            }
            return devices;
        }
    }
}
