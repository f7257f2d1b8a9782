/*
 * Wraps one USB connection to the meter and sends every request through a single retrying
 * send-and-receive routine. Open must succeed first, because it picks the device that later calls
 * use. Each public query builds a command object and passes it to SendCommand; on success it
 * converts the reply with FormatReceiveData, and otherwise it returns a fallback value. File reads
 * stream chunked packets into the command's own output and raise a progress event after each one,
 * and Abort sets a shared flag that the read loop checks between packets. Firmware upload skips
 * the command objects, uses its own acknowledged block protocol and updates a WPF progress bar
 * through its dispatcher.
 */
using System;
using System.Data;
using System.Threading;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Controls;

using BralaNex.Diagnostics;

namespace MIREVEX.SoundProModule.Communication
{
	public class SPComm
	{
		/// <summary>
		/// Raised after each file data packet is stored, on the thread that called ReadFile, with
		/// the command's PercentWritten value.
		/// </summary>
		public delegate void ReadFileProgress(int Percent);
		public event ReadFileProgress OnReadFileProgress;

		/// <summary>
		/// SendCommand leaves Unknown when every attempt fails to write or gets no reply.
		/// </summary>
		public enum CommandStatus
		{
			Unknown = 0,
			Success = 1,
			InvalidReceive = 2,
			Timeout = 3,
			PortFailure = 4,
			Abort = 5
		};

		/// <summary>
		/// Counts total attempts, not extra ones: the loop sends a command at most three times.
		/// </summary>
		private const int _MAX_RETRIES = 3;
		private const string _SOUNDPRO_GUID = "DDCB20C2-E951-4a19-BCBC-53491AC74ABE";
		private const uint _RESET_DEVICE_IOCONTROL = 0x220004;
		private USBDevice _Device = null;
		/// <summary>
		/// ReadFile sets this back to true before each read, and Abort clears it. It is only
		/// checked after a data packet that does not finish the file.
		/// </summary>
		private bool _ContinueRead = true;

		public SPComm()
		{
			// Gives _Device a value so that it is not null before Open replaces it.
			_Device = new USBDevice("");
		}

		public bool Open()
		{
			USBDevices devices = USBComm.GetAvailableDevices(new Guid(_SOUNDPRO_GUID));
			
			if (devices.Count > 0)
			{
				// Only the first matching device is used. Open returns false when none is found or
				// the open fails.
				_Device = devices[0];

				if (_Device.Open())
					return true;
			}

			return false;
		}

		public void Close()
		{
			_Device.Close();
		}

