/*
 * The calls into FTDI's D2XX driver (ftd2xx.dll) through which the Edge module and the Edge dock updater reach the
 * Edge docks. A device handle (FT_HANDLE) is pointer-sized, DWORD and ULONG are 32 bits; text goes as ANSI.
 */
using System;
using System.Runtime.InteropServices;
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

        private const string FTD2XX_DLL = "ftd2xx.dll";

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_CreateDeviceInfoList(out uint numDevs);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_GetDeviceInfoDetail(uint index, out uint flags, out uint type, out uint id, out uint locId, StringBuilder serialNumber, StringBuilder description, IntPtr handle);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_OpenEx(string serialNumber, uint flags, ref IntPtr handle);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_Close(IntPtr handle);

        [DllImport(FTD2XX_DLL, EntryPoint = "FT_ReadEE")]
        private static extern uint FT_ReadEEWord(IntPtr handle, uint wordOffset, out ushort value);

        /// <summary>
        /// Reads an EEPROM word (word 1 is the vendor ID, word 2 the product ID).
        /// </summary>
        public static uint FT_ReadEE(IntPtr handle, uint wordOffset, out uint value)
        {
            ushort word;
            uint status = FT_ReadEEWord(handle, wordOffset, out word);
            value = word;
            return status;
        }

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_SetBitMode(IntPtr handle, byte mask, byte mode);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_GetModemStatus(IntPtr handle, ref uint modemStatus);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_SetBaudRate(IntPtr handle, uint baudRate);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_SetDataCharacteristics(IntPtr handle, byte wordLength, byte stopBits, byte parity);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_SetFlowControl(IntPtr handle, ushort flowControl, byte xon, byte xoff);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_SetDtr(IntPtr handle);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_ClrDtr(IntPtr handle);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_SetTimeouts(IntPtr handle, uint readTimeout, uint writeTimeout);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_Purge(IntPtr handle, uint mask);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_Write(IntPtr handle, string buffer, uint bytesToWrite, ref uint bytesWritten);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_Write(IntPtr handle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_Read(IntPtr handle, byte[] buffer, uint bytesToRead, ref uint bytesReturned);

        /// <summary>
        /// Reads into a text buffer. The driver ends the bytes it fills with no NUL, so they are read as bytes and
        /// replace the builder's text, one character a byte (ISO-8859-1).
        /// </summary>
        public static uint FT_Read(IntPtr handle, StringBuilder buffer, uint bytesToRead, ref uint bytesReturned)
        {
            byte[] bytes = new byte[bytesToRead];
            uint status = FT_Read(handle, bytes, bytesToRead, ref bytesReturned);
            buffer.Length = 0;
            buffer.Append(Encoding.GetEncoding(28591).GetString(bytes, 0, (int)bytesReturned));
            return status;
        }

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_GetQueueStatus(IntPtr handle, ref uint bytesInQueue);

        [DllImport(FTD2XX_DLL)]
        public static extern uint FT_IoCtl(IntPtr handle, uint ioControlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped);
    }
}
