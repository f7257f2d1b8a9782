/*
 * Builds the text commands sent to NoisePro dosimeters, each returned as a BaseMessage that pairs
 * the command string with its NoiseProMessageType. The queries for time, date and serial number
 * start with "~#", and the other commands start with "#". SetTime and SetDate break a DateTime
 * into numeric fields and write each as at least two digits. WakeUp and ClearUnit check the serial
 * number with ValidateSerialNumberFormat before embedding it, so a malformed serial throws instead
 * of producing a command.
 */
using System;

namespace MIREVEX.NoiseProModule.Communication
{
    /// <summary>
    /// provides access to all the messages of know NoisePro dosimeters and DLs.
    /// </summary>
    public class NoiseProMessages
    {
        #region Queries

        /// <summary>
        /// ask a dosimeter to send its time
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage QueryTime()
        {
            // BaseMessage must be a value type: its fields are assigned on an unconstructed local,
            // which C# allows only for a struct whose fields are all set before it is used.
            BaseMessage block;
            block.Command = "~#QT";
            block.MsgType = NoiseProMessageType.QueryTime;
            return block;
        }


        /// <summary>
        /// ask a dosimeter to send its date
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage QueryDate()
        {
            BaseMessage block;
            block.Command = "~#QD";
            block.MsgType = NoiseProMessageType.QueryDate;
            return block;
        }


        /// <summary>
        /// ask a dosimeter to send its serial number
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage QuerySerialNumber()
        {
            BaseMessage block;
            block.Command = "~#QA";
            block.MsgType = NoiseProMessageType.QuerySerialNumber;
            return block;
        }

        #endregion

        #region Setters

        /// <summary>
        /// set the time on a dosimeter to the time on this PC
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SetTime()
        {
            // Reads the PC's local clock at the moment of the call.
            return SetTime(DateTime.Now);
        }


        /// <summary>
        /// set the time on a dosimeter to a given time
        /// </summary>
        /// <param name="dtm">the time to send to the dosimeter</param>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SetTime(DateTime dtm)
        {
            return SetTime(dtm.Hour, dtm.Minute, dtm.Second);
        }


        /// <summary>
        /// set the time on a dosimeter to the given arguments
        /// </summary>
        /// <param name="hour">hour in military time (0-23)</param>
        /// <param name="minute">minutes (0-59)</param>
        /// <param name="second">seconds (0-59)</param>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SetTime(int hour, int minute, int second)
        {
            BaseMessage block;
            // The 0# format pads each part to at least two digits, so 9:05:03 gives
            // "~#ST09,05,03". The values are not range-checked here.
            block.Command = String.Format("~#ST{0:0#},{1:0#},{2:0#}", hour, minute, second);
            block.MsgType = NoiseProMessageType.SetTime;
            return block;
        }


        /// <summary>
        /// set the date on a dosimeter to the time on the PC
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SetDate()
        {
            return SetDate(DateTime.Now);
        }


        /// <summary>
        /// set the date on a dosimeter to the given time
        /// </summary>
        /// <param name="dtm">the time to set the dosimeter to</param>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SetDate(DateTime dtm)
        {
            return SetDate(dtm.Month, dtm.Day, dtm.Year);
        }


        /// <summary>
        /// set the date on a dosimeter to the given values
        /// </summary>
        /// <param name="month">1-12</param>
        /// <param name="day">1-N, where N depends on the value of month</param>
        /// <param name="year">20xx is assumed so 2003 becomes 03 or just 03 becomes 2003</param>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SetDate(int month, int day, int year)
        {
            // let's just make sure this is reasonable
            DateTime test = new DateTime(year, month, day);

            // NoisePro designers thought 2001 and beyond might not be known by the device
            // so they set up the time to calc how many years have past since the 21 st century
            int adjYr = year;
            // Constructing test above throws ArgumentOutOfRangeException for an impossible date
            // such as 30 February, before any command is built. A year above 99 has 2000
            // subtracted, so 2009 becomes 9 and prints as "09", while a year given as 9 is left as
            // it is.
            if (adjYr > 99)
            {
                adjYr = adjYr - 2000;
            }

            // The month comes first; for example, 4 July 2009 gives "~#SD07,04,09".
            string cmd = String.Format("~#SD{0:0#},{1:0#},{2:0#}", month, day, adjYr);
            BaseMessage block;
            block.Command = cmd;
            block.MsgType = NoiseProMessageType.SetDate;
            return block;
        }

        #endregion

        #region Commands

        /// <summary>
        /// stop transmitting alarm points that have exceeded criteria
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage KeepQuiet()
        {
            BaseMessage block;
            block.Command = "#KQ";
            block.MsgType = NoiseProMessageType.KeepQuiet;
            return block;
        }


