/*
 * Loads a whole firmware S-record file into memory and splits it into records for transfer. Load
 * reads the file into fileData, checks the header and calls BuildRecordArray, which calls
 * GetNextMldSRecord repeatedly. Each call continues from the shared index, so records come out in
 * file order. GetNextMldSRecord returns a record's bytes, an empty array when it reaches S9, or
 * null on end of data or bad data. Records is complete only when Load returns true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MIREVEX.BaseModule.DataFiles;

namespace MIREVEX.EdgeModule.Communication
{
/*
 * Read S-records from MLD Sentinel firmware file.
 * 
 * S-record format:
 *      S       Single character - 0x53
 *      Type    Two characters - '0' to '9'
 *      Data    Two to 64 characters (i.e. one to 32 hex bytes)
 *      CR/LF   Two characters - 0x0D 0x0A
 *      
 * We use type S0, just as a placeholder since we don't write device names.
 * Each type S1 or S2 record contains at most 16 data bytes.  All data bytes
 * are ASCII hex digits 0-9, A-F, a-f.  The file does not contain binary bytes.
 * 
 * Data is preceded by two byte length and four byte address.
 * 
 * Layout:
 *      (S1 or S2)
 *      Byte 0:             200 or 100, number of data bytes, starting at byte 3.
 *      Bytes 1, 2:         High and low byte of address.
 *      Bytes 3 .. Byte n:  Data bytes up to 16 bytes.
 */

    public class SRecord : SPFile
    {
        public SRecord()
            : base()
        {
            records = new List<byte[]>();
        }

        /// <summary>
        /// Load S-records from the specified file.
        /// </summary>
        /// <param name="path">Path to file to load.</param>
        /// <returns>True if load was successful.  Use 'Records' to get the data.</returns>
        public bool Load(string path)
        {
            bool ret = false;
            try
            {
                this.FileName = path;
                this.OpenFile(false);
                // fileData holds the entire file and index restarts at 0, so every scan begins at the
                // first byte.
                fileData = this.ReadFile();
                index = 0;
                records.Clear();


                // Parsing goes on when the first byte is 'S' and the second is '0'; otherwise the
                // method logs and returns false. An empty file throws here, and the catch reports
                // it before false is returned.
                if (fileData[0] == S && fileData[1] == S0)
                {
                    ret = BuildRecordArray();
                }
                else
                {
                    Trace.WriteLineIf(true, "S0 not found");
                }
            }
            catch (Exception ex)
            {
                BralaNex.Diagnostics.ExTrace.ShowException(ex);
            }
            // Runs after success and after a caught exception alike.
            CloseFile();
            return ret;
        }

        /// <summary>
        /// Each returned data item is an S-record with the start marker 'S' in the 
        /// first byte.  The normal return data uses type S1 or S2. The S1 type has a
        /// 16-bit address field; S2 has a 24-bit address field.  The last item holds
        /// only the 'S' and '9' bytes of the S9 terminator.
        /// </summary>
        public List<byte[]> Records
        {
            // Each entry holds the ASCII bytes of one line, from its 'S' up to but not including
            // the line end.
            get
            {
                return records;
            }
        }

        /// <summary>
        /// Build an internal array of S-records from a memory stream.
        /// </summary>
        /// <returns>True if we have successfully compiled all records.</returns>
        private bool BuildRecordArray()
        {
            // Returns true only when an S9 terminator is reached after at least one S1 or S2
            // record. A null record stops the loop with false and leaves the records read so far
            // in the list. For example, lines S0, S1, S1, S9 give three entries, the last being
            // just 'S','9'.
            bool status = false;
            try
            {
                while (true)
                {
                    byte[] rec = GetNextMldSRecord();
                    if (rec == null)
                    {
                        break;
                    }
                    if (rec.Length == 0)
                    {
                        if (records.Count == 0)
                        {
                            Trace.WriteLineIf(true, "Got S9 with no previous S1 or S2");
                            break;
                        }
                        // The S9 line's own bytes are dropped; only the two-byte marker is stored.
                        rec = new byte[2];
                        rec[0] = S;
                        rec[1] = S9;
                        records.Add(rec);
                        status = true;
                        break;
                    }
                    records.Add(rec);
                }
            }
            catch (Exception ex)
            {
                BralaNex.Diagnostics.ExTrace.ShowException(ex);
            }

            return status;
        }

        /*
         * Syntax used here to represent the S-Record format:
         * 
         *	[]		XX     between [] is optional
         *  {}		XX     between {} is required
         *			XX..   two periods indicate any number of repetitions
         *
         * The S-record format begins with the first [S] character of a
         * a S-record [S123..] and continues to the <CR><LF> characters
         * without any start or stop bits.after the <CR><LF>.
         *
         * Parse our S-records for the following format:
         * [S]  {1} [2] [3]  [BytesCount] [.] [DataHex]  [<CR><LF>]
         * [S]  {1}  [2] [3]    {25}      [.]    {n}       [<CR><LF>]
         */
        private byte [] GetNextMldSRecord()
        {
            // Start with a null record.
            byte [] rec = null;

            // Scans forward to the next 'S' followed by '1' or '2', skipping the S0 header and the
            // CR/LF of the previous line. If 'S','9' comes first, it returns an empty array
            // without moving index. If the scan reaches the last byte, rec stays null.
            try
            {
                // Locate the first [S] in the S-record and look for a null packet
                // signature of [S][9] which is an S9 packet an terminator.
                while (index < (fileData.Length - 1) && (fileData[index] != S || (fileData[index + 1] != S1 && fileData[index + 1] != S2)))
                {
                    if (fileData[index] == S && fileData[index + 1] == S9)
                    {
                        rec = new byte[0];
                        return rec;
                    }
                    index++;
                }

                // Get the length of the S-record string including
                // the first [S] and any subsequent data bytes.
                if (index < (fileData.Length - 1))
                {
                    // Record the starting byte of the S-record.
                    int startIndex = index;

                    // Locate the <CR> or <LF> bytes indicating the
                    // end the S-record.
                    while (index < (fileData.Length - 1) && (fileData[index] != CR && fileData[index + 1] != LF))
                    {
                        // The scan stops when the current byte is CR or the next byte is LF; for a
                        // CR/LF line end that byte is the CR.
                        index++;
                    }

                    // Finished reading the file? Return null.
                    if (index >= (fileData.Length - 1))
                    {
                        // No line end was found before the last byte, so the record is incomplete.
                        Trace.WriteLineIf(true, "Unexpected end of file");
                        rec = null;
                    }
                    else
                    {
                        // Indicate the actual number of S-record bytes
                        // before the terminating line end.
                        int count = index - startIndex;

                        // Collect the S-record bytes.
                        rec = new byte[count];
                        // Copies from the 'S' up to but not including the CR. For example,
                        // "S10A\r\n" at offset 0 stops with index 4, so count is 4 and rec is
                        // "S10A"; index stays on the CR for the next call.
                        for (int i = 0; i < count; i++)
                        {
                            rec[i] = fileData[startIndex++];
                        }

                        // Verify all bytes are hex values.
                        for (int i = 1; i < count; i++)
                        {
                            // Starts at 1 to skip the 'S'. The type digit and every following
                            // character must be hex, or the whole record becomes null.
                            if (!IsHex(rec[i]))
                            {
                                Trace.WriteLineIf(true, "Non-hex data in MLD S-record");
                                rec = null;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BralaNex.Diagnostics.ExTrace.ShowException(ex);
                rec = null;
            }

            if (rec == null)
            {
                // Also reached when no further S1, S2 or S9 is found before the end of data.
                Trace.WriteLineIf(true, "Error parsing S-record");
            }
            
            return rec;
        }

        /// <summary>
        /// Return wether the function is a hexidecimal character.
        /// </summary>
        /// <param name="b">Byte to test.</param>
        /// <returns>True if it's a hexidecimal value.  Else, false.</returns>
        public static bool IsHex(byte b)
        {
            // Accepts ASCII '0'–'9' (0x30–0x39), 'A'–'F' (0x41–0x46) and 'a'–'f' (0x61–0x66).
            if (b < 0x30 || b > 0x39)
            {
                if (b < 0x41 || b > 0x46)
                {
                    if (b < 0x61 || b > 0x66)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The full MLD firmware S-records file.
        /// </summary>
        private byte[] fileData;

        /// <summary>
        /// Reference index of the firmware S-records file.
        /// </summary>
        private int index;

        /// <summary>
        /// After creating the internal byte[] array, we copy each 
        /// <CR><LF> terminated S-record line into a list and copy
        /// that list to a single array of bytes and hand it off to the
        /// XModem protocol for transfer.
        /// </summary>
        private List<byte[]> records;

        /// <summary>
        /// The markers are ASCII character codes and are compared directly with the raw file bytes.
        /// </summary>
        private static byte S = (byte) 'S';
        private static byte S0 = (byte) '0';
        private static byte S1 = (byte) '1';
        private static byte S2 = (byte) '2';
        private static byte S9 = (byte) '9';
        private static byte CR = (byte) '\r';           // 0x0D
        private static byte LF = (byte) '\n';           // 0x0A
    }
}