		/// <summary>
		/// Writes the command, then reads until a reply verifies, a reply is rejected or a read
		/// comes back empty. An empty read or a short write starts another attempt, unless file data
		/// has already been stored. File reads take the packet branch and exchange data and "more"
		/// requests until the command reports it is complete.
		/// </summary>
		private CommandStatus SendCommand(SPCommand cmd)
		{
			int iRetries;
			CommandStatus status = CommandStatus.Unknown;
			ArrayList rArray = new ArrayList();
			bool bIsFileCommand = (cmd.GetType() == typeof(CommandReadFile));
			bool bFileDataWritten = false;

			// send command, retry if necessary
			for (iRetries = 0; iRetries < _MAX_RETRIES && status != CommandStatus.Success; iRetries++)
			{
				// Clears bytes kept from a failed attempt so they are not joined to the next
				// reply.
				rArray.Clear();

				byte[] command = cmd.SendCommandBytes;

				if (_Device.Write(command) == (uint)command.Length)
				{
					// receive response, loop until received data is valid
					do
					{
						// For file reads, a packet that is neither Bad nor Data is ignored and the
						// loop simply reads again.
						byte[] buf = _Device.Read(cmd.ReadSize);

						if (buf.Length > 0)
						{
							if (bIsFileCommand)
							{
								CommandReadFile readFileCmd = (CommandReadFile)cmd;
								CommandReadFile.ReadPacketStatus readStatus = readFileCmd.CheckReadStatus(buf);

								if (readStatus == CommandReadFile.ReadPacketStatus.Bad)
								{
									status = CommandStatus.InvalidReceive;

									// A rejected packet closes the output and ends this attempt
									// with InvalidReceive; once file data is written it ends the
									// read, since a resend would duplicate that data.
									readFileCmd.Close();

									if (bFileDataWritten)
										return status;
								}
								else if (readStatus == CommandReadFile.ReadPacketStatus.Data)
								{
									readFileCmd.Write(buf);
									bFileDataWritten = true;

									if (OnReadFileProgress != null)
										OnReadFileProgress(readFileCmd.PercentWritten);

									if (readFileCmd.IsComplete)
										status = CommandStatus.Success;
									else
									{
										if (_ContinueRead == false)
										{
											// Before returning Abort, sends the stop command and,
											// if it was fully written, reads and discards one
											// reply of up to 64 bytes. No further attempt is made.
											if (readFileCmd.FileStopCommand.Length == _Device.Write(readFileCmd.FileStopCommand))
											{
												_Device.Read(64);
											}

											readFileCmd.Close();

											return CommandStatus.Abort;
										}

										//get the next chunk
										_Device.Write(readFileCmd.FileMoreCommand);
									}
								}
							}
							else
							{
								// add to return array until terminating character found.
								// verify data with command and break loop if correct.
								// if verification fails, fall through to signal a resend
								foreach (byte b in buf)
								{
									// Bytes build up across reads until a line feed (0xA) arrives,
									// so a reply split as "12:3" and "4\r\n" is verified whole.
									// Bytes after the first line feed in the same buffer are
									// dropped by the break.
									rArray.Add(b);

									if (b == 0xA)
									{
										cmd.ReceiveData = (byte[])rArray.ToArray(typeof(byte));

										if (cmd.VerifyReceiveData())
										{
											status = CommandStatus.Success;
											break;
										}
										else
										{
											status = CommandStatus.InvalidReceive;
											break;
										}
									}
								}
							}
						}
						else // no response from meter
						{
							// No reply: sends the reset control code, waits 100 ms and leaves the
							// read loop with the status unchanged, so the outer loop resends if
							// attempts remain.
							_Device.ReadIOControl(_RESET_DEVICE_IOCONTROL);
							Thread.Sleep(100);

							// Part of the file is already in the output, so a resend would
							// duplicate it; no further attempt is made.
							if (bIsFileCommand && bFileDataWritten)
								iRetries = _MAX_RETRIES;
							break;
						}
						
						// The do-while condition only stops on InvalidReceive, so this break is
						// what ends a successful exchange.
						if (status == CommandStatus.Success)
							break;
					} while (status != CommandStatus.InvalidReceive);
				}
				else // write error, reset WinCE USB driver and usbmCommStack, retry command
				{
					_Device.WriteIOControl(_RESET_DEVICE_IOCONTROL);
					Thread.Sleep(100);
				}			
			}

			// Closes the file output after success or after all attempts are used up. The Abort
			// path has already closed it before returning.
			if (bIsFileCommand)
				((CommandReadFile)cmd).Close();

			return status;
		}

		/// <summary>
		/// Appends a carriage return (0xD), writes the command and reads up to 32 bytes. It
		/// succeeds only if the reply contains "ACK" or "OKAY" anywhere. Exceptions are reported
		/// through ExTrace and become false.
		/// </summary>
		private bool SendFirmwareCommand(ASCIIEncoding ae, byte[] command, string description)
		{
			try
			{
				byte[] CommandBuffer = new byte[command.Length + 1];

				Array.Copy(command, 0, CommandBuffer, 0, command.Length);

				CommandBuffer[CommandBuffer.Length - 1] = 0xD;

				if (_Device.Write(CommandBuffer) != CommandBuffer.Length)
					return false;

				bool bIsSuccess = false;
				byte[] receiveBuffer = _Device.Read(32);

				if (receiveBuffer.Length > 0)
				{
					string receiveString;

					receiveString = ae.GetString(receiveBuffer, 0, receiveBuffer.Length);

					bIsSuccess = ((receiveString.IndexOf("ACK") >= 0) || (receiveString.IndexOf("OKAY") >= 0));
				}

				return bIsSuccess;
			}
			catch (System.Exception ex)
			{
				ExTrace.ShowException(ex);

				return false;
			}
		}

