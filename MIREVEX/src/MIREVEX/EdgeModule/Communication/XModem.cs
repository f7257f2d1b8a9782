/*
 * Moves data between this program and an attached device through the base class's _device link. It
 * downloads recorded files and setup data as an XModem-style receiver, uploads setup data as an
 * XModem sender, and flashes firmware by streaming S-records that are each acknowledged. Each
 * session starts with a carriage-return-terminated text command, and single control bytes then
 * drive the block exchange. The transfer methods share the blockSize, blockNumber, data and file
 * fields, so one instance should run one transfer at a time. Received blocks pass header, inverted
 * block number, sequence and 8-bit additive checksum checks before they are written and ACKed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using MIREVEX.BaseDAL;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Runtime.InteropServices;
using BralaNex.Diagnostics;

namespace MIREVEX.EdgeModule.Communication
{
    public class XModem : EDGComm
    {
        /// <summary>
        /// Error covers failed starts, cancels, retry or empty-read exhaustion and exceptions.
        /// NoData means an EOT arrived before one full block was stored.
        /// </summary>
        public enum RetrieveFileResult
        {
            Error,
            NoData,
            Success
        }
        private const Byte SOH = 0x01;
        private const Byte STX = 0x02;
        private const Byte EOT = 0x04;
        private const Byte ACK = 0x05;
        private const Byte NAK = 0x15;
        private const Byte CAN = 0x18;
        /// <summary>
        /// Checked as retries++ == MAX_RETRIES, which compares before incrementing, so the eleventh
        /// consecutive failure (counter already 10) ends the transfer.
        /// </summary>
        private const int MAX_RETRIES = 10;
        /// <summary>
        /// Counted down with --numZeroBytesRead and never reset, even after good blocks. With 2,
        /// the second empty read anywhere in a transfer ends it.
        /// </summary>
        private const int MAX_ZEROBYTE_RESPONSES = 2;
        /// <summary>
        /// The monitor string is chosen by model in SendMonitorRequest; the other three open the
        /// download, setup-upload and setup-download sessions.
        /// </summary>
        private const string START_DOWNLOAD = "getdata\r";
        private const string START_SETUP = "setcfg\r";
        private const string GET_CONFIG = "getcfg\r";
        private const string MONITOR_EG_3_4 = "-mon\r";
        private const string MONITOR_EG_5 = "=mon\r";

        /// <summary>
        /// Set at the start of each transfer: 128 for GetConfig and SendSetup, 1024 for
        /// RetrieveFile. Receive frames are 3 + blockSize + 1 bytes.
        /// </summary>
        private int blockSize;
        private byte[] data;
        /// <summary>
        /// A byte, so the expected or outgoing block number wraps from 255 to 0.
        /// </summary>
        private byte blockNumber;
        /// <summary>
        /// Output stream of the current download; it is closed at the Finished label or in the
        /// catch block.
        /// </summary>
        FileStream file;

        public XModem()
        {
        }

        protected void ShowEvent(LogNotificationType type, Object Parameter)
        {
        }


        /// <summary>
        /// Writes a 256-byte filler block up to four times, waiting 100 ms after each, and stops as
        /// soon as any reply byte is read. Returns true only if the device answered. UpdateFirmware
        /// calls it after a failed erase or an incomplete transfer, before sending the start
        /// command.
        /// </summary>
        public bool PadDevice()
        {
            bool success = false;
            byte[] buff = new byte[32];
            byte[] dummyData = new byte[256];
            for (int i = 0; i < dummyData.Length; i++)
                dummyData[i] = 0x2e;

            {
                for (int i = 0; i < 4; i++)
                {
                    _device.Write(dummyData);
                    System.Threading.Thread.Sleep(100);
                    if (_device.Read(ref buff) > 0)
                    {
                        success = true;
                        break;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Flashes the device in this order: the monitor request and mode byte, erase ('e') with an
        /// "ok" check, program ('p'), then each S-record waiting for a reply containing "ACK".
        /// After that, 'g' is sent and GetFirmwareRevision runs whatever the outcome. Returns true
        /// only if every record was counted as acknowledged. The progress bar is touched through
        /// its Dispatcher when called off its owning thread, as WPF requires.
        /// </summary>
        public bool UpdateFirmware(List<byte[]> srecs, ProgressBar progressBar, EdgeModelTypes modelID)
        {
            var ascii = new ASCIIEncoding();
            byte[] buff = new byte[1024];
            byte[] dummyData = new byte[256];
            string str;
            uint bytesRead;

            //Create the dummy data buffer to send after an ack is not received.
            var lastByte = ascii.GetBytes("A")[0];
            for (int i = 0; i < dummyData.Length; i++)
                dummyData[i] = lastByte;

            if (!this.BeginFirmwareUpdate(modelID))
            {
                Trace.WriteLineIf(trace.TraceError, "Error initiating firmware update");
                return false;
            }
            System.Threading.Thread.Sleep(100);
            // The reply to the monitor request is only drained; its text is not checked.
            bytesRead = _device.Read(ref buff);
            str = ascii.GetString(buff, 0, (int)bytesRead);

            if (!this.SendEraseFirmwareCommand())
            {
                Trace.WriteLineIf(trace.TraceError, "Error sending erase firmware memory command");
                this.PadDevice();
                this.SendStartFirmwareCommand();
                return false;
            }

            // Eg5 and Eg5a get 3700 ms before the erase reply is read, other models 200 ms. The
            // reply must contain "ok" anywhere.
            System.Threading.Thread.Sleep(modelID == EdgeModelTypes.Eg5 || modelID == EdgeModelTypes.Eg5a ? 3700 : 200);
            bytesRead = _device.Read(ref buff);
            str = ascii.GetString(buff, 0, (int)bytesRead);
            if (str.IndexOf("ok") < 0)
            {
                Trace.WriteLineIf(trace.TraceError, "Error erasing fimware memory");
                // A failed erase pads and sends 'g' before returning false. A failed 'p' write
                // below returns without either.
                this.PadDevice();
                this.SendStartFirmwareCommand();
                return false;
            }

            if (!this.SendProgramFirmwareCommand())
            {
                Trace.WriteLineIf(trace.TraceError, "Error setting firmware program mode");
                return false;
            }

            System.Threading.Thread.Sleep(100);
            bytesRead = _device.Read(ref buff);
            str = ascii.GetString(buff, 0, (int)bytesRead);


            Trace.WriteLineIf(trace.TraceInfo, "Firmware erased.  Sending " + srecs.Count + " s-records.");

            // Range is 0 to the record count; each text ACK below advances the bar by one.
            if (!progressBar.Dispatcher.CheckAccess())
                progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    progressBar.Maximum = srecs.Count;
                    progressBar.Minimum = 0;
                });
            else
            {
                progressBar.Maximum = srecs.Count;
                progressBar.Minimum = 0;
            }

            int numAcks = 0;
            // Requested reply length per read for non-final records: 3 bytes for Eg5/Eg5a, 5 for
            // others, with a 70 ms timeout.
            int minResponseSize = modelID == EdgeModelTypes.Eg5 || modelID == EdgeModelTypes.Eg5a ? 3 : 5;
            int numNaks = 0;
             // Send each S-Record
            for (int i = 0; i < srecs.Count; i++)
            {
                byte[] outData = (byte[]) srecs[i];
                bool ackd = false;

                // Each record is written up to 5 times, and each write gets up to 4 reads. A
                // silent non-final record therefore costs 5 writes and 20 empty reads, each
                // followed by a dummyData write, before the transfer aborts.
                for (int retries = 0; retries < 5; retries++)
                {
                    Trace.WriteLineIf(trace.TraceWarning && retries > 0, "Retrying write of s-record: " + i);
                    var written = _device.WriteNoSetup(outData);


                    // A short write stops the retries with ackd still false, so the check after
                    // this loop aborts the whole transfer and numAcks stays below srecs.Count.
                    if (written != outData.Length)
                    {
                        Trace.WriteLineIf(trace.TraceError,"Error writing s-record");
                        i = srecs.Count;
                        break;
                    }

                    System.Threading.Thread.Sleep(20);

                    for (int j = 0; j < 4; j++)
                    {

                        for (int x = 0; x < buff.Length; x++)
                            buff[x] = 0;

                        int timeout = 70;
                        int readSize = minResponseSize;
                        // The last record gets a 1000 ms timeout and may read the whole 1024-byte
                        // buffer. For it, an empty or non-ACK reply is still counted as
                        // acknowledged below.
                        if (i == srecs.Count - 1)
                        {
                            timeout = 1000;
                            readSize = buff.Length;
                        }
                        bytesRead = _device.ReadWithTimeout(ref buff, (uint) readSize, timeout); //This is to handle an Eg5 firmware update response misinterpretation.
                        if (bytesRead == 0)
                        {
                            if (i == srecs.Count - 1)
                            {
                                Trace.WriteLineIf(trace.TraceInfo , "Got 0-byte response to last s-record.  Considering this an ACK.");
                                ackd = true;
                                numAcks++;
                                break;
                            }
                            else
                            {
                                Trace.WriteLineIf(trace.TraceError , "Got no response to s-record " + i + ".  Writing pad bytes and retrying.");
                                _device.Write(dummyData);
                                numNaks++; // indicate resend
                            }
                            // Moves on to the next of the 4 reads for this write rather than
                            // rewriting the record.
                            continue; //using continue here because break was caught up the chain at for "j" at first, bad.
                        }

                        try
                        {
                            str = ascii.GetString(buff, 0, (int)bytesRead);
                            // Matches "ACK" anywhere in the reply text, so extra bytes around it
                            // do not matter.
                            if (str.IndexOf("ACK") >= 0)
                            {
                                ackd = true;
                                Trace.WriteLineIf(trace.TraceInfo, "Got ACK to s-record: " + i);
                                numAcks++;
                                if (!progressBar.Dispatcher.CheckAccess())
                                    progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                    {
                                        progressBar.Value += 1;
                                    });
                                else
                                {
                                    progressBar.Value++;
                                }


                            }
                            else if (i == srecs.Count - 1)
                            {
                                Trace.WriteLineIf(trace.TraceInfo , "Got partial response to last s-record.  Considering this an ACK.");
                                ackd = true;
                                numAcks++;
                            }

                            else
                            {
                                // Any other non-empty reply to a non-final record leaves ackd
                                // false, so the break below returns to the retry loop and the
                                // record is written again.
                                Trace.WriteLineIf(trace.TraceWarning , "Got NAK to s-record: " + i);
                                numNaks++;
                            }
                        }
                        catch (Exception e)
                        {
                            //added this catch for out of range index, due to possible 0 length buffer. 
                            ExTrace.ShowException(e);
                        }
                        // Any non-empty reply ends the read loop, whether or not it was an ACK.
                        break;
                    }
                    if (ackd)
                        break;
                }
                if (!ackd)
                {
                    Trace.WriteLineIf(trace.TraceError, "Got no ACK to s-record " + i + ".  Transfer aborted.");
                    break;
                }
            }

            // Success needs one counted acknowledgement per record. An empty srecs list gives 0 ==
            // 0, which is true.
            var updateOk = numAcks == srecs.Count;
            if (!updateOk)
                PadDevice();

            // 'g' is sent on both outcomes, after padding on failure, and its reply is read and
            // discarded.
            SendStartFirmwareCommand();
            _device.Read(ref buff);
            //Added for a bug which would lock up the EG5 during the flash re-write and cause it to freeze up after.
            //This forces a proper flash and tests it working.

            GetFirmwareRevision();

            // The last record is usually accepted through the empty or partial-reply path, which
            // does not advance the bar. This step fills it before the 1 s pause.
            if (updateOk)
            {
                Trace.WriteLineIf(trace.TraceInfo, "Firmware updated");
                if (!progressBar.Dispatcher.CheckAccess())
                    progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        progressBar.Value += 1;
                    });
                else
                {
                    progressBar.Value++;
                }

                System.Threading.Thread.Sleep(1000);
            }

            // The bar is reset to 0 on every outcome before returning.
            if (!progressBar.Dispatcher.CheckAccess())
                progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    progressBar.Value = 0;
                });
            else
            {
                progressBar.Value = 0;
            }
            return updateOk;
        }


        /// <summary>
        /// Downloads setup data in 128-byte SOH blocks after flushing with CAN and sending getcfg;
        /// no starting NAK is sent here. The first NAK goes out only after an empty or bad read.
        /// The result is Success on EOT after at least one block, NoData on an earlier EOT, and
        /// Error otherwise. The output file is kept on failure.
        /// </summary>
        public RetrieveFileResult GetConfig(string filename)
        {
            RetrieveFileResult res = RetrieveFileResult.Error;
            blockSize = 128;
            blockNumber = 0;
            bool data1 = true;
            int retries = 0;
            // Frame layout: header byte, block number, inverted block number, 128 data bytes and a
            // checksum, which makes 132 bytes.
            int mbytesRead = 3 + blockSize + 1;
            int totalBytesRead = 0;
            int numZeroBytesRead = MAX_ZEROBYTE_RESPONSES;
            // Set when a stray single byte arrives after data. The next empty read is then taken
            // as the end of the transfer and returns Success.
            bool ignoreNextZeroByteRead = false;

            try
            {
                var buff = new byte[mbytesRead];
                file = System.IO.File.Open(filename, FileMode.Create, FileAccess.ReadWrite);
                var writer = new BinaryWriter(file);
                // Flush(true) sends CAN up to five times with 30 ms waits and reads in between,
                // draining input before the request.
                Flush(true);
                if (!RequestGetSetup())
                {
                    Trace.WriteLineIf(trace.TraceError, "Error initiating XMODEM download");
                    goto Finished;
                }

                while (true)
                {
                    // Read drops one stray leading non-control byte when a control byte follows
                    // it.
                    var bytesRead = Read(ref buff);
                    Trace.WriteLineIf(trace.TraceInfo, string.Format("Received {0} bytes", bytesRead));
                    if (bytesRead <= 0)
                    {
                        Trace.WriteLineIf(trace.TraceError, "Zero bytes returned");
                        //Check for a dead EOT and assume the transfer succeeded if there are no errors on the next read.
                        if (ignoreNextZeroByteRead == true)
                        {
                            Trace.WriteLineIf(trace.TraceError, "Returning success on assumed EOT.");
                            res = RetrieveFileResult.Success;
                            goto Finished;
                        }
                            
                        // Both exits leave res as Error. The retry count is shared with all other
                        // failure kinds, so earlier bad frames shorten this budget.
                        if (retries++ == MAX_RETRIES)
                        {
                            Flush(true);
                                break;
                        }
                        else if (--numZeroBytesRead <= 0)
                        {
                            Flush(true);
                                break;
                        }
                        else
                        {
                            SendNAK();
                            continue;
                        }
                    }

                    string ss = Encoding.ASCII.GetString(buff, 0, bytesRead);

                    // A single byte is a control reply: EOT finishes, CAN aborts, and anything
                    // else is treated as noise and NAKed.
                    if (bytesRead == 1)
                    {
                        var x = buff[0];
                        switch (x)
                        {
                            case EOT:
                                SendACK();
                                // Make sure we got some data
                                if (totalBytesRead >= blockSize)
                                {
                                    res = RetrieveFileResult.Success;
                                }
                                else
                                {
                                    Trace.WriteLineIf(trace.TraceInfo, "Got XMODEM EOT but no valid blocks received");
                                    res = RetrieveFileResult.NoData;
                                }
                                goto Finished;
                            case CAN:
                                Trace.WriteLineIf(trace.TraceWarning, "Got XModem cancel");
                                goto Finished;
                            default:
                                //The eg5 shortchanges the XModem transfer on occasion, only sending a bit over the requested amount 
                                //of data blocks, then sends an EOT - combined with two zero byte reads and no more data, rather than re-attempting the transfer.
                                if (totalBytesRead >= blockSize)
                                {
                                    Trace.WriteLineIf(trace.TraceError, "Possible bad EOT.  Assuming EOT if zero bytes on next read.");
                                    ignoreNextZeroByteRead = true;
                                }
                                Trace.WriteLineIf(trace.TraceError, "Got bad single byte: " + x);
                                if (retries++ == MAX_RETRIES)
                                {
                                    SendCAN();
                                    goto Finished;
                                }
                                // Flush(false) sends no CAN; it waits 30 ms and reads once to drop
                                // leftover input before the NAK.
                                Flush(false);
                                SendNAK();
                                break;
                        }
                    }
                    else if (bytesRead != mbytesRead)
                    {
                        // Any length other than a full 132-byte frame or one byte is NAKed.
                        // Partial frames are never assembled across reads.
                        Trace.WriteLineIf(trace.TraceError, "Unexpected byte count: " + bytesRead);
                        if (retries++ == MAX_RETRIES)
                        {
                            SendCAN();
                            goto Finished;
                        }
                        Flush(false);
                        SendNAK();
                        continue;
                    }
                    else
                    {
                        ignoreNextZeroByteRead = false;

                        // The block number byte must be the bitwise complement of the next byte,
                        // for example 0x01 with 0xFE.
                        if (buff[0] != SOH || buff[1] != (byte)~buff[2])
                        {
                            Trace.WriteLineIf(trace.TraceError, "Block number validation error");
                            if (retries++ == MAX_RETRIES)
                            {
                                SendCAN();
                                goto Finished;
                            }
                            SendNAK();
                        }
                        else
                        {
                            // The first valid frame sets the expected number, so numbering may
                            // start anywhere. After that, only an exact match is accepted, so a
                            // repeated previous block is NAKed as out of sequence.
                            if (data1)
                            {
                                data1 = false;
                                blockNumber = buff[1];
                            }

                            if (blockNumber != buff[1])
                            {
                                Trace.WriteLineIf(trace.TraceError, "Out of sequence block number: " + buff[1] + "  Expected: " + blockNumber);
                                if (retries++ == MAX_RETRIES)
                                {
                                    SendCAN();
                                    goto Finished;
                                }
                                SendNAK();
                                continue;
                            }
                            else
                            {
                                // Sums the 128 data bytes modulo 256 and compares the total with
                                // byte 131. For example, 128 bytes of 0x02 sum to 256, which wraps
                                // to 0x00.
                                Byte checkSum = 0x00;

                                int idx = 3;
                                for (int i = 0; i < blockSize; i++)
                                    checkSum += buff[idx++];

                                if (checkSum != buff[idx])
                                {
                                    Trace.WriteLineIf(trace.TraceError, string.Format("Checksum error.  Calculated: {0}  Expected: {1}  Block number: {2}",checkSum,buff[idx],blockNumber));
                                    if (retries++ == MAX_RETRIES)
                                    {
                                        SendCAN();
                                        goto Finished;
                                    }
                                    SendNAK();
                                    continue;
                                }

                                // The bytes written per block equal the marshalled size of
                                // EdgeSetupFile, starting after the 3-byte header, while
                                // totalBytesRead still grows by blockSize.
                                writer.Write(buff, 3, Marshal.SizeOf(typeof(EdgeParserObjects.EdgeSetupFile)));
                                totalBytesRead += blockSize;
                                Trace.WriteLineIf(trace.TraceInfo, string.Format("Received XModem data block number: {0}", blockNumber));
                                blockNumber++;
                                // A good block clears the retry count, but not the empty-read
                                // countdown.
                                retries = 0;
                                SendACK();
                                continue;
                            }
                        }
                    }
                }

                Finished:
                writer.Close();
                file.Close();
            }
            catch (Exception e)
            {
                // Any exception yields Error; the partly written file stays on disk.
                ExTrace.ShowException(e);
                res = RetrieveFileResult.Error;
                if (file != null)
                    file.Close();
            }

            return res;
        }


        /// <summary>
        /// Sends a setup file.
        /// </summary>
        /// <param name="cfgData">Array of bytes with setup file to be sent</param>
        /// <returns></returns>
        public bool SendSetup(byte[] cfgData)
        {
            // Sender side. The first ACK or NAK after setcfg triggers block 0. Each later ACK
            // advances to the next block and each NAK resends the current one. After the last
            // block is ACKed, EOT is sent, and an ACK or silence after EOT counts as success.
            data = cfgData; 
            blockSize = 128;
            blockNumber = 0;
            bool res = false;
            bool data1 = true;
            int retries = 0;
            // Block count rounds up. For example, 300 bytes gives 2 full blocks plus a partial
            // one, 3 in all, and the third carries 44 data bytes and 84 zero bytes. Empty data
            // gives 0, yet block 0 of zeros is still sent once before EOT.
            int partial = (((data.Length % blockSize) == 0) ? 0 : 1);
            int maxBlockCnt = (data.Length / blockSize) + partial;
            uint blocksSent = 0x00000000;
            bool sentEot = false;
            int numZeroBytesRead = MAX_ZEROBYTE_RESPONSES;

            try
            {
                var readbuff = new byte[32];
                // 132 bytes, matching the receive frame layout used by GetConfig.
                var outbuff = new byte[blockSize + 4];       //sohninstx + blknumber + invblknumber + data(blocksize) + csum
                if (!SendSetupRequest())
                {
                    Trace.WriteLineIf(trace.TraceError, "Error initiating XMODEM setup file transfer");
                    return false;
                }
                
                System.Threading.Thread.Sleep(20);

                while (true)
                {
                    var bytesRead = Read(ref readbuff);
                    string ss = Encoding.ASCII.GetString(readbuff, 0, bytesRead);
                    // Before EOT, empty reads draw on the retry and empty-read budgets without
                    // sending NAK. After EOT, silence is taken as completion: CAN is sent and true
                    // is returned.
                    if (bytesRead <= 0)
                    {
                        Trace.WriteLineIf(trace.TraceError, "Zero bytes returned");
                        if (!sentEot)
                        {
                            if (retries++ == MAX_RETRIES)
                            {
                                SendCAN();
                                goto Finished;
                            }
                            else if (--numZeroBytesRead <= 0)
                            {
                                SendCAN();
                                goto Finished;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            SendCAN();
                            res = true;
                            goto Finished;
                        }
                    }

                    Byte responseMessage = readbuff[0];
                    // Replies longer than 2 bytes are skipped, consuming a retry. At the limit the
                    // method gives up without sending CAN.
                    if (bytesRead > 2)
                        //invalid response.....
                    {
                        Trace.WriteLineIf(trace.TraceError, "Got bad response byte count: " + bytesRead);
                        if (retries++ == MAX_RETRIES)
                        {
                            goto Finished;
                        }

                        continue;
                    }

                    else if((responseMessage == NAK) || (responseMessage == ACK))
                    {
                        System.Threading.Thread.Sleep(30);
                        // The first reply never advances blocksSent; it only triggers block 0. For
                        // example, with maxBlockCnt 3, the ACK after block 2 makes blocksSent 3
                        // and sends EOT instead of a block.
                        if ( ((!data1) && (responseMessage == ACK)))
                        {
                            if (responseMessage == ACK)
                                Trace.WriteLineIf(trace.TraceInfo, "Got ACK");
                            // all blocks ACKd
                            if (++blocksSent >= (uint) maxBlockCnt)
                            {
                                if (sentEot)
                                {
                                    res = true;
                                    goto Finished;
                                }
                                else
                                {
                                    SendEOT();
                                    sentEot = true;
                                    Trace.WriteLineIf(trace.TraceInfo, "Sent EOT");
                                    continue;
                                }
                            }
                        }

                        // An ACK resets the retry count and falls through to send block
                        // blocksSent, which is the next block. A NAK leaves blocksSent unchanged,
                        // so the same block is resent.
                        if(responseMessage==ACK)// NOT an "OR" on purpose, eg5 semi-fix.
                        {
                            retries = 0;
                        }

                        else
                        {
                            if (!data1)
                            {
                                Trace.WriteLineIf(trace.TraceInfo, "Got NAK");
                                if (retries++ == MAX_RETRIES)
                                {
                                    SendCAN();
                                    goto Finished;
                                }
                                // A NAK after EOT resends EOT rather than a data block.
                                if (sentEot)
                                {
                                    SendEOT();
                                    Trace.WriteLineIf(trace.TraceInfo, "Sent EOT");
                                    continue;
                                }
                            }
                            else
                            {
                                Trace.WriteLineIf(trace.TraceInfo, "Got initial NAK");

                            }
                        }
                        data1 = false;
                        // The offset is blocksSent × 128; for example, blocksSent 2 reads bytes
                        // 256 to 383. Bytes past the end of data are sent as 0, and the block
                        // number is the low 8 bits of blocksSent.
                        uint byteOffsetIndex = blocksSent * (uint) blockSize; // sets the correct data block according to blockSize
                        blockNumber =(Byte) (blocksSent & 0xff);
                        outbuff[0] = SOH;
                        outbuff[1] = blockNumber;
                        outbuff[2] = (Byte)~blockNumber;  //Inverted block number
                        Byte checkSum = 0;
                        int idx = 3;
                        for (int i = 0; i < blockSize; i++)
                        {
                            Byte b;
                            if (byteOffsetIndex >= data.Length)
                            {
                                b = 0;
                            }
                            else
                            {
                                b = data[byteOffsetIndex++];
                            }
                            
                            checkSum += b;
                            outbuff[idx++] = b;
                        }
                        outbuff[idx] = checkSum;

                        // A short write is only traced. The loop still waits for a reply and
                        // handles it as usual.
                        if (outbuff.Length != _device.Write(outbuff))
                        {
                            Trace.WriteLineIf(trace.TraceError, "Device write error while sending XMODEM packet.");
                        }
                        else
                        {
                            Trace.WriteLineIf(trace.TraceInfo, "Sent block " + blockNumber);
                        }

                    }
                    else if (responseMessage == CAN)
                    {
                        Trace.WriteLineIf(trace.TraceWarning, "Got XModem cancel");
                        goto Finished;
                    }
                    else
                    {
                        // An unknown byte after EOT, or at the retry limit, breaks the loop. The
                        // check after the loop returns true only if EOT had been sent.
                        Trace.WriteLineIf(trace.TraceError, "Got bad single byte: " + responseMessage);
                        if (sentEot)
                        {
                            break;
                        }
                        else if (retries++ == MAX_RETRIES)
                        {
                            break;
                        }
                    }
                }

                if (sentEot)
                {
                    res = true;
                }
                
                Finished:;
            }
            catch (Exception e)
            {
                ExTrace.ShowException(e);
                res = false;
            }

            return res;
        }


        /// <summary>
        /// Same receiver as GetConfig but with 1024-byte STX blocks in 1028-byte frames. It opens
        /// with getdata followed by a NAK and writes all 1024 data bytes of each block. Any result
        /// other than Success, including NoData, deletes the output file.
        /// </summary>
        public RetrieveFileResult RetrieveFile(string fileName)
        {
            RetrieveFileResult res = RetrieveFileResult.Error;
            blockSize = 1024;
            blockNumber = 0;
            bool data1 = true;
            int retries = 0;
            int mbytesRead = 3 + blockSize + 1;
            int totalBytesRead = 0;
            int numZeroBytesRead = MAX_ZEROBYTE_RESPONSES;
            bool ignoreNextZeroByteRead = false;

            try
            {
                var buff = new byte[mbytesRead];
                // FileShare.None keeps other openers out while blocks are being written.
                file = System.IO.File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                var writer = new BinaryWriter(file);
                // Cancels and drains any earlier exchange before getdata is sent.
                Flush(true);           
                if (!BeginDownload())
                {
                    Trace.WriteLineIf(trace.TraceError, "Error initiating XMODEM download");
                    goto Finished;
                }

                while (true)
                {
                    var bytesRead = Read(ref buff);
                    Trace.WriteLineIf(trace.TraceInfo, string.Format("Received {0} bytes", bytesRead));
                    if (bytesRead <= 0)
                    {
                        Trace.WriteLineIf(trace.TraceError, "Zero bytes returned");
                        //Check for a dead EOT and assume the transfer succeeded if there are no errors on the next read.
                        if (ignoreNextZeroByteRead == true)
                        {
                            Trace.WriteLineIf(trace.TraceError, "Returning success on assumed EOT.");
                            res = RetrieveFileResult.Success;
                            goto Finished;
                        }
                        if (retries++ == MAX_RETRIES)
                        {
                            Flush(true);
                            break;
                        }
                        else if (--numZeroBytesRead <= 0)
                        {
                            Flush(true);
                            break;
                        }
                        else
                        {
                            SendNAK();
                            continue;
                        }
                    }

                    string ss = Encoding.ASCII.GetString(buff, 0, bytesRead);

                    if (bytesRead == 1)
                    {
                        var x = buff[0];
                        switch (x)
                        {
                            case EOT:
                                SendACK();
                                // Make sure we got some data
                                if (totalBytesRead >= blockSize)
                                {
                                    res = RetrieveFileResult.Success;
                                }
                                else
                                {
                                    Trace.WriteLineIf(trace.TraceInfo, "Got XMODEM EOT but no valid blocks received");
                                    res = RetrieveFileResult.NoData;
                                }
                                goto Finished;
                            case CAN:
                                Trace.WriteLineIf(trace.TraceWarning, "Got XModem cancel");
                                goto Finished;
                            default:
                                //The eg5 shortchanges the XModem transfer on occasion, only sending a bit over the requested amount 
                                //of data blocks, then sends an EOT - combined with two zero byte reads and no more data, rather than re-attempting the transfer.
                                if (totalBytesRead >= blockSize)
                                {
                                    Trace.WriteLineIf(trace.TraceError, "Possible bad EOT.  Assuming EOT if zero bytes on next read.");
                                    ignoreNextZeroByteRead = true;
                                }
                                Trace.WriteLineIf(trace.TraceError, "Got bad single byte: " + x);
                                if (retries++ == MAX_RETRIES)
                                {
                                    SendCAN();
                                    goto Finished;
                                }
                                Flush(false);
                                SendNAK();
                                break;
                        }
                    }
                    else if (bytesRead != mbytesRead)
                    {
                        Trace.WriteLineIf(trace.TraceError, "Unexpected byte count: " + bytesRead);
                        if (retries++ == MAX_RETRIES)
                        {
                            SendCAN();
                            goto Finished;
                        }
                        Flush(false);
                        SendNAK();
                        continue;
                    }
                    else
                    {
                        ignoreNextZeroByteRead = false;

                        // STX is required here, so 128-byte SOH frames are rejected in this
                        // transfer.
                        if (buff[0] != STX || buff[1] != (byte)~buff[2])
                        {
                            Trace.WriteLineIf(trace.TraceError, "Block number validation error");
                            if (retries++ == MAX_RETRIES)
                            {
                                SendCAN();
                                goto Finished;
                            }
                            SendNAK();
                        }
                        else
                        {
                            if (data1)
                            {
                                data1 = false;
                                blockNumber = buff[1];
                            }

                            // A repeat of the previous block number is NAKed rather than skipped.
                            if (blockNumber != buff[1])
                            {
                                Trace.WriteLineIf(trace.TraceError, "Out of sequence block number: " + buff[1] + "  Expected: " + blockNumber);
                                if (retries++ == MAX_RETRIES)
                                {
                                    SendCAN();
                                    goto Finished;
                                }
                                SendNAK();
                                continue;
                            }
                            else
                            {
                                Byte checkSum = 0x00;

                                int idx = 3;
                                for (int i = 0; i < blockSize; i++)
                                    checkSum += buff[idx++];

                                if (checkSum != buff[idx])
                                {
                                    Trace.WriteLineIf(trace.TraceError, string.Format("Checksum error.  Calculated: {0}  Expected: {1}  Block number: {2}",checkSum,buff[idx],blockNumber));
                                    if (retries++ == MAX_RETRIES)
                                    {
                                        SendCAN();
                                        goto Finished;
                                    }
                                    SendNAK();
                                    continue;
                                }

                                // Only the 1024 data bytes are written; the header and checksum
                                // bytes are dropped.
                                writer.Write(buff, 3, blockSize);
                                totalBytesRead += blockSize;
                                Trace.WriteLineIf(trace.TraceInfo, string.Format("Received XModem data block number: {0}",blockNumber ));
                                blockNumber++;
                                retries = 0;
                                SendACK();
                                continue;
                            }
                        }
                    }
                }

                Finished:
                writer.Close();
                file.Close();
            }
            catch (Exception e)
            {
                ExTrace.ShowException(e);
                res = RetrieveFileResult.Error;
                if (file != null)
                    file.Close();
            }

            // Deletion errors are ignored, so a locked or already missing file does not change the
            // result.
            if (res != RetrieveFileResult.Success)
            {
                try
                {
                    System.IO.File.Delete(fileName);
                }
                catch { }
            }

            return res;
        }

        /// <summary>
        /// With can true, runs five rounds of CAN, a 30 ms wait and a read. With can false, runs
        /// one wait and one read without sending CAN.
        /// </summary>
        public void Flush(bool can)
        {
            for (int i = 0; i < 5; i++)
            {
                if (can)
                    SendCAN();
                System.Threading.Thread.Sleep(30);
                _device.Read();
                if (!can) break;
            }
        }

        /// <summary>
        /// If a non-control byte precedes a control byte, shifts the buffer left by one and reduces
        /// the count. For example, a stray byte followed by EOT (2 bytes) becomes EOT alone (1
        /// byte), so the single-byte switch sees it.
        /// </summary>
        private int Read(ref byte[] buff)
        {
            var bytesRead = (int)_device.Read(ref buff);
    
            if (bytesRead > 1 && !IsControl(buff[0]) && IsControl(buff[1]))
            {
                bytesRead--;
                int i = 0;
                int j = 1;
                while (i < bytesRead)
                {
                    buff[i++] = buff[j++];
                }
            }
            return bytesRead; 
        }

        /// <summary>
        /// Same stray-byte removal as Read, but it requests the full buffer length with the given
        /// timeout.
        /// </summary>
        private int ReadWithTimeout(ref byte[] buff, int timeout)
        {
            var bytesRead = (int)_device.ReadWithTimeout(ref buff, (uint)buff.Length,timeout);
            if (bytesRead > 1 && !IsControl(buff[0]) && IsControl(buff[1]))
            {
                bytesRead--;
                int i = 0;
                int j = 1;
                while (i < bytesRead)
                {
                    buff[i++] = buff[j++];
                }
            }
            return bytesRead;
        }

        /// <summary>
        /// Only the six framing bytes count. Text bytes and any other value are non-control.
        /// </summary>
        private bool IsControl(byte b)
        {
            bool res = (b == CAN || b == NAK || b == ACK || b == EOT || b == SOH || b == STX);
                return res;
            }

        /// <summary>
        /// Sends the monitor string, then after 100 ms one mode byte: '=' for Eg5 and Eg5a, '-' for
        /// other models. Returns false if either write is short.
        /// </summary>
        private bool BeginFirmwareUpdate(EdgeModelTypes modelID)
            {
            var ascii = new ASCIIEncoding();
            //Changed the end char from "-" to character "="  For Eg5a
            var modeChar = modelID == EdgeModelTypes.Eg5 || modelID == EdgeModelTypes.Eg5a? ascii.GetBytes("=")[0] : ascii.GetBytes("-")[0];
            var res = SendMonitorRequest(modelID);
            if (res)
            {
                System.Threading.Thread.Sleep(100);
                var buff = new byte[] { modeChar };
                res = _device.Write(buff) == buff.Length;
            }
            return res;
            }

        /// <summary>
        /// ASCII gives one byte per character, so comparing the write count with the string length
        /// checks that every byte was written.
        /// </summary>
        private bool SendMonitorRequest(EdgeModelTypes modelID)
        {
            //The eg5 firware monitor command is "=mon" where the orginal edge was "-mon".
            string monString = (string)(modelID == EdgeModelTypes.Eg5 || modelID == EdgeModelTypes.Eg5a ? MONITOR_EG_5.Clone() : MONITOR_EG_3_4.Clone());
            var encoding = new ASCIIEncoding();
            byte[] buff = encoding.GetBytes(monString);
            return (_device.Write(buff) == monString.Length);
        }

        

        /// <summary>
        /// After getdata, the 100 ms pause precedes the NAK that asks the device to start sending
        /// blocks.
        /// </summary>
        private bool BeginDownload()
        {
            var res = SendFileDownloadRequest();
            if (res)
            {
                System.Threading.Thread.Sleep(100);
                res &= SendNAK();
            }

            return res;
        }

        /// <summary>
        /// The command senders below return true only when every encoded byte was written.
        /// </summary>
        private bool SendFileDownloadRequest()
        {
            string dnload = (string)START_DOWNLOAD.Clone();
            var encoding = new ASCIIEncoding();
            byte[] buff = encoding.GetBytes(dnload);

            return (_device.Write(buff) == dnload.Length);
        }

        private bool RequestGetSetup()
        {
            string str = (string)GET_CONFIG.Clone();
            var encoding = new ASCIIEncoding();
            byte[] buff = encoding.GetBytes(str);
            return (_device.Write(buff) == str.Length);
        }

        private bool SendSetupRequest()
        {
            string str = (string)START_SETUP.Clone();
            var encoding = new ASCIIEncoding();
            byte[] buff = encoding.GetBytes(str);
            return (_device.Write(buff) == str.Length);
        }

         
        /// <summary>
        /// Each control sender writes one byte and reports whether it was written.
        /// </summary>
        private bool SendNAK()
        {
            byte[] buff = new byte[] { NAK };
            return _device.Write(buff) == buff.Length;
        }

        private bool SendCAN()
        {
            byte[] buff = new byte[] { CAN };
            return _device.Write(buff) == buff.Length;
        }

        private bool SendACK()
        {
            byte[] buff = new byte[] { ACK };
            return _device.Write(buff) == buff.Length;
        }

        private bool SendEOT()
            {
            byte[] buff = new byte[] { EOT };
            return _device.Write(buff) == buff.Length;
            }

        /// <summary>
        /// UpdateFirmware sends these single-letter commands as 'e', then 'p', then 'g' after the
        /// records.
        /// </summary>
        private bool SendProgramFirmwareCommand()
        {
            byte[] buff = new byte[] { (byte)'p' };
            return _device.Write(buff) == buff.Length;
        }

        private bool SendEraseFirmwareCommand()
        {
            byte[] buff = new byte[] { (byte)'e' };
            return _device.Write(buff) == buff.Length;
        }

        private bool SendStartFirmwareCommand()
        {
            byte[] buff = new byte[] { (byte)'g' };
            return _device.Write(buff) == buff.Length;
        }
    }
}
