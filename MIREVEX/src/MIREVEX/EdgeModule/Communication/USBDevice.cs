/*
 * Talks to a USB charger one bay at a time through the FT_ driver functions wrapped by
 * FTD2XXInterop. To select a bay, the code drives the chip's CBUS pins in bit-bang mode with a
 * mask plus the bay index, then resets the bit mode so the lines return to serial use. Pulsing DTR
 * wakes the device in the selected bay. The enumerating constructor opens the charger, works out
 * its type from the EEPROM vendor and product ids, queries each occupied bay with text commands,
 * fills EdgeDevices and closes the charger again. The single-bay constructor prepares an instance
 * on which callers use Open, the Write and Read overloads and Close on the shared handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using MIREVEX.Config;
using BralaNex.Diagnostics;
using MIREVEX.Localizer;

namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// Class for USB connect devices
    /// </summary>
    public class USBDevice
    {
        /// <summary>
        /// Static, so all instances share it. TraceError gates the failure messages and
        /// TraceVerbose the bay messages from BayStatusLog. Several catch blocks write their
        /// messages without consulting it.
        /// </summary>
        public static readonly ExTraceSwitch trace = new ExTraceSwitch("EdgeCommTraceSwitch", "MIREVEX.Edge.Communications.EdgeComm Traces.");

        //constructor
        public USBDevice(uint id, string serialNumber, string description)
        {
            // Enumeration runs inside construction only when a serial number is given, so building
            // the object opens the charger, queries each bay and closes it before returning. With
            // an empty serial number, EdgeDevices and the status log stay null.
            _id = id;
            _chargerSN = serialNumber;
            _description = description;
            _rdbuffer = new StringBuilder(MAXBUFFERSIZE);
            if (_chargerSN.Length != 0)
            {
                InternalConstruct();
            }
        }
        /// <summary>
        /// Builds an instance for a single bay without touching the hardware. EdgeDevices and the
        /// status log stay null, and the id stays zero. _currentBayId chooses the pin mask that
        /// Open, Wake and the Write methods drive.
        /// </summary>
        public USBDevice(uint bayId, string chargerSerialNumber)
        {
            _currentBayId = bayId;
            _chargerSN = chargerSerialNumber;
            _rdbuffer = new StringBuilder(MAXBUFFERSIZE);
        }

        /// <summary>
        /// The list must exist before EnumerateEdgeDevices runs, because enumeration adds to it for
        /// every occupied or failing bay.
        /// </summary>
        private void InternalConstruct()
        {
            EdgeDevices = new EdgeDevices();
            _dump = new StringBuilder();
            EnumerateEdgeDevices();
        }

        //MEMBERS
        #region members

        /// <summary>
        /// size of the read buffer
        /// </summary>
        private const int MAXBUFFERSIZE = 260;

        /// <summary>
        /// driver status values
        /// </summary>
        private const UInt32 FT_OK = 0;
        /// <summary>
        /// Starting status in methods that call the driver. A method that fails before its first
        /// driver call succeeds returns this value instead of FT_OK.
        /// </summary>
        private const UInt32 FT_OTHER_ERROR = 18;

        /// <summary>
        /// purge both the receive and the transmit buffer
        /// </summary>
        private const UInt32 FT_PURGE_RX_TX = 3;

        /// <summary>
        /// Tells FT_OpenEx to treat its first argument as a serial number.
        /// </summary>
        private const UInt32 FT_OPEN_BY_SERIAL_NUMBER = 1;

        /// <summary>
        /// bit modes
        /// </summary>
        private const byte FT_BIT_MODE_RESET = 0x00;
        /// <summary>
        /// After a bay's pins are driven in this mode, FT_BIT_MODE_RESET returns the lines to
        /// normal serial use.
        /// </summary>
        private const byte FT_BIT_MODE_CBUS_BITBANG = 0x20;

        /// <summary>
        /// pin masks, the bay id is added to select the bay
        /// </summary>
        private const byte BAY_MASK = 0xF0;
        /// <summary>
        /// Open adds _currentBayId to this mask, while Close writes 0xF8 with no bay added. For bay
        /// index 2, BAY_MASK gives 0xF2 and this mask gives 0xFA.
        /// </summary>
        private const byte BAY_MASK_SERIAL = 0xF8;

        /// <summary>
        /// modem status bit set when a device sits in the bay
        /// </summary>
        private const UInt32 FT_MODEM_STATUS_DSR = 0x20;

        /// <summary>
        /// vendor and product ids of the chargers
        /// </summary>
        private const ushort EDGEDOCK_VID = 0x130C;
        private const ushort EDGEDOCK_PID_FIRSTGEN = 6;
        /// <summary>
        /// Open compares these with the low 16 bits of the EEPROM words: product 6 means a
        /// first-generation charger and product 7 a five-bay charger.
        /// </summary>
        private const ushort EDGEDOCK_PID_SECONDGEN = 7;

        /// <summary>
        /// charger types
        /// </summary>
        private const int CHARGER_TYPE_UNKNOWN = 0;
        private const int CHARGER_TYPE_FIRSTGEN = 1;
        /// <summary>
        /// Only CHARGER_TYPE_FIVEBAY makes EnumerateEdgeDevices scan five bays; first-generation
        /// and unknown types scan just bay 0.
        /// </summary>
        private const int CHARGER_TYPE_FIVEBAY = 2;

        /// <summary>
        /// bays per charger type
        /// </summary>
        private const int BAYS_FIVEBAY_CHARGER = 5;
        private const int BAYS_SINGLEBAY_CHARGER = 1;

        ///<summary>
        /// The charger handle
        ///</summary>
        private IntPtr _hDev;
        
        /// <summary>
        /// FT_OpenEx uses this value to find the charger, and every EdgeDevice built during
        /// enumeration is given a copy.
        /// </summary>
        private string _chargerSN = string.Empty;
        private string _description = string.Empty;
        private UInt32 _id;
        /// <summary>
        /// Set only by the single-bay constructor; it stays zero after enumeration, so Open and
        /// Close then use bay 0 masks.
        /// </summary>
        private UInt32 _currentBayId;

        /// <summary>
        /// USB Device vendor ID
        /// </summary>
        private UInt32 _vid;

        /// <summary>
        /// USB device Product ID
        /// </summary>
        private UInt32 _pid;

        /// <summary>
        /// Charger type
        /// <example>second generation ALLELIN Charger would be type 2.</example>
        /// </summary>
        private int _chargerType;

        /// <summary>
        /// read buffer
        /// </summary>
        private StringBuilder _rdbuffer;

        /// <summary>
        /// status log
        /// </summary>
        private StringBuilder _dump;

        /// <summary>
        /// returned value if the last received call
        /// </summary>
        private UInt32 _bytesReturned;

        /// <summary>
        /// Edge Bays availibiltiy 
        /// Second generation charger will support only bay 1, but device structure will have all 5 bays
        /// </summary>
        private bool[] _bayOccupied = new bool[BAYS_FIVEBAY_CHARGER];

        /// <summary>
        /// devices found in the bays of the charger
        /// </summary>
        public EdgeDevices EdgeDevices;

        #endregion
        //properties

        #region Properties

        /// <summary>
        /// Device ID
        /// </summary>
        public UInt32 Id
        {
            get { return _id; }
        }

        [ReadOnly(true)]
        public string SerialNumber
        {
            get { return _chargerSN; }
        }

        [ReadOnly(true)]
        public string Description
        {
            get { return _description; }
        }

        [ReadOnly(true)]
        public EdgeChargerTypes ChargerType
        {
            // The int is cast straight to EdgeChargerTypes, which relies on that enum using the
            // same numbers 0, 1 and 2 as the constants above.
            get { return (EdgeChargerTypes)_chargerType; }
        }

        [ReadOnly(true)]
        public bool[] OccupiedBays
        {
            // Returns the array itself, not a copy, so callers see and can change the enumeration
            // results. Entries beyond the scanned bays stay false.
            get { return _bayOccupied; }
        }

        [ReadOnly(true)]
        public UInt32 CurrentBayId
        {
            get { return _currentBayId; }
        }

        [ReadOnly(true)]
        public string ReadBuffer
        {
            // Shows the buffer as the last SendCommand, Read() or Read(int) left it, with no
            // filtering.
            get { return _rdbuffer.ToString(); }
        }

        [ReadOnly(true)]
        public string ReadBufferCleansed
        {
            get
            {

                string cleanstring;
                // Only SendCommand sets _bytesReturned, so the length used here is that of the
                // last command reply, even if a later Read has refilled the buffer. The count is
                // zero until the first command succeeds.
                if (_bytesReturned == 0)
                    return string.Empty;

                // Only the first _bytesReturned characters are used; anything after them in the
                // buffer is ignored.
                char[] charsRead = _rdbuffer.ToString().ToCharArray(0, (int)_bytesReturned);

                // A non-printable first character is dropped and the rest is decoded as ASCII. For
                // a reply of 0x06 followed by "1.05\r", the result is "1.05\r". Only the first
                // character is checked, so carriage returns and other control characters later in
                // the reply are kept for the caller to split on.
                if (!IsCharacterValid(charsRead[0]))
                {
                    byte[] bytes = new byte[charsRead.Length - 1];
                    for (int cnt = 0; cnt < charsRead.Length - 1; cnt++)
                        bytes[cnt] = (byte)charsRead[cnt + 1];
                    cleanstring = System.Text.Encoding.ASCII.GetString(bytes);
                }
                else
                {
                    cleanstring = new string(charsRead);
                }
                return cleanstring;

            }
        }

        #endregion
        /// <summary>
        /// Printable ASCII range, 32 (space) to 126 (tilde) inclusive; 10 and 13 give false.
        /// </summary>
        public static bool IsCharacterValid(char ch)
        {
            return (ch >= 32 && ch <= 126);
        }

        /// <summary>
        /// Call this method to get the Vid and Pid for the currently selected device
        /// </summary>
        /// <returns></returns>
        private UInt32 GetVidPid()
        {
            // Reads EEPROM words 1 and 2 into _vid and _pid and returns the status of the first
            // read that fails. Open needs both values before it can classify the charger.
            UInt32 ret = FT_OTHER_ERROR;
            ret = FTD2XXInterop.FT_ReadEE(_hDev, 1, out _vid);
            if (ret != FT_OK)
                return ret;
            ret = FTD2XXInterop.FT_ReadEE(_hDev, 2, out _pid);
            if (ret != FT_OK)
                return ret;
            return ret;
        }

        /// <summary>
        /// Writes cmd and waits for a reply of at least countBytes bytes. Each attempt writes cmd
        /// again, then polls the receive queue up to three times at 50 ms intervals; if all three
        /// attempts stay short, the method throws. With countBytes 3 and a 2-byte reply, cmd is
        /// written three times over about 450 ms before the exception. On success it reads every
        /// queued byte, not just countBytes. Failures surface as ApplicationException, which
        /// EnumerateEdgeDevices catches per bay.
        /// </summary>
        private UInt32 SendCommand(int currentBay, string cmd, int countBytes)
        {
            UInt32 ftStatus;
            UInt32 numBytes = 0;
            UInt32 numBytesAvailable = 0;
            UInt32 numBytesRead = 0;
            int ii = 0;
            int retries = 0;
            ftStatus = FT_OTHER_ERROR;
            // Empties the buffer so the text of a previous reply cannot remain alongside the new
            // one.
            _rdbuffer.Remove(0, _rdbuffer.Length);
            do
            {
                if ((ftStatus = FTD2XXInterop.FT_Write(_hDev, cmd, (uint)cmd.Length, ref numBytes)) != FT_OK)
                    throw new ApplicationException(string.Format("FT_Write() failed, error=0x{0}", ftStatus.ToString("X")));

                // A write that reports zero bytes sent counts as a timeout and is not retried.
                if (numBytes > 0)
                {
                    ii = 0;
                    do
                    {
                        Thread.Sleep(50);
                        ftStatus = FTD2XXInterop.FT_GetQueueStatus(_hDev, ref numBytesAvailable);
                        ii++;
                        if (numBytesAvailable >= countBytes)
                            break;
                    } while (ii < 3);
                }
                else
                    throw new ApplicationException("FT_Write() Timeout");

                if (numBytesAvailable >= countBytes)
                    break;
                retries++;
            } while (retries < 3);

            if ((ftStatus != FT_OK) || ((retries == 3) && (numBytesAvailable < countBytes)))
                throw new ApplicationException(string.Format("FT_GetQueueStatus() failed, error=0x{0},  max retries={1}", ftStatus.ToString("X"), ii));

            // Only reachable with countBytes 0; in every other case the loop has already made sure
            // countBytes bytes are queued.
            if (numBytesAvailable == 0)
                throw new ApplicationException("FT_GetQueueStatus() returned 0");

            ftStatus = FTD2XXInterop.FT_Read(_hDev, _rdbuffer, numBytesAvailable, ref numBytesRead);
            if (ftStatus != FT_OK)
                throw new ApplicationException(string.Format("FT_Read() failed, error=0x{0}", ftStatus.ToString("X")));

            if (numBytesRead == 0)
                throw new ApplicationException("FT_Read() Timeout");

            // The only place _bytesReturned changes, which is why ReadBufferCleansed reflects
            // command replies only.
            _bytesReturned = numBytesRead;

            return ftStatus;
        }

        /// <summary>
        /// initializes a bay: to turn the ir on, set the bit mode for the bay and toggle DTR
        /// </summary>
        private UInt32 InitBay(int bayId, ref UInt32 modemStatus)
        {
            UInt32 ftStat = FT_OTHER_ERROR;

            try
            {
                // Drives the bay's pins and pulses DTR low-high-low, then pauses 50 ms before the
                // modem status read that EnumerateEdgeDevices uses to decide occupancy. Bay index
                // 4 uses mask 0xF4.
                FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + bayId), FT_BIT_MODE_CBUS_BITBANG);
                FTD2XXInterop.FT_ClrDtr(_hDev);
                FTD2XXInterop.FT_SetDtr(_hDev);
                FTD2XXInterop.FT_ClrDtr(_hDev);
                Thread.Sleep(50);

                UInt32 ModemStat = 0;
                ftStat = FTD2XXInterop.FT_GetModemStatus(_hDev, ref ModemStat);
                if (ftStat != FT_OK)
                    throw new ApplicationException(string.Format("FT_GetModemStatus() failed initializing bay {0}, error = 0x{1}", bayId + 1, ftStat.ToString("X")));
                // modemStatus is written only after a successful status read; on failure the
                // caller's value is unchanged and the caller fails the bay because of the returned
                // status.
                modemStatus = ModemStat;
                // Driving the bay's pins again and then resetting the bit mode hands the lines
                // back to serial use for this bay. The purge then drops anything received during
                // the switch.
                FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + bayId), FT_BIT_MODE_CBUS_BITBANG);
                FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + bayId), FT_BIT_MODE_RESET);
                Thread.Sleep(50);

                ftStat = FTD2XXInterop.FT_Purge(_hDev, FT_PURGE_RX_TX);
                if (ftStat != FT_OK)
                    throw new ApplicationException(string.Format("FT_Purge() failed initializing bay {0}, error = 0x{1}", bayId + 1, ftStat.ToString("X")));


            }
            catch (ApplicationException ex)
            {
                // Errors are logged, not rethrown; the returned status is how the caller learns
                // that the bay failed.
                ExTrace.WriteLineIf(trace.TraceError, ex.Message);
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
            return ftStat;
        }

        /// <summary>
        /// fires off a purge to the current device
        /// </summary>
        /// <returns></returns>
        public UInt32 Purge()
        {
            // Purges both buffers on the current handle without checking IsOpen.
            UInt32 ret = FTD2XXInterop.FT_Purge(_hDev, FT_PURGE_RX_TX);
            return ret;
        }

        #region methods

        /// <summary>
        /// enumerate the edge devices connected to the USB device
        /// </summary>
        private UInt32 EnumerateEdgeDevices()
        {
            // Called only from InternalConstruct. For each bay it reads occupancy. For an occupied
            // bay it then sends rev, qs, getident and pb in that order, plus fb when the
            // personality is 2 or INVALID, and uses the first line of each cleansed reply. Each
            // occupied bay and each bay whose checks throw produces one EdgeDevice; an empty bay
            // that passes its checks produces none.
            int bayId = 0;
            string rev;
            string sn;
            string name;
            // Replies are split on carriage returns, and only the first piece is used for each
            // field.
            System.Text.RegularExpressions.Regex Re = new System.Text.RegularExpressions.Regex("\r");
            EdgeModelTypes modelID;
            UInt32 ret = FT_OTHER_ERROR;
            int qtyBays;
            UInt32 modemStatus;
            string[] bytes;
            string feature;
            string personality;
            int intfeature;


            try
            {
                if (!Open())
                    throw new ApplicationException(string.Format("Open failed for charger {0}", this._chargerSN));

                // Open has already called InitDevice without checking its result; this call's
                // status is the one that stops enumeration.
                ret = InitDevice();
                if (ret != FT_OK)
                    throw new ApplicationException(string.Format("Initializing settings failed for charger {0}", this._chargerSN));
 
 
                // A five-bay charger has bays 0 to 4 scanned; any other type has only bay 0
                // scanned.
                qtyBays = (_chargerType == CHARGER_TYPE_FIVEBAY) ? BAYS_FIVEBAY_CHARGER : BAYS_SINGLEBAY_CHARGER;
                for (bayId = 0; bayId < qtyBays; bayId++)
                {

                    // Each field defaults to the localized word for Unknown, so a bay that fails
                    // before a field is read reports that word for it.
                    string unknown = MIREVEXLocalizer.TranslateString("Unknown");
                    name = unknown;
                    sn = unknown;
                    rev = unknown;
                    modelID = EdgeModelTypes.Unknown;
                    try
                    {
                        modemStatus = 0;
                        ret = InitBay(bayId, ref modemStatus);
                        if (ret != FT_OK)
                            throw new ApplicationException(string.Format("Failed to initialize bay {0} in charger {1}.", bayId + 1, _chargerSN));

                        // The DSR bit marks an occupied bay: a modem status of 0x30 has bit 0x20
                        // set and counts as occupied, while 0x10 does not.
                        _bayOccupied[bayId] = ((modemStatus & FT_MODEM_STATUS_DSR) == 0) ? false : true;

                        if (_bayOccupied[bayId])
                        {
                            ret = SendCommand(bayId, "rev\r", 3);
                            if (ret != FT_OK)
                                throw new ApplicationException(string.Format("SendCommand Failed while retrieving revision number from bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                            bytes = Re.Split(ReadBufferCleansed);
                            if (bytes.Length < 1 || bytes[0].Length < 1)
                                throw new ApplicationException(string.Format("Failed to retrieve revision number from bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));
                            rev = bytes[0];

                            ret = SendCommand(bayId, "qs\r", 3);
                            if (ret != FT_OK)
                                throw new ApplicationException(string.Format("SendCommand Failed while retrieving serial number from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                            bytes = Re.Split(ReadBufferCleansed);
                            if (bytes.Length < 1 || bytes[0].Length < 1)
                                throw new ApplicationException(string.Format("Failed to retrieve serial number from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                            sn = bytes[0];
                            ret = SendCommand(bayId, "getident\r", 3);
                            if (ret != FT_OK)
                                throw new ApplicationException(string.Format("SendCommand Failed while retrieving retrieve identity string from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                            bytes = Re.Split(ReadBufferCleansed);
                            if (bytes.Length < 1 || bytes[0].Length < 1)
                                throw new ApplicationException(string.Format("Failed to retrieve identity string from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                            name = bytes[0];

                            personality = "INVALID";
                            ret = SendCommand(bayId, "pb\r", 6);
                            if (ret != FT_OK)
                                throw new ApplicationException(string.Format("SendCommand Failed while retrieving personality byte from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                            // Reset to empty before parsing. A first line starting with "PB "
                            // yields the rest, so "PB 4" gives "4". Otherwise, any line containing
                            // an asterisk yields INVALID. A reply matching neither leaves the
                            // value empty, and the bay then fails with the unknown-personality
                            // exception below.
                            personality = string.Empty;
                            bytes = Re.Split(ReadBufferCleansed);
                            if (bytes.Length > 0)
                            {
                                if (bytes[0].StartsWith("PB "))
                                    personality = bytes[0].Replace("PB ", string.Empty);
                                else
                                {
                                    foreach (string str in bytes)
                                        if (str.IndexOf("*") != -1)
                                        {
                                            personality = "INVALID";
                                            break;
                                        }
                                }
                            }

                            // Personality 4 maps directly to Eg5 and 5 to Eg5a. Values 2 and
                            // INVALID need the feature byte to tell Eg4 from Eg3, and any other
                            // value rejects the bay.
                            if (personality == "4")
                                modelID = EdgeModelTypes.Eg5;
                            else if (personality == "5")
                                modelID = EdgeModelTypes.Eg5a;
                            else if (personality == "2" || personality == "INVALID")
                            {
                                ret = SendCommand(bayId, "fb\r", 9);
                                if (ret != FT_OK)
                                    throw new ApplicationException(string.Format("SendCommand Failed while retrieving feature byte from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                                bytes = Re.Split(ReadBufferCleansed);
                                if (bytes.Length < 1 || bytes[0].Length < 1)
                                    throw new ApplicationException(string.Format("Failed to retrieve feature byte from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));
                                // The text after "FB " must parse as a decimal integer, or the bay
                                // fails with a conversion error.
                                feature = bytes[0].Replace("FB ", string.Empty);

                                try
                                {
                                    intfeature = Convert.ToInt32(feature);
                                    // Eg4 needs bits 0x100 and 0x02 set with bit 0x01 clear. 258
                                    // (0x102) gives Eg4, while 259 (0x103) and 2 give Eg3.
                                    if ((intfeature & 0x103) == 0x102)//determining eg-4+
                                        modelID = EdgeModelTypes.Eg4;
                                    else
                                        modelID = EdgeModelTypes.Eg3;
                                }
                                catch
                                {
                                    throw new ApplicationException(string.Format("Failed to convert feature byte from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));

                                }

                            }
                            else
                                throw new ApplicationException(string.Format("Unknown personality byte received from  bay {0} {1} in charger {2}.", bayId + 1, this._description, this._chargerSN));


                            // Only a fully identified bay gets the constructor that takes a model;
                            // that constructor's serial and model checks then decide the status.
                            EdgeDevices.Add(new EdgeDevice(bayId, rev, sn, name, _chargerSN, modelID));
                        }
                    }
                    catch (ApplicationException apex)
                    {
                        // A failing bay still gets an entry that keeps whatever rev, sn and name
                        // were read before the failure. Its serial becomes "bay N " plus sn, with
                        // N counted from 1: bay index 1 failing after reading serial X gives "bay
                        // 2 X". The shorter constructor sets the model to Unknown.
                        ExTrace.WriteLineIf(trace.TraceError, apex.Message);
                        //still add a device to the list
                        EdgeDevices.Add(new EdgeDevice(bayId, rev, string.Format("bay {0} {1}", bayId + 1, sn), name, _chargerSN));

                    }
                    catch (Exception ex)
                    {
                        // For other exception types, all fields read so far are dropped, and the
                        // entry carries only the bay label with empty strings.
                        ExTrace.WriteLineIf(trace.TraceError, ex.Message);
                        //still add a device to the list
                        EdgeDevices.Add(new EdgeDevice(bayId, string.Empty, string.Format("bay {0} {1}", bayId + 1, string.Empty), string.Empty, _chargerSN));
                    }
                }

            }
            catch (ApplicationException apex)
            {
                // Reached when Open or InitDevice fails. The returned status is FT_OTHER_ERROR if
                // Open failed, or InitDevice's code otherwise.
                ExTrace.WriteLineIf(trace.TraceError, string.Format("{0}", apex.Message));
                return ret;
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
            finally
            {
                // Runs on every path, including the early return; Close does nothing if no handle
                // was opened.
                Close();
            }
            // After a full scan this is the status of the last driver step of the last bay
            // scanned, and InternalConstruct does not look at it.
            return ret;
        }

        /// <summary>
        /// this method opens a command pipe
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Opens by serial number, reads the EEPROM ids, classifies the charger, applies the
            // serial settings and leaves the pins driven with BAY_MASK_SERIAL plus _currentBayId.
            // Returns true only when the charger type is recognised. All failures are logged
            // rather than thrown, so callers must check the result.
            bool bret = false;
            try
            {
                UInt32 ret = FT_OTHER_ERROR;
                if ((ret = FTD2XXInterop.FT_OpenEx(_chargerSN, FT_OPEN_BY_SERIAL_NUMBER, ref _hDev)) != FT_OK)
                    throw new ApplicationException(string.Format("FT_OpenEx failed, error = 0x{0}", ret.ToString("X")));

                if ((ret = GetVidPid()) != FT_OK)
                    throw new ApplicationException(string.Format("FT_ReadEE() failed, error = 0x{0}", ret.ToString("X")));

                bret = true;

                // Only the low 16 bits of each EEPROM word are compared. Vendor 0x130C with
                // product 6 or 7 is accepted; anything else sets the unknown type and makes Open
                // return false.
                if ((ushort)_vid == EDGEDOCK_VID && (ushort)_pid == EDGEDOCK_PID_FIRSTGEN)
                    _chargerType = CHARGER_TYPE_FIRSTGEN;
                else if ((ushort)_vid == EDGEDOCK_VID && (ushort)_pid == EDGEDOCK_PID_SECONDGEN)
                    _chargerType = CHARGER_TYPE_FIVEBAY;
                else
                {
                    _chargerType = CHARGER_TYPE_UNKNOWN;
                    bret = false;
                    throw new ApplicationException(string.Format("Unknown device, error = 0x{0}", ret.ToString("X")));
                }

                // InitDevice's status is ignored here; EnumerateEdgeDevices calls InitDevice again
                // and checks it.
                InitDevice();
                FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK_SERIAL + _currentBayId), FT_BIT_MODE_CBUS_BITBANG);

            }
            catch (ApplicationException ex)
            {
                ExTrace.WriteLineIf(trace.TraceError, ex.Message);
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
            return bret;
        }

        /// <summary>
        /// returns true if the package is open
        /// </summary>
        /// <returns></returns>
        private bool IsOpen()
        {
            // Openness depends only on the handle being non-zero, which Close restores.
            if (_hDev == IntPtr.Zero)
                return false;
            return true;
        }

        /// <summary>
        /// this method closes the command pipe
        /// Thest the DTR pins in ordr to put the charger in a default state
        /// </summary>
        public void Close()
        {

            if (!IsOpen())
                return;

            // Drives the pins with 0xF8, the value Open uses for bay 0, before closing. The handle
            // is then cleared, so a second Close returns at once.
            FTD2XXInterop.FT_SetBitMode(_hDev, 0xF8, FT_BIT_MODE_CBUS_BITBANG);
            FTD2XXInterop.FT_Close(_hDev);
            _hDev = IntPtr.Zero;
        }

        /// <summary>
        /// sets baud rate, data characteristics, flow control and timeouts of the charger
        /// </summary>
        public UInt32 InitDevice()
        {
            // Stops at the first failing step and returns its status, logging the error instead of
            // throwing. The final timeout call's status is returned without a check.
            UInt32 ret = FT_OTHER_ERROR;
            try
            {
                ret = FTD2XXInterop.FT_SetBaudRate(_hDev, 115200);
                if (ret != FT_OK)
                    throw new ApplicationException(string.Format("FT_SetBaudRate() failed, error = 0x{0}", ret.ToString("X")));

                // 8 data bits, 1 stop bit, no parity
                ret = FTD2XXInterop.FT_SetDataCharacteristics(_hDev, 8, 1, 0);
                if (ret != FT_OK)
                    throw new ApplicationException(string.Format("FT_SetDataCharacteristics() failed, error = 0x{0}", ret.ToString("X")));

                // no flow control
                ret = FTD2XXInterop.FT_SetFlowControl(_hDev, 0, 0, 0);
                if (ret != FT_OK)
                    throw new ApplicationException(string.Format("FT_SetFlowControl() failed, error = 0x{0}", ret.ToString("X")));

                ret = FTD2XXInterop.FT_Purge(_hDev, FT_PURGE_RX_TX);

                if (ret != FT_OK)
                    throw new ApplicationException(string.Format("FT_Purge() failed, error = 0x{0}", ret.ToString("X")));

                // Sets 2500 ms for both reads and writes; these timeouts limit how long the
                // FT_Read and FT_Write calls in this class can block when fewer bytes arrive than
                // requested.
                ret = FTD2XXInterop.FT_SetTimeouts(_hDev, 2500, 2500);
            }
            catch (ApplicationException ex)
            {
                ExTrace.WriteLineIf(trace.TraceError, ex.Message);
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
            return ret;
        }

        /// <summary>
        /// wakes the current bay, purges the buffers and writes the command
        /// </summary>
        public UInt32 Write(string cmd)
        {

            // Returns the number of bytes written; it is zero when the charger is closed or when a
            // step before the write fails.
            UInt32 numBytes = 0;

            if (IsOpen())
            {
                try
                {

                    // Wake first pulses DTR for the current bay. The pins are then driven and
                    // reset to serial mode, and the buffers purged, so the command goes to this
                    // bay with both buffers empty.
                    Wake();
                    UInt32 ftStatus = FT_OTHER_ERROR;

                    FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + (byte)_currentBayId), FT_BIT_MODE_CBUS_BITBANG);
                    FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + (byte)_currentBayId), FT_BIT_MODE_RESET);
                    ftStatus = FTD2XXInterop.FT_Purge(_hDev, FT_PURGE_RX_TX);

                    if (ftStatus != FT_OK)
                        throw new ApplicationException(string.Format("FT_Purge() failed, error = 0x{0}", ftStatus.ToString("X")));

                    ftStatus = FTD2XXInterop.FT_Write(_hDev, cmd, (uint)cmd.Length, ref numBytes);


                    if (ftStatus != FT_OK)
                        throw new ApplicationException(string.Format("FT_Write() failed, error=0x{0}", ftStatus.ToString("X")));

                }
                catch (ApplicationException ex)
                {
                    ExTrace.WriteLineIf(trace.TraceError, ex.Message);
                }
                catch (Exception ex)
                {
                    ExTrace.ShowException(ex);
                }
            }
            return numBytes;
        }

        private void BayStatusLog(string prefix)
        {
            // Adds the serial number of the EdgeDevices entry at position _currentBayId when the
            // list has one. A single-bay instance has a null list, so it logs only the bay number
            // counted from 1.
            if (EdgeDevices != null && EdgeDevices.Count > _currentBayId)
                ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("{0} {1} {2} in charger {3}", prefix, _currentBayId + 1, EdgeDevices[(int)_currentBayId].SerialNumber, _description));
            else
                ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("{0} {1}", prefix, _currentBayId + 1));
        }

        public UInt32 Write(byte[] buff)
        {

            UInt32 numBytes = 0;

            if (IsOpen())
            {
                try
                {
                    // Selects the bay by driving and then resetting the pins but, unlike the
                    // string overload, neither pulses DTR nor purges, so bytes already received
                    // stay queued.
                    FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + _currentBayId), FT_BIT_MODE_CBUS_BITBANG);
                    BayStatusLog("Enabling IR for bay");
                    FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + _currentBayId), FT_BIT_MODE_RESET);
                    BayStatusLog("Enabling serial I/O for bay");

                    UInt32 ftStatus = FTD2XXInterop.FT_Write(_hDev, buff, (uint)buff.Length, ref numBytes);

                    if (ftStatus != FT_OK)
                        throw new Exception(string.Format("FT_Write() failed, error=0x{0}", ftStatus.ToString("X")));

                }
                catch (Exception ex)
                {
                    // Errors go to Trace unconditionally rather than through the trace switch, and
                    // the method still returns numBytes as FT_Write left it.
                    Trace.WriteLineIf(true, ex.Message);
                }
            }
            return numBytes;

        }

        /// <summary>
        /// this method does not reset the ir port setup and just writes to the driver.  for instance this method is used for crawling the device
        /// </summary>
        /// <param name="buff"></param>
        /// <returns></returns>
        public UInt32 WriteNoSetup(byte[] buff)
        {

            UInt32 numBytes = 0;

            if (IsOpen())
            {
                try
                {
                    UInt32 ftStatus = FTD2XXInterop.FT_Write(_hDev, buff, (uint)buff.Length, ref numBytes);

                    if (ftStatus != FT_OK)
                        throw new Exception(string.Format("FT_Write() failed, error=0x{0}", ftStatus.ToString("X")));

                }
                catch (Exception ex)
                {
                    // Written with a true condition, so the message is output regardless of the
                    // trace switch.
                    ExTrace.WriteLineIf(true, ex.Message);
                }
            }
            return numBytes;
        }

        /// <summary>
        /// this method reads the bytes available on the command port into the read buffer
        /// </summary>
        /// <returns></returns>
        public UInt32 Read()
        {
            // Reads every queued byte into the shared read buffer and returns the count, or zero
            // when closed or on error. _bytesReturned is not updated, so ReadBufferCleansed still
            // uses the length of the last SendCommand reply.
            UInt32 numBytes = 0;
            if (IsOpen())
            {
                try
                {

                    UInt32 numBytesAvailable = 0;

                    UInt32 ftStatus = FTD2XXInterop.FT_GetQueueStatus(_hDev, ref numBytesAvailable);
                    if (ftStatus != FT_OK)
                        throw new Exception(string.Format("FT_GetQueueStatus() failed, error=0x{0}", ftStatus.ToString("X")));

                    ftStatus = FTD2XXInterop.FT_Read(_hDev, _rdbuffer, numBytesAvailable, ref numBytes);

                    if (ftStatus != FT_OK)
                        throw new Exception(string.Format("FT_Read() failed, error=0x{0}", ftStatus.ToString("X")));
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(true, ex.Message);
                }
            }
            return numBytes;
        }

        public UInt32 Read(ref byte[] buff)
        {
            // Uses the whole array length as the limit.
            return Read(ref buff, (UInt32)buff.Length);
        }
        /// <summary>
        /// Reads up to max bytes, or the whole array when max is 0, without first waiting for the
        /// queue to fill. FT_Read may then wait up to the read timeout set by InitDevice for the
        /// rest.
        /// </summary>
        public UInt32 Read(ref byte[] buff, UInt32 max)
        {
            UInt32 numBytes = 0;
            if (IsOpen())
            {
                try
                {

                    UInt32 numBytesAvailable = 0;

                    UInt32 ftStatus = FTD2XXInterop.FT_GetQueueStatus(_hDev, ref numBytesAvailable);
                    if (ftStatus != FT_OK)
                        throw new Exception(string.Format("FT_GetQueueStatus() failed, error=0x{0}", ftStatus.ToString("X")));

                    ftStatus = FTD2XXInterop.FT_Read(_hDev, buff, max == 0 ? (UInt32)buff.Length : max, ref numBytes);

                    if (ftStatus != FT_OK)
                        throw new Exception(string.Format("FT_Read() failed, error=0x{0}", ftStatus.ToString("X")));
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(true, ex.Message);
                }
            }
            return numBytes;
        }

        /// <summary>
        /// waits up to timeout milliseconds for max bytes, then reads if any byte is available
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="max"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public UInt32 ReadWithTimeout(ref byte[] buff, UInt32 max, int timeout)
        {
            // Polls every 10 ms, taking 10 off timeout each time, until max bytes are queued or
            // the time runs out. With timeout 100 and max 8 that is at most ten polls, about 100
            // ms. It reads only if something is queued, asking for max bytes or the array length
            // when max is 0, so FT_Read may wait up to the read timeout for the rest. With max 0
            // the loop ends after the first poll.
            UInt32 numBytes = 0;
            if (IsOpen())
            {
                try
                {
                    UInt32 numBytesAvailable = 0;
                    UInt32 ftStatus;
                    do
                    {

                        // The sleep comes before the first poll, so even a zero or negative
                        // timeout waits 10 ms once.
                        System.Threading.Thread.Sleep(10);
                        timeout -= 10;

                        ftStatus = FTD2XXInterop.FT_GetQueueStatus(_hDev, ref numBytesAvailable);
                        if (ftStatus != FT_OK)
                            throw new Exception(string.Format("FT_GetQueueStatus() failed, error=0x{0}", ftStatus.ToString("X")));

                    } while (numBytesAvailable < max && timeout > 0);

                    if (numBytesAvailable > 0)
                    {
                        ftStatus = FTD2XXInterop.FT_Read(_hDev, buff, max == 0 ? (UInt32)buff.Length : max, ref numBytes);

                        if (ftStatus != FT_OK)
                            throw new Exception(string.Format("FT_Read() failed, error=0x{0}", ftStatus.ToString("X")));
                    }
                }
                catch (Exception ex)
                {
                    ExTrace.WriteLineIf(true, ex.Message);
                }
            }
            return numBytes;
        }

        /// <summary>
        /// reads bytes in the buffer for the quantity specified
        /// </summary>
        /// <param name="countBytes"></param>
        /// <returns></returns>
        public UInt32 Read(int countBytes)
        {
            // Polls up to three times at 300 ms intervals for countBytes queued bytes, so it waits
            // at least 300 ms and at most about 900 ms. If the queue is still short, it logs an
            // error and returns zero. Otherwise it reads every queued byte into the shared read
            // buffer shown by ReadBuffer, leaving _bytesReturned unchanged.
            UInt32 numBytes = 0;
            int retries = 0;

            const int retryMsecSleep = 300;
            if (!IsOpen())
                return numBytes;
 
            UInt32 ret = FT_OTHER_ERROR;
            try
            {
                UInt32 numBytesAvailable = 0;
                do
                {
                    Thread.Sleep(retryMsecSleep);
                    ret = FTD2XXInterop.FT_GetQueueStatus(_hDev, ref numBytesAvailable);
                    retries++;
                } while (numBytesAvailable < countBytes && retries < 3);

                if (ret != FT_OK || (retries == 3 && numBytesAvailable < countBytes))
                    throw new ApplicationException(string.Format("FT_GetQueueStatus() failed, error=0x{0}", ret.ToString("X")));

                ret = FTD2XXInterop.FT_Read(_hDev, _rdbuffer, numBytesAvailable, ref numBytes);
                if (ret != FT_OK)
                    throw new ApplicationException(string.Format("FT_Read() failed, error=0x{0}", ret.ToString("X")));
            }
            catch (ApplicationException ex)
            {
                ExTrace.WriteLineIf(trace.TraceError, ex.Message);
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }

            return numBytes;
        }

        public Boolean Wake()
        {
            // Leaves the pins in bit-bang mode with the bay selected; Write(string) resets the bit
            // mode afterwards. Returns false only when the charger is not open.
            bool bret = false;
            if (!IsOpen())
                return bret;

            FTD2XXInterop.FT_SetBitMode(_hDev, (byte)(BAY_MASK + (byte)_currentBayId), FT_BIT_MODE_CBUS_BITBANG);
            FTD2XXInterop.FT_ClrDtr(_hDev);
            FTD2XXInterop.FT_SetDtr(_hDev);
            FTD2XXInterop.FT_ClrDtr(_hDev);
            Thread.Sleep(50);

            bret = true;
            return bret;
        }

        /// <summary>
        /// sends a device io control message to the charger
        /// </summary>
        public UInt32 DeviceIOControl(UInt32 Message)
        {
            // Sends the message with no input or output buffers and no IsOpen check. The result is
            // the driver status, and the returned byte count is discarded.
            UInt32 ret = 0;
            return (FTD2XXInterop.FT_IoCtl(_hDev, Message, IntPtr.Zero, 0, IntPtr.Zero, 0, ref ret, IntPtr.Zero));
        }


        #endregion
    }
}
