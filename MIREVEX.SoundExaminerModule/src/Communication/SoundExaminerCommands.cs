/*
 * Defines the text commands exchanged with the meter. Each class declares its request and expected
 * reply templates through SESendCommand and SEReceiveCommand. The overrides treat base.SendCommand
 * and base.ReceiveCommand as these templates and fill in placeholders from constructor data.
 * VerifyReceiveData checks the received bytes, and FormatReceiveData turns them into a DateTime,
 * string, int or array of file entries, so both must run only after ReceiveData has been filled.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BralaNex.Diagnostics;

namespace MIREVEX.SoundExaminerModule.Communication
{
    #region set commands

    /// <summary>
    /// This file has all of the
    /// commands available to the Sound Examiner.
    /// </summary>
    [SESendCommand("GFC")]
    [SEReceiveCommand("OKAY")]
    public class CommandSaveMeterConfig : SECommand
    {
    }

    /// <summary>
    /// The placeholder is replaced by the file name alone; "setups\a.cfg" is sent as "RFCa.cfg".
    /// </summary>
    [SESendCommand("RFC<filename>")]
    [SEReceiveCommand("OKAY")]
    public class CommandLoadMeterConfig : SECommand
    {
        string fileName;

        public CommandLoadMeterConfig(string FileName)
        {
            // Any directory part is removed here, because the meter addresses setup files by bare
            // name.
            this.fileName = System.IO.Path.GetFileName(FileName);
        }

        public override string SendCommand
        {
            get
            {
                String cmdString = base.SendCommand;
                cmdString = cmdString.Replace("<filename>", this.fileName);
                return cmdString;
            }
        }
    }
    
    /// <summary>
    /// Gets the time.
    /// </summary>
    [SESendCommand("QT")]
    [SEReceiveCommand("Time=hh:mm:ss")]
    public class CommandGetTime : SECommand
    {
        /// <summary>
        /// Accepts any reply, because a string length is never negative; malformed text is handled
        /// in FormatReceiveData instead.
        /// </summary>
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).Length > -1;
        }

        public override object FormatReceiveData()
        {
            // The reply carries only a time, so today's PC date is combined with it.
            // "Time=14:05:09" becomes 14:05:09 today.
            string strReceiveData = (base.FormatReceiveData().ToString()).Replace("Time=", string.Empty);
            char[] separator = { ':' };
            if (strReceiveData != null)
            {
                string[] str = strReceiveData.Split(separator);
                DateTime DevTime;
                try
                {
                    DevTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                     Convert.ToInt32(str[0]), Convert.ToInt32(str[1]), Convert.ToInt32(str[2]));
                }
                catch (Exception ex)
                {
                    ExTrace.ShowException(ex);

                    // Any parse failure, such as too few fields or an out-of-range hour, yields
                    // DateTime.MinValue instead of an exception.
                    DevTime = DateTime.MinValue;
                }
                return DevTime;
            }
            return null;
        }
    }

    /// <summary>
    /// Sets the time.
    /// </summary>
    [SESendCommand("ST hh,mm,ss")]
    [SEReceiveCommand("Time=hh:mm:ss")]
    public class CommandSetTime : SECommand
    {
        DateTime deviceTime;

        public CommandSetTime(DateTime dtTime)
        {
            this.deviceTime = dtTime;
        }

        /// <summary>
        /// Overriden to replace Send Command with appropriate Time
        /// </summary>
        public override string SendCommand
        {
            get
            {
                String cmdString = base.SendCommand;
                // Hours, minutes and seconds are zero-padded, so 9:05:07 is sent as "ST 09,05,07".
                cmdString = cmdString.Replace("hh", String.Format("{0:00}", this.deviceTime.Hour));
                cmdString = cmdString.Replace("mm", String.Format("{0:00}", this.deviceTime.Minute));
                cmdString = cmdString.Replace("ss", String.Format("{0:00}", this.deviceTime.Second));

                return cmdString;
            }
        }

        /// <summary>
        /// Succeeds only when the meter echoes exactly the time that was set, in the zero-padded
        /// "Time=hh:mm:ss" form.
        /// </summary>
        public override bool VerifyReceiveData()
        {
            String receiveCode = base.ReceiveCommand;
            receiveCode = receiveCode.Replace("hh", String.Format("{0:00}", this.deviceTime.Hour));
            receiveCode = receiveCode.Replace("mm", String.Format("{0:00}", this.deviceTime.Minute));
            receiveCode = receiveCode.Replace("ss", String.Format("{0:00}", this.deviceTime.Second));

            return this.ConvertBytesToString(ReceiveData) == receiveCode;
        }

    }

    /// <summary>
    /// Sets the date.
    /// </summary>
    [SESendCommand("SD mm,dd,yyyy")]
    [SEReceiveCommand("Date=mm-dd-yyyy")]
    public class CommandSetDate : SECommand
    {
        DateTime deviceDate;

        public CommandSetDate(DateTime dtDate)
        {
            this.deviceDate = dtDate;
        }

        /// <summary>
        /// Overridden to return the send command form of the command
        /// with the correct date information formatted.
        /// </summary>
        public override string SendCommand
        {
            get
            {
                // make a copy of the string in case a different date was
                // passed to the command
                String cmdString = base.SendCommand;

                // The month is substituted first. Because the inserted digits cannot form "dd" or
                // "yyyy", the later replacements cannot disturb it.
                cmdString = cmdString.Replace("mm", String.Format("{0:00}", this.deviceDate.Month));
                cmdString = cmdString.Replace("dd", String.Format("{0:00}", this.deviceDate.Day));
                cmdString = cmdString.Replace("yyyy", String.Format("{0}", this.deviceDate.Year));


                return cmdString;
            }

        }

        /// <summary>
        /// Replies are compared as exact strings. For month 3 and day 5, "Date=3-5-" followed by
        /// the year is tried first, then "Date=03-05-" followed by the year, so either echo form is
        /// accepted.
        /// </summary>
        public override bool VerifyReceiveData()
        {
            string receiveCode = base.ReceiveCommand;
            receiveCode = receiveCode.Replace("mm", String.Format("{0}", this.deviceDate.Month));
            receiveCode = receiveCode.Replace("dd", String.Format("{0}", this.deviceDate.Day));
            receiveCode = receiveCode.Replace("yyyy", String.Format("{0}", this.deviceDate.Year));
            if (this.ConvertBytesToString(ReceiveData) == receiveCode)
            {
                return true;
            }
            else    //Try with 0 padded Values
            {
                receiveCode = base.ReceiveCommand;
                receiveCode = receiveCode.Replace("mm", String.Format("{0:00}", this.deviceDate.Month));
                receiveCode = receiveCode.Replace("dd", String.Format("{0:00}", this.deviceDate.Day));
                receiveCode = receiveCode.Replace("yyyy", String.Format("{0:00}", this.deviceDate.Year));
                return this.ConvertBytesToString(ReceiveData) == receiveCode;
            }
        }

    }

    [SESendCommand("QD")]
    [SEReceiveCommand("Date=mm-dd-yyyy")]
    public class CommandGetDate : SECommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).Length > -1;
        }

        public override object FormatReceiveData()
        {
            // The reply is in month-day-year order, and fields are split on '-'.
            string strReceiveData = (base.FormatReceiveData().ToString()).Replace("Date=", string.Empty);
            char[] separator = { '-' };
            if (strReceiveData != null)
            {
                string[] str = strReceiveData.Split(separator);
                DateTime DevTime;
                try
                {
                    //Trim .. to remove any leading zeros !!
                    int year = Convert.ToInt32(str[2].TrimStart(new char[] { '0' }));
                    int month = Convert.ToInt32(str[0].TrimStart(new char[] { '0' }));
                    DevTime = new DateTime(year, month, Convert.ToInt32(str[1].TrimStart(new char[] { '0' })));
                }
                catch
                {
                    // Any failure, including a missing field or an invalid calendar date, gives
                    // DateTime.MinValue without a trace.
                    DevTime = DateTime.MinValue;
                }
                return DevTime;
            }
            return null;
        }
    }

    /// <summary>
    /// Commands to read instrumentation information.
    /// </summary>
    [SESendCommand("QS")]
    public class CommandQuerySerialNumber: SECommand
    {
        public override bool VerifyReceiveData()
        {
            // A reply is valid only if it contains "SN=", and FormatReceiveData returns the rest
            // of the text with that marker removed.
            return ConvertBytesToString(ReceiveData).IndexOf("SN=") > -1;
        }

        public override object FormatReceiveData()
        {
            string strReceiveData = (base.FormatReceiveData().ToString()).Replace("SN=", string.Empty);
            return strReceiveData;
        }
    }

    [SESendCommand("FCD")]
    public class CommandDataFileCount : SECommand
    {
        /// <summary>
        /// Validity means the reply text converts to an int; FormatReceiveData then repeats the
        /// same conversion.
        /// </summary>
        public override bool VerifyReceiveData()
        {
            try
            {
              Convert.ToInt32(base.FormatReceiveData());
            }
            catch
            {
                return false;
            }

            return true;
        }

        public override object FormatReceiveData()
        {
            return Convert.ToInt32(base.FormatReceiveData());
        }

    }

    [SESendCommand("DIRD")]
    public class CommandDataFiles : SECommand
    {
        /// <summary>
        /// Accepts a reply whose length minus two bytes is a whole number of entries. With a
        /// 40-byte entry, for example, a 122-byte reply passes (120 % 40 == 0).
        /// </summary>
        public override bool VerifyReceiveData()
        {
            int structSize = Marshal.SizeOf(typeof(SoundExaminerFileEntry));
            return (ReceiveData.Count - 2) % structSize == 0;
        }

        public override object FormatReceiveData()
        {
            // The listing can only be decoded together with the expected count, so callers must
            // use the overload below.
            throw new InvalidOperationException("This method overload is not meant to be called.");
        }

        public object FormatReceiveData(int expectedFileCount)
        {
        
            int fileEntrySize = Marshal.SizeOf(typeof(SoundExaminerFileEntry));

            // Integer division drops the trailing bytes. In the 40-byte example, 122 bytes give 3
            // entries.
            int numFileEntries = ReceiveData.Count / fileEntrySize;

            // A mismatch with the count from CommandDataFileCount is only traced; the number of
            // entries decoded from the bytes is what is returned.
            if (numFileEntries != expectedFileCount)
            {
                ExTrace.WriteLineIf(true, string.Format("Different calc ({0}) vs. expected ({1}) file count...",
                    numFileEntries, expectedFileCount));
            }

            SoundExaminerFileEntry[] converted = new SoundExaminerFileEntry[numFileEntries];

            IntPtr ptr = IntPtr.Zero;
            try
            {
                // One unmanaged buffer of exactly one entry's size is reused for every entry and
                // freed in the finally block even if marshalling throws.
                ptr = Marshal.AllocCoTaskMem(fileEntrySize);
                int currentIndex = 0;
                byte[] receiveDataArray = ReceiveData.ToArray();
                for (int i = 0; i < numFileEntries; ++i)
                {
                    converted[i] = new SoundExaminerFileEntry();
                    // Marshal the const array to the unmanaged pointer.
                    Marshal.Copy(receiveDataArray, currentIndex, ptr, fileEntrySize);
                    // Marshal the unmanaged pointer piece to an object structure
                    Marshal.PtrToStructure(ptr, converted[i]);
                    currentIndex += fileEntrySize;
                }
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }

            return converted;
        }
    }
    #endregion  
}