		public bool UpdateFirmware(byte[] data, ProgressBar progressBar)
		{
			// Fixed command prefixes. writeHdr has the image length appended below, and
			// SendFirmwareCommand adds the terminator to each.
			byte[] init = {0x55,0x50,0x44,0x2C,0xEF};
			byte[] erase = {0x55,0x50,0x44,0x2C,0xEB};
			byte[] writeHdr = {0x55,0x50,0x44,0x2C,0x57};
			byte[] done = {0x55,0x50,0x44};

			const int BLOCK_SIZE = 256;
			byte[] block = new byte[BLOCK_SIZE];

			// Rounds up to whole blocks: 1000 bytes gives 3 full blocks plus a 232-byte remainder,
			// so 4.
			int totalBlocks = data.Length / BLOCK_SIZE;

			if (data.Length % BLOCK_SIZE > 0)
				totalBlocks++;

			// The upload may run off the UI thread, so progress bar changes go through a
			// synchronous Invoke when the caller has no dispatcher access.
			if (!progressBar.Dispatcher.CheckAccess())
				progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					progressBar.Maximum = totalBlocks;
					progressBar.Minimum = 0;
					progressBar.Value += 1;
				}));
			else
			{
				progressBar.Maximum = totalBlocks;
				progressBar.Minimum = 0;
				progressBar.Value += 1;
			}

			ASCIIEncoding ae = new ASCIIEncoding();
			// The length is sent as ASCII decimal: 70000 becomes five bytes after the five-byte
			// header, which makes a ten-byte write command.
			byte[] imageLength = ae.GetBytes(data.Length.ToString());

			byte[] writeCmd = new byte[writeHdr.Length + imageLength.Length];

			Array.Copy(writeHdr, 0, writeCmd, 0, writeHdr.Length);
			Array.Copy(imageLength, 0, writeCmd, writeHdr.Length, imageLength.Length);

			// INIT, ERASE and WRITE must each be acknowledged in this order. Any failure returns
			// false before a block is sent, and the progress bar is left as set above.
			if (!SendFirmwareCommand(ae, init, "INIT UPDATE"))
				return false;
  
			// Send the ERASE command
			if (!SendFirmwareCommand(ae, erase, "ERASE FLASH"))
				return false;

			// Send the WRITE command 
			if (!SendFirmwareCommand(ae, writeCmd, "WRITE FLASH"))
				return false;

			bool bIsSuccess = false;

			try
			{
				int bytecount = 0;
				int blockLength = BLOCK_SIZE;
				int blocknum = 1;

				while (bytecount < data.Length)
				{
					// The whole 256-byte buffer is written every time. For a short final block
					// (232 bytes in the 1000-byte example), only the first blockLength bytes are
					// new, and the length check accepts any count of at least blockLength.
					if ((data.Length - bytecount) < BLOCK_SIZE)
						blockLength = (data.Length - bytecount);

					Array.Copy(data, bytecount, block, 0, blockLength);

					if (_Device.Write(block) < (uint)blockLength)
					{
						ExTrace.WriteLineIf(true, string.Format("Error writing firmware block number {0} of {1}.", blocknum, totalBlocks));
						return false;
					}

					// Each block needs an ACK or OKAY within one read of up to 8 bytes. Otherwise
					// the loop stops with bIsSuccess false.
					byte[] receiveBuffer = _Device.Read(8);
                    
					if (receiveBuffer.Length > 0)
					{
						string receiveString;

						receiveString = ae.GetString(receiveBuffer, 0, receiveBuffer.Length);
						bIsSuccess = ((receiveString.IndexOf("ACK") >= 0) || (receiveString.IndexOf("OKAY") >= 0));

						if (bIsSuccess == false)
						{
							ExTrace.WriteLineIf(true, string.Format("Failed to get ACK to firmware write of block number {0} of {1}.", blocknum, totalBlocks));
							break;
						}
						else
							ExTrace.WriteLineIf(true, string.Format("Got ACK.  Block number {0} of {1}.", blocknum, totalBlocks));
					}
					else
					{
						ExTrace.WriteLineIf(true, string.Format("Got no response to firmware write of block number {0} of {1}.", blocknum, totalBlocks));
						bIsSuccess = false;
						break;
					}


					bytecount += blockLength;
					blocknum++;

					if (!progressBar.Dispatcher.CheckAccess())
						progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
						{
							progressBar.Value += 1;
						}));
					else
						progressBar.Value += 1;
				}
			}
			catch (System.Exception ex)
			{
				ExTrace.ShowException(ex);

				bIsSuccess = false;
			}

			// Only after every block is acknowledged: waits, sends DONE, sends it once more if the
			// first is not acknowledged, then waits again. The result of the second DONE is not
			// checked.
			if (bIsSuccess)
			{
				ExTrace.WriteLineIf(true, "SoundPro SE/DL firmware updated.");
				Thread.Sleep(500);

				if (!SendFirmwareCommand(ae, done, "DONE"))
					SendFirmwareCommand(ae, done, "DONE");

				Thread.Sleep(1000);
			}

			// Every path that gets here, including exceptions, resets the bar to 0.
			if (!progressBar.Dispatcher.CheckAccess())
				progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					progressBar.Value = 0;
				}));
			else
				progressBar.Value = 0;

			return bIsSuccess;
		}

		public bool SaveMeterConfig()
		{
			CommandSaveMeterConfig cmd = new CommandSaveMeterConfig();
			return (CommandStatus.Success == SendCommand(cmd));
		}

		public bool LoadMeterConfig(string FileName)
		{
			CommandLoadMeterConfig cmd = new CommandLoadMeterConfig(FileName);
			return (CommandStatus.Success == SendCommand(cmd));
		}

		/// <summary>
		/// On failure this returns the PC's current local time, so callers cannot tell a failure
		/// from a real reading.
		/// </summary>
		public DateTime GetTime()
		{
			CommandGetTime cmd = new CommandGetTime();
			if (CommandStatus.Success == SendCommand(cmd))
				return (DateTime)cmd.FormatReceiveData();
			else
				return DateTime.Now;
		}

		/// <summary>
		/// Returns the converted reply on success and an empty string on failure, so callers must
		/// check the runtime type.
		/// </summary>
		public object GetDate()
		{
			CommandGetDate cmd = new CommandGetDate();
			if (CommandStatus.Success == SendCommand(cmd))
				return cmd.FormatReceiveData();
			else
				return "";
		}

		public bool SetTime(DateTime dt)
		{
			CommandSetTime cmd = new CommandSetTime(dt);
			return (CommandStatus.Success == SendCommand(cmd));
		}

		public bool SetDate(DateTime dt)
		{
			CommandSetDate cmd = new CommandSetDate(dt);
			return (CommandStatus.Success == SendCommand(cmd));
		}

		public string GetSerialNumber()
		{
			CommandQuerySerialNumber cmd = new CommandQuerySerialNumber();
			if (CommandStatus.Success == SendCommand(cmd))
				return (string)cmd.FormatReceiveData();
			else
				return "";
		}

		/// <summary>
		/// Convert.ToInt16 throws OverflowException for values outside the short range.
		/// </summary>
		public int GetMeterState()
		{
			CommandQueryMeterState cmd = new CommandQueryMeterState();
			if (CommandStatus.Success == SendCommand(cmd))
				return Convert.ToInt16(cmd.FormatReceiveData());
			else
				return 0;
		}

		public int GetDataFileCount()
		{
			CommandDataFileCount cmd = new CommandDataFileCount();
			if (CommandStatus.Success == SendCommand(cmd))
				return (int)cmd.FormatReceiveData();
			else
				return 0;
		}

		public int GetSetupFileCount()
		{
			CommandSetupFileCount cmd = new CommandSetupFileCount();
			if (CommandStatus.Success == SendCommand(cmd))
				return (int)cmd.FormatReceiveData();
			else
				return 0;
		}

		/// <summary>
		/// Failure gives an empty array here, but GetSetupFiles returns null, so its callers must
		/// check for null.
		/// </summary>
		public SoundProFileEntry[] GetDataFiles()
		{
			CommandDataFiles cmd = new CommandDataFiles();
			if (CommandStatus.Success == SendCommand(cmd))
				return (SoundProFileEntry[])cmd.FormatReceiveData();
			else
				return (new SoundProFileEntry[0]);
		}

		public SoundProFileEntry[] GetSetupFiles()
		{
			CommandSetupFiles cmd = new CommandSetupFiles();
			if (CommandStatus.Success == SendCommand(cmd))
				return (SoundProFileEntry[])cmd.FormatReceiveData();
			else
				return null;
		}

		public bool DeleteFile(string FileName)
		{
			CommandDeleteFile cmd = new CommandDeleteFile(FileName);

			return (CommandStatus.Success == SendCommand(cmd));
		}

		public bool BacklightOn()
		{
			CommandBacklightOn cmd = new CommandBacklightOn();

			return (CommandStatus.Success == SendCommand(cmd));
		}

		public bool BacklightOff()
		{
			CommandBacklightOff cmd = new CommandBacklightOff();

			return (CommandStatus.Success == SendCommand(cmd));
		}

		public bool WriteFile(string SPFileName, Stream PCFileStream)
		{
			CommandWriteFile cmd = new CommandWriteFile(SPFileName, PCFileStream);

			return (CommandStatus.Success == SendCommand(cmd));
		}

		/// <summary>
		/// Resetting the flag here means an Abort called before the read starts has no effect.
		/// </summary>
		public bool ReadFile(string SPFileName, string PCFileName, int FileSize)
		{
			_ContinueRead = true;
			CommandReadFile cmd = new CommandReadFile(SPFileName, PCFileName, FileSize);

			return (CommandStatus.Success == SendCommand(cmd));
		}

		public bool ReadFile(string SPFileName, Stream PCFileStream, int FileSize)
		{
			_ContinueRead = true;
			CommandReadFile cmd = new CommandReadFile(SPFileName, PCFileStream, FileSize);

			return (CommandStatus.Success == SendCommand(cmd));
		}

		public double[] GetSoundCurve(int Index)
		{
			CommandGetSoundCurve cmd = new CommandGetSoundCurve(Index);
			if (CommandStatus.Success == SendCommand(cmd))
				return (double[])cmd.FormatReceiveData();
			else
				return (new double[0]);
		}

		public bool SetSoundCurve(int Index, double[] Values)
		{
			CommandSetSoundCurve cmd = new CommandSetSoundCurve(Index, Values);

			return (CommandStatus.Success == SendCommand(cmd));
		}

		public int GetFeatureCode()
		{
			CommandGetFeatureCode cmd = new CommandGetFeatureCode();
			if (CommandStatus.Success == SendCommand(cmd))
				return (int)cmd.FormatReceiveData();
			else
				return 0;
		}

		public string GetFirmwareRevision()
		{
			CommandGetFirmwareRevision cmd = new CommandGetFirmwareRevision();
			if (CommandStatus.Success == SendCommand(cmd))
				return (string)cmd.FormatReceiveData();
			else
				return "";
		}

		/// <summary>
		/// Only stops a file read in progress, and only when the next data packet arrives that does
		/// not finish the file.
		/// </summary>
		public void Abort()
		{
			_ContinueRead = false;
		}

		//parse firmware revision string from meter
		public bool ParseFirmwareRevision(string Firmware, ref int Major, ref string Minor)
		{
			// Needs exactly three space-separated tokens, so a doubled space changes the count.
			// The third token is scanned from index 2: digits build Major and letters are appended
			// to Minor, so "R:12c" gives Major 12 and adds "c". Other characters are skipped. If
			// the scan finds no digits, Convert.ToInt32 of an empty string throws FormatException.
			Regex re = new Regex(" ");

			string[] tokens = re.Split(Firmware);

			if (tokens.Length == 3)
			{
				string dig = "";
				for (int i = 2; i < tokens[2].Length; i++)
				{
					char chr = tokens[2][i];

					if (char.IsDigit(chr))
						dig += chr;
					if (char.IsLetter(chr))
						Minor += chr;
				}
				Major = Convert.ToInt32(dig);
				return true;
			}

			return false;
		}

	}
}
