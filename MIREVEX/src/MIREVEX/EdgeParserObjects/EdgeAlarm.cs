/*
 * Holds one alarm's time fields and runtime in the field order and 2-byte packing of the Edge
 * setup file's binary image.
 */
using System;
using System.Runtime.InteropServices;
using MIREVEX.SESObjectLibrary;

#region EG5 Changes
namespace MIREVEX.EdgeParserObjects
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 2)]
    public class EdgeAlarm
    {
        public byte Second;

        public byte Minute;

        public byte Hour;

        public byte Day;

        public byte Month;

        public byte DayOfWeek;

        /// <summary>
        /// Created with the alarm, so Runtime is never null on a new instance.
        /// </summary>
        public Byte24 Runtime = new Byte24();

    }
}
#endregion
