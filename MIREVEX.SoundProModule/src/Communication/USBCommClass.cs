/*
 * Finds present devices that expose a given device interface class through SetupAPI and wraps each
 * device path in a USBDevice. A USBDevice opens two pipes under its path, a write pipe and a read
 * pipe. Open must succeed before Write and Read do anything, and Close releases both handles.
 * GetAvailableDevices returns the devices in USBDevices, a typed list built on CollectionBase.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using MIREVEX.SoundProModule.Communication;

namespace MIREVEX.SoundProModule.Communication
{
	/// <summary>
	/// USBComm Class handles the searching to determine the current available USB devices.
	/// </summary>
    public class USBComm
    {
        /// <summary>
        /// Method that gets the device path.
        /// </summary>
        /// <param name="pDeviceInfoSet">A pointer to the interface to use.</param>
        /// <param name="Interface">Our data interface.</param>
        private static string GetDevicePath(IntPtr pDeviceInfoSet, SetupAPIInterop.SP_DEVICE_INTERFACE_DATA Interface)
        {
            string pPath = "";
            int BuffSize = 0;
            // The first call passes no buffer so that it reports the size needed. That call is
            // expected to fail, and any error code other than 122 ends the lookup with an empty
            // path.
            if (!SetupAPIInterop.SetupDiGetDeviceInterfaceDetail(pDeviceInfoSet, out Interface, IntPtr.Zero, 0, out BuffSize, IntPtr.Zero))
                if (Marshal.GetLastWin32Error() != 122)
                    return "";

            IntPtr pDetail = Marshal.AllocCoTaskMem(BuffSize);
            SetupAPIInterop.SP_DEVICE_INTERFACE_DETAIL_DATA Detail = new SetupAPIInterop.SP_DEVICE_INTERFACE_DETAIL_DATA();
            // The cbSize value depends on the process's pointer size: 8 in a 64-bit process and 5
            // in a 32-bit one.
            if (IntPtr.Size == 8)
                Detail.cbSize = 8;
            else
                Detail.cbSize = 5;
            // Writes the header, holding cbSize, to the start of the unmanaged buffer; the second
            // call then fills in the rest.
            Marshal.StructureToPtr(Detail, pDetail, true);

            if (!SetupAPIInterop.SetupDiGetDeviceInterfaceDetail(pDeviceInfoSet, out Interface, pDetail, BuffSize, out BuffSize, IntPtr.Zero))
            {
                Trace.WriteLine("Failed to get the data from SetupDiGetDeviceInterfaceDetail()!  Last Win32 error = " + Marshal.GetLastWin32Error().ToString());
            }
            else
            {
                // The path string starts four bytes in, after the cbSize field, and is read as
                // ANSI.
                IntPtr pToDevicePath = new IntPtr(pDetail.ToInt64() + 4);
                pPath = Marshal.PtrToStringAnsi(pToDevicePath);
            }
            // The buffer is freed on both outcomes; a failed second call is only traced and gives
            // the empty path.
            Marshal.FreeCoTaskMem(pDetail);

            return pPath;
        }

        /// <summary>
        /// This method returns the usb device with the appropriate GUID
        /// </summary>
        /// <param name="guid">The GUID for the application.</param>
        public static USBDevices GetAvailableDevices(Guid guid)
        {
            USBDevices devices = new USBDevices();

            // DIGCF_PRESENT limits the list to connected devices. A return of -1 means no list was
            // made, and the empty collection is returned.
            IntPtr info = SetupAPIInterop.SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, (int)(SetupAPIInterop.DIGCF_DEVICEINTERFACE | SetupAPIInterop.DIGCF_PRESENT));
            if (info.ToInt64() != -1)
            {
                bool bSuccess = true;
                int i = 0;
                do
                {
                    SetupAPIInterop.SP_DEVICE_INTERFACE_DATA Interface = new SetupAPIInterop.SP_DEVICE_INTERFACE_DATA();
                    Interface.cbSize = Marshal.SizeOf(typeof(SetupAPIInterop.SP_DEVICE_INTERFACE_DATA));

                    // Member indexes run 0, 1, 2 … until enumeration fails, which ends the loop.
                    // An interface whose path comes back empty is skipped without stopping the
                    // loop.
                    bSuccess = SetupAPIInterop.SetupDiEnumDeviceInterfaces(info, IntPtr.Zero, ref guid, i++, out Interface);
                    if (bSuccess)
                    {
                        string devicePath = GetDevicePath(info, Interface);
                        if (devicePath != "")
                        {
                            USBDevice dev = new USBDevice(devicePath);
                            devices.Add(dev);
                        }
                    }

                }
                while (bSuccess);

                // The device info set is destroyed only after every path has been copied out as a
                // managed string.
                SetupAPIInterop.SetupDiDestroyDeviceInfoList(info);
            }

            return devices;
        }
    }


	/// <summary>
	/// The USBDevice Class handles the specifics of opening and writing and reading to the USB devices.  
	/// </summary>
	public class USBDevice
	{
		/// <summary>
		/// USBDevice constructor.
		/// </summary>
		/// <param name="DevicePath">The path of the USB device.</param>
		public USBDevice(string DevicePath)
		{
			m_ReadHandle				= IntPtr.Zero;
			m_WriteHandle				= IntPtr.Zero;
			m_Path						= DevicePath;
		}

      /// <summary>
      /// Open a read/write channel to the USB device.
      /// </summary>
      public bool Open()
      {
          // close the device
          Close();

          // open the write pipe
          m_WriteHandle = Win32Interop.CreateFile(m_Path + "\\PIPE00", (UInt32)Win32Interop.GENERIC_WRITE,
                  0, IntPtr.Zero, Win32Interop.OPEN_EXISTING, 0, IntPtr.Zero);

          // Earlier handles are closed first, so calling Open again reopens the device. The write
          // pipe is opened first with no sharing; if it or the read pipe fails, Close is called
          // and Open returns false.
          if (m_WriteHandle.ToInt32() == Win32Interop.INVALID_HANDLE_VALUE)
          {
              Close();
              return false;
          }

          Thread.Sleep(50);

          // open the read pipe
          m_ReadHandle = Win32Interop.CreateFile(m_Path + "\\PIPE01", (UInt32)Win32Interop.GENERIC_READ,
              0, IntPtr.Zero, Win32Interop.OPEN_EXISTING, 0, IntPtr.Zero);


          if (m_ReadHandle.ToInt32() == Win32Interop.INVALID_HANDLE_VALUE)
          {
              Win32Interop.CloseHandle(m_WriteHandle);
              m_WriteHandle = IntPtr.Zero;
              m_ReadHandle = IntPtr.Zero;
              Close();
              return false;
          }

          Thread.Sleep(50);
          return true;
      }

      /// <summary>
      /// Returns true/false if open.
      /// </summary>
      private bool IsOpen()
      {
          // The device counts as open only when both handles are non-zero and neither is
          // INVALID_HANDLE_VALUE; Close resets both to zero, which then reads as closed.
          if (m_ReadHandle == IntPtr.Zero || m_ReadHandle.ToInt32() == Win32Interop.INVALID_HANDLE_VALUE ||
              m_WriteHandle == IntPtr.Zero || m_WriteHandle.ToInt32() == Win32Interop.INVALID_HANDLE_VALUE)
              return false;
          return true;
      }

      /// <summary>
      /// Close the device.
      /// </summary>
      public void Close()
      {
          // Close on a device that is not open does nothing.
          if (!IsOpen())
              return;
          Win32Interop.CloseHandle(m_ReadHandle);
          Win32Interop.CloseHandle(m_WriteHandle);
          m_ReadHandle = IntPtr.Zero;
          m_WriteHandle = IntPtr.Zero;
      }

      /// <summary>
      /// Write to the usb device.
      /// </summary>
      /// <param name="Data">The data to write.</param>
      public uint Write(byte[] Data)
      {
          if (!IsOpen())
              return 0;
          // Data is copied into an unmanaged buffer for WriteFile, so it must not be null. The
          // return value is the byte count WriteFile reported, which can be less than Data.Length.
          IntPtr pIOData = Marshal.AllocCoTaskMem(Data.Length);
          Marshal.Copy(Data, 0, pIOData, Data.Length);
          uint ActualWrite = 0;
          Win32Interop.WriteFile(m_WriteHandle, pIOData, (uint)Data.Length, out ActualWrite, IntPtr.Zero);
          Marshal.FreeCoTaskMem(pIOData);

          return ActualWrite;
      }

      /// <summary>
      /// Read from the device.
      /// </summary>
      public byte[] Read(int Size)
      {
          // The result is an empty array when the device is not open or when Size is 0.
          if (!IsOpen() || Size == 0)
              return (new byte[0]);

          IntPtr pIOData = Marshal.AllocCoTaskMem(Size);
          uint ReadBytes = 0;
          Win32Interop.ReadFile(m_ReadHandle, pIOData, (uint)Size, out ReadBytes, IntPtr.Zero);
          // The array is sized to the bytes actually read, so it can be shorter than Size.
          Byte[] Ret = new Byte[ReadBytes];
          Marshal.Copy(pIOData, Ret, 0, (int)ReadBytes);
          Marshal.FreeCoTaskMem(pIOData);
          return Ret;
      }

      /// <summary>
      /// Send a read IO control command to the device.
      /// </summary>
      /// <param name="Message">The message to send.</param>
      public bool ReadIOControl(uint Message)
      {
          uint NumberOfBytesReturned = 0;
          // Only the control code is sent on the read pipe's handle, with no input or output
          // buffers; the result is DeviceIoControl's success flag.
          return Win32Interop.DeviceIoControl(m_ReadHandle, Message, IntPtr.Zero, 0, IntPtr.Zero, 0, out NumberOfBytesReturned, IntPtr.Zero);
      }

      /// <summary>
      /// Send a write IO control command to the device.
      /// </summary>
      /// <param name="Message">The message to send.</param>
      public bool WriteIOControl(uint Message)
      {
          uint NumberOfBytesReturned = 0;
          // Same as ReadIOControl, but the code is sent on the write pipe's handle.
          return Win32Interop.DeviceIoControl(m_WriteHandle, Message, IntPtr.Zero, 0, IntPtr.Zero, 0, out NumberOfBytesReturned, IntPtr.Zero);
      }

    	/// <summary>
		/// Read handle of the usb.
		/// </summary>
		private IntPtr m_ReadHandle;
		
		/// <summary>
		/// Write handle of the device.
		/// </summary>
		private IntPtr m_WriteHandle;

		/// <summary>
		/// The path of the device.
		/// </summary>
		private string m_Path;
	}

	/// <summary>
	/// A collection of USB devices.
	/// </summary>
	public class USBDevices : System.Collections.CollectionBase
	{
		/// <summary>
		/// Add a device to the collection.
		/// <param name="dev">The device to add.</param>
		/// </summary>
		public int Add(USBDevice dev)
		{
			// Returns the position at which the device was added.
			return base.List.Add(dev);
		}

		/// <summary>
		/// Indexer for the USBDevices class.
		/// </summary>
		public USBDevice this[int Index]
		{
			get
			{
				// Items enter only through Add, so each one is a USBDevice; an Index outside the
				// list throws.
				return((USBDevice) List[Index]);
			}
		}
	}
}
