/*
 * One session file on the meter as the data file listing (DIRD) gives it: the name (32 ASCII bytes,
 * NUL padded), the size in bytes and the time it was written (seconds since 1970 in meter time, as
 * the session files keep their times), in the PC's byte order, 40 bytes an entry. A class with a
 * sequential layout, because CommandDataFiles fills existing objects by marshalling.
 */
using System;
using System.Runtime.InteropServices;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.SoundExaminerModule.Communication
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public class SoundExaminerFileEntry
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string File;
        public int Size;
        private SPDate _date;

        public DateTime Date
        {
            get { return _date.Value; }
        }
    }
}
