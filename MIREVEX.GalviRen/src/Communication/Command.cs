/*
 * Defines request and reply commands for the instrument. Each class carries its request text in a
 * AlleNiaSendCommand attribute. The query commands accept a reply only if its checksum passes and
 * it contains the expected keyword, then FormatReceiveData strips that keyword and returns the
 * remaining text or a DateTime. The set commands fill the placeholders of their attribute template
 * with zero-padded date or time parts and declare OKAY as the expected reply through
 * AlleNiaReceiveCommand.
 */
using System;
using System.Linq;

using System.IO.Ports;
using System.Text.RegularExpressions;
using MIREVEX.Localizer;

namespace MIREVEX.GalviRen.Communication
{
    /// <summary>
    /// The reply must pass the checksum and contain SERN. That keyword is removed from the
    /// formatted text, and the rest is returned as the serial number.
    /// </summary>
    [AlleNiaSendCommand("~#QA")]
    public class CommandGetSerialNumber : AlleNiaCommand
    {
        #region AlleNiaCommand Members
        public override bool VerifyReceiveData()
        {
            if (!VerifyChecksum()) return false;
            return (ReceiveDataString.IndexOf("SERN") > -1);
        }

        public override object FormatReceiveData()
        {
            string s = (string)base.FormatReceiveData();

            if (s != null)
                return s.Replace("SERN", "");
            else
                return null;
        }

         #endregion
    }

    [AlleNiaSendCommand("~#QM")]
    public class CommandGetModelNumber : AlleNiaCommand
    {

        #region AlleNiaCommand Members

        public override bool VerifyReceiveData()
        {
            if (!VerifyChecksum()) return false;

            // Accepted only when the checksum passes and the reply contains MODLHQT, which is then
            // stripped so the rest of the text is returned.
            return (ReceiveDataString.IndexOf("MODLHQT") > -1);
        }

        public override object FormatReceiveData()
        {
            string s = (string)base.FormatReceiveData();

            if (s != null)
            {
                return s.Replace("MODLHQT", ""); 
            }
            else
                return null;
        }

        #endregion
    }

    /// <summary>
    /// Expects DATE followed by month, day and year separated by commas.
    /// </summary>
    [AlleNiaSendCommand("~#QD")]
    public class CommandGetDate : AlleNiaCommand
    {
        private const string _DATE = "DATE";

        #region AlleNiaCommand Members

        public override bool VerifyReceiveData()
        {
            if (!VerifyChecksum()) return false;

            return (ReceiveDataString.IndexOf(_DATE) > -1);
        }

        public override object FormatReceiveData()
        {
            string s = (string)base.FormatReceiveData();

            if (s != null)
            {
                Regex re = new Regex(",");
                // The keyword's length is skipped rather than searched for, so the keyword must
                // start the formatted text.
                string[] Splitted = re.Split(s.Substring(_DATE.Length));

                DateTime Value;
                // Any parse or range failure, such as a missing part, a part of all zeros left
                // empty by TrimStart, or month 13, falls back to the current local date and time
                // instead of throwing.
                try
                {
                    // Remove leading 0 from day and month
                    int Year = Convert.ToInt32(Splitted[2].TrimStart(new Char[] { '0' }));
                    int Month = Convert.ToInt32(Splitted[0].TrimStart(new Char[] { '0' }));
                    int Day = Convert.ToInt32(Splitted[1].TrimStart(new Char[] { '0' }));

                    Value = new DateTime(Year, Month, Day);
                }
                catch
                { 
                    Value = DateTime.Now;
                }
                
                return Value;
            }
            else
            {
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// The template's mm, dd and yyyy are replaced with zero-padded values, so month 3 becomes 03
    /// and the year is always four digits.
    /// </summary>
    [AlleNiaSendCommand("~#SDmm,dd,yyyy")]
    [AlleNiaReceiveCommand("OKAY")]
    public class CommandSetDate : AlleNiaCommand
    {
        private DateTime _Date;

        public CommandSetDate(DateTime Date)
        {
            _Date = Date;
        }

        public override string SendCommand
        {
            get
            {
                string s = base.SendCommand;

                s = s.Replace("mm", string.Format("{0:00}",_Date.Month));
                s = s.Replace("dd", string.Format("{0:00}", _Date.Day));
                s = s.Replace("yyyy", string.Format("{0:0000}", _Date.Year));
    
                return s;
            }
        }
    }

    [AlleNiaSendCommand("~#QT")]
    public class CommandGetTime : AlleNiaCommand
    {
        private const string _TIME = "TIME";

        #region AlleNiaCommand Members

        public override bool VerifyReceiveData()
        {
            if (!VerifyChecksum()) return false;

            return (ReceiveDataString.IndexOf(_TIME) > -1);
        }

        public override object FormatReceiveData()
        {
            string s = (string)base.FormatReceiveData();

            if (s != null) 
            {
                Regex re = new Regex(",");
                string[] Splitted = re.Split(s.Substring(_TIME.Length));

                // The reply carries no date, so today's date is combined with the instrument's
                // hour, minute and second.
                DateTime CurrentTime = DateTime.Now;

                int Year = CurrentTime.Year;
                int Month = CurrentTime.Month;
                int Day = CurrentTime.Day;

                // Unlike the date command there is no fallback here, so a missing or non-numeric
                // part throws to the caller.
                int Hour = Convert.ToInt32(Splitted[0]);
                int Minute = Convert.ToInt32(Splitted[1]);
                int Second = Convert.ToInt32(Splitted[2]);

                return new DateTime(Year, Month, Day, Hour, Minute, Second);
            }
            else
                return null;
        }

        #endregion
    }

    [AlleNiaSendCommand("~#SThh,mm,ss")]
    [AlleNiaReceiveCommand("OKAY")]
    public class CommandSetTime : AlleNiaCommand
    {
        private DateTime _Date;

        public CommandSetTime(DateTime Date)
        {
            _Date = Date;
        }

        public override string SendCommand
        {
            get
            {
                string s = base.SendCommand;
                // ~#SThh,mm,ss
                s = s.Replace("hh", string.Format("{0:00}", _Date.Hour));
                s = s.Replace("mm", string.Format("{0:00}", _Date.Minute));
                s = s.Replace("ss", string.Format("{0:00}", _Date.Second));

                return s;
            }
        }
    }
}
