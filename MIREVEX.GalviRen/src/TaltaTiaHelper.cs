/*
 * Static helpers that turn downloaded instrument bytes into session structures and name the file
 * each session is saved to.
 */
using System;
using System.Runtime.InteropServices;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;
using MIREVEX.HeatStressFamilyModule;

namespace MIREVEX.GalviRen
{
    public class TaltaTiaHelper : HeatStressHelper
    {
        /// <summary>
        /// Copies Marshal.SizeOf(type) bytes from data at offset into a temporary unmanaged block,
        /// then fills a new instance of type from it. Data must hold that many bytes past offset,
        /// or Marshal.Copy throws.
        /// </summary>
        public static object CopyBytesToStructure(byte[] data, int offset, Type type)
        {
            int size = Marshal.SizeOf(type);
            Object obj = Activator.CreateInstance(type);
            IntPtr ptr = Marshal.AllocCoTaskMem(size);
            try
            {
                Marshal.Copy(data, offset, ptr, size);
                Marshal.PtrToStructure(ptr, obj);
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }

            return obj;
        }
        public static string GetSessionName(TaltaTiaSession session, string serialNumber, int sessionIndex)
        {
            // The name is the start date as year_month_day, the serial number, " - " and the
            // 1-based index, so sessions from one instrument on one day differ only by index.
            string date = session.StartTime.Value.ToString("yyyy_MM_dd");
            string name = string.Format("{0} {1} - {2}", date, serialNumber, Convert.ToString(sessionIndex));
            return name;
        }

      
    }
}