        /// <summary>
        /// transmit alarm status
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage TransmitAlarm()
        {
            BaseMessage block;
            block.Command = "#TA";
            block.MsgType = NoiseProMessageType.TransmitAlarms;
            return block;
        }


        /// <summary>
        /// transmit setup data
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage TransmitSetup()
        {
            BaseMessage block;
            block.Command = "#TS";
            block.MsgType = NoiseProMessageType.TransmitSetup;
            return block;
        }


        /// <summary>
        /// prepare dosimeter to receive new configuration data
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage PrepareSetup()
        {
            // The command returned by PrepareSetup is tagged with the RequestSetup type.
            BaseMessage block;
            block.Command = "#RS";
            block.MsgType = NoiseProMessageType.RequestSetup;
            return block;
        }


        /// <summary>
        /// transmit logged data
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage TransmitData()
        {
            BaseMessage block;
            block.Command = "#TD";
            block.MsgType = NoiseProMessageType.TransmitData;
            return block;
        }

        #endregion

        /// <summary>
        /// command to allow other dosimeters on the network to go back to sleep
        /// </summary>
        /// <param name="serialNumber">the serial number of the dosimeter not to be put to sleep</param>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage WakeUp(string serialNumber)
        {           
            // Validation runs first, so an invalid serial throws ArgumentException or Exception
            // and no command is returned.
            ValidateSerialNumberFormat(serialNumber);

            BaseMessage block;
            // The serial sits between "#WU" and a trailing "A", so a valid nine-character serial
            // gives a 13-character command.
            block.Command = String.Format("#WU{0}A", serialNumber);
            block.MsgType = NoiseProMessageType.WakeUp;
            return block;
        }


        /// <summary>
        /// clear the logged dosimeter data
        /// </summary>
        /// <param name="serialNumber">the serial number of the dosimeter to clear</param>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage ClearUnit(string serialNumber)
        {            
            ValidateSerialNumberFormat(serialNumber);

            BaseMessage block;
            // Uses the same layout as WakeUp: "#CU", then the nine-character serial, then "A".
            block.Command = String.Format("#CU{0}A", serialNumber);
            block.MsgType = NoiseProMessageType.ClearUnitData;
            return block;
        }


        /// <summary>
        /// ask for dosimeter status
        /// </summary>
        /// <returns>a command block to send to a dosimeter</returns>
        public static BaseMessage SendStatus()
        {
            BaseMessage block;
            block.Command = "#SS";
            block.MsgType = NoiseProMessageType.SendStatus;
            return block;
        }


        /// <summary>
        /// validate NoisePro serial number: 9 characters, starting with "N",
        /// followed by "P", "L", "X" or "N", with the month of calibration
        /// (01 - 12) at the fourth and fifth characters
        /// </summary>
        /// <param name="serialNumber">the NoisePro serial number to examine</param>
        public static void ValidateSerialNumberFormat(string serialNumber)
        {
            // A null serialNumber fails here with NullReferenceException, not ArgumentException.
            if (serialNumber.Length != 9)
            {
                throw new ArgumentException("Serial number must have 9 characters.", "serialNumber");
            }

            string partOne = serialNumber.Substring(0, 1);
            if (partOne != "N")
            {
                throw new ArgumentException("Not a valid NoisePro serial number.", "serialNumber");
            }

            string partTwo = serialNumber.Substring(1, 1);
            // The accepted letters are the second letters of the model codes in NoiseProInfo: NP,
            // NL, NX and NN.
            bool isValid = (partTwo == "P" || partTwo == "L" || partTwo == "X" || partTwo == "N");
            if (!isValid)
            {
                throw new ArgumentException("Not a valid NoisePro serial number.", "serialNumber");
            }

            // figure out the month of calibration
            int month = 0;
            try
            {
                // Only the fourth and fifth characters (indexes 3 and 4) are parsed, and the third
                // and last four characters are never examined. Non-numeric text raises
                // FormatException from Convert.ToInt32, which is rethrown as ArgumentException
                // with the original as its inner exception.
                month = Convert.ToInt32(serialNumber.Substring(3, 2));
            }
            catch (Exception e)
            {
                throw new ArgumentException("Not a valid NoisePro serial number. ", "serialNumber", e);
            }

            // An out-of-range month such as "13" or "00" throws a plain Exception, not
            // ArgumentException, so a caller catching only ArgumentException will not catch this
            // case.
            if (month < 1 || month > 12)
            {
                throw new Exception("Month number within the serial number is invalid.");
            }
        }
    }
}
