// Stand-in for FTDI's D2XX driver (ftd2xx.dll) and its interop declarations, which no package registry serves: the
// calls that the Edge module and the Edge updater make, written from those calls. It lists the docks in Docks, none
// unless one is added (as the tests do), so on its own it finds no device. A handle is a dock's position in Docks
// plus one. Setting CBUS bit-bang mode selects the bay in the mask's low three bits; the modem status shows DSR
// while the selected bay holds an instrument; a write goes to that bay's instrument, whose answer waits in the
// receive queue until read or purged. Line settings, DTR and timeouts are accepted and change nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace MIREVEX.EdgeModule.Communication
{
    public static class FTD2XXInterop
    {
        /// <summary>
        /// The D2XX status codes.
        /// </summary>
        public enum Status : uint
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_NOT_SUPPORTED,
            FT_OTHER_ERROR,
            FT_DEVICE_LIST_NOT_READY
        }

        private const byte FT_BIT_MODE_CBUS_BITBANG = 0x20;
        private const uint FT_MODEM_STATUS_DSR = 0x20;
        private const uint FT_PURGE_RX = 1;

        /// <summary>
        /// The docks the driver lists, in the order it lists them.
        /// </summary>
        public static readonly List<FTD2XXDock> Docks = new List<FTD2XXDock>();

        public static uint FT_CreateDeviceInfoList(out uint numDevs)
        {
            lock (Docks)
            {
                numDevs = (uint)Docks.Count;
            }
            return (uint)Status.FT_OK;
        }

        public static uint FT_GetDeviceInfoDetail(uint index, out uint flags, out uint type, out uint id, out uint locId, StringBuilder serialNumber, StringBuilder description, IntPtr handle)
        {
            flags = type = id = locId = 0;
            FTD2XXDock dock = Find(index + 1);
            if (dock == null)
                return (uint)Status.FT_DEVICE_NOT_FOUND;
            id = (dock.VendorID << 16) | dock.ProductID;
            locId = index + 1;
            serialNumber.Length = 0;
            serialNumber.Append(dock.SerialNumber);
            description.Length = 0;
            description.Append(dock.Description);
            return (uint)Status.FT_OK;
        }

        public static uint FT_OpenEx(string serialNumber, uint flags, ref uint handle)
        {
            lock (Docks)
            {
                int index = Docks.FindIndex(d => d.SerialNumber == serialNumber);
                if (index < 0)
                    return (uint)Status.FT_DEVICE_NOT_FOUND;
                handle = (uint)index + 1;
            }
            return (uint)Status.FT_OK;
        }

        public static uint FT_Close(uint handle)
        {
            return Find(handle) == null ? (uint)Status.FT_INVALID_HANDLE : (uint)Status.FT_OK;
        }

        /// <summary>
        /// EEPROM word 1 is the vendor ID, word 2 the product ID.
        /// </summary>
        public static uint FT_ReadEE(uint handle, uint wordOffset, out uint value)
        {
            value = 0;
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            if (wordOffset == 1)
                value = dock.VendorID;
            else if (wordOffset == 2)
                value = dock.ProductID;
            return (uint)Status.FT_OK;
        }

        public static uint FT_SetBitMode(uint handle, byte mask, byte mode)
        {
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            if (mode == FT_BIT_MODE_CBUS_BITBANG)
                dock.SelectedBay = mask & 0x07;
            return (uint)Status.FT_OK;
        }

        public static uint FT_GetModemStatus(uint handle, ref uint modemStatus)
        {
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            modemStatus = Instrument(dock) != null ? FT_MODEM_STATUS_DSR : 0;
            return (uint)Status.FT_OK;
        }

        public static uint FT_SetBaudRate(uint handle, uint baudRate)
        {
            return Accept(handle);
        }

        public static uint FT_SetDataCharacteristics(uint handle, byte wordLength, byte stopBits, byte parity)
        {
            return Accept(handle);
        }

        public static uint FT_SetFlowControl(uint handle, ushort flowControl, byte xon, byte xoff)
        {
            return Accept(handle);
        }

        public static uint FT_SetDtr(uint handle)
        {
            return Accept(handle);
        }

        public static uint FT_ClrDtr(uint handle)
        {
            return Accept(handle);
        }

        public static uint FT_SetTimeouts(uint handle, uint readTimeout, uint writeTimeout)
        {
            return Accept(handle);
        }

        public static uint FT_Purge(uint handle, uint mask)
        {
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            if ((mask & FT_PURGE_RX) != 0)
                lock (dock.ReceiveQueue)
                    dock.ReceiveQueue.Clear();
            return (uint)Status.FT_OK;
        }

        public static uint FT_Write(uint handle, string buffer, uint bytesToWrite, ref uint bytesWritten)
        {
            return FT_Write(handle, Encoding.ASCII.GetBytes(buffer), bytesToWrite, ref bytesWritten);
        }

        public static uint FT_Write(uint handle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten)
        {
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            byte[] written = new byte[Math.Min(bytesToWrite, (uint)buffer.Length)];
            Array.Copy(buffer, written, written.Length);
            bytesWritten = (uint)written.Length;
            Func<byte[], byte[]> instrument = Instrument(dock);
            byte[] answer = instrument == null ? null : instrument(written);
            if (answer != null)
                lock (dock.ReceiveQueue)
                    dock.ReceiveQueue.AddRange(answer);
            return (uint)Status.FT_OK;
        }

        public static uint FT_Read(uint handle, byte[] buffer, uint bytesToRead, ref uint bytesReturned)
        {
            byte[] read;
            uint status = Take(handle, Math.Min(bytesToRead, (uint)buffer.Length), out read);
            Array.Copy(read, buffer, read.Length);
            bytesReturned = (uint)read.Length;
            return status;
        }

        /// <summary>
        /// The bytes read replace the builder's text, as the driver fills the buffer it is given.
        /// </summary>
        public static uint FT_Read(uint handle, StringBuilder buffer, uint bytesToRead, ref uint bytesReturned)
        {
            byte[] read;
            uint status = Take(handle, bytesToRead, out read);
            buffer.Length = 0;
            buffer.Append(Encoding.ASCII.GetString(read));
            bytesReturned = (uint)read.Length;
            return status;
        }

        public static uint FT_GetQueueStatus(uint handle, ref uint bytesInQueue)
        {
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            lock (dock.ReceiveQueue)
                bytesInQueue = (uint)dock.ReceiveQueue.Count;
            return (uint)Status.FT_OK;
        }

        public static uint FT_IoCtl(uint handle, uint ioControlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped)
        {
            return (uint)Status.FT_NOT_SUPPORTED;
        }

        private static FTD2XXDock Find(uint handle)
        {
            lock (Docks)
            {
                return handle > 0 && handle <= Docks.Count ? Docks[(int)handle - 1] : null;
            }
        }

        private static Func<byte[], byte[]> Instrument(FTD2XXDock dock)
        {
            return dock.SelectedBay < dock.Bays.Length ? dock.Bays[dock.SelectedBay] : null;
        }

        private static uint Accept(uint handle)
        {
            return Find(handle) == null ? (uint)Status.FT_INVALID_HANDLE : (uint)Status.FT_OK;
        }

        private static uint Take(uint handle, uint count, out byte[] read)
        {
            read = new byte[0];
            FTD2XXDock dock = Find(handle);
            if (dock == null)
                return (uint)Status.FT_INVALID_HANDLE;
            lock (dock.ReceiveQueue)
            {
                read = dock.ReceiveQueue.GetRange(0, (int)Math.Min(count, (uint)dock.ReceiveQueue.Count)).ToArray();
                dock.ReceiveQueue.RemoveRange(0, read.Length);
            }
            return (uint)Status.FT_OK;
        }
    }
}
