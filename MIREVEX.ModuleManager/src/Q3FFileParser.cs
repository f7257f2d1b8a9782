/*
 * Reads a q3f binary file table by table into a DMSDataSet and reshapes its old layout: integer
 * session and study IDs become Guids, device IDs become serial numbers, user names are split into
 * parts and some columns are dropped. It then copies the result into the empty dataset built by
 * the module for the detected device type. ParseFile calls BuildTables, which scans every table
 * and then seeks back to the logged-data table it skipped. That table's rows are streamed in two
 * passes through temporary storage into a ManageLogData, with per-measurement run-length lists of
 * flags and tick offsets. The fields _dataSet, _measurementStartTicks, _flags, _ticks and
 * _logManager carry state between these steps, so within one parse the steps run in a fixed order.
 * Static arrays name the tables and columns each fix-up touches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.Localizer;
using MIREVEX.NoiseProModule;
using MIREVEX.HeatStressFamilyModule;
using DMS.DataTables;
using BralaNex.Diagnostics;
using MIREVEX.EVMModule;
using MIREVEX.AcousticFamilyModule;

namespace MIREVEX.ModuleManager
{
	/// <summary>
	/// A convenience class that handles parsing a q3f file.
	/// </summary>
	public class Q3FFileParser
	{
		/// <summary>
		/// Static lock object shared by every instance; UpdateSessionAndStudyIDData and
		/// UpdateCertificationHistory lock on it, so in this process only one parser at a time
		/// converts IDs or writes certification records.
		/// </summary>
		private static readonly string _syncRoot = @"syncroot";

		/// <summary>
		/// Starts as the scratch set that ParseFile hands to BuildTables, so during ScanFile it is
		/// the same object as the dataSet argument. BuildTables then replaces it with the
		/// module-shaped set, or with null when no module supports the device.
		/// </summary>
		protected DMSDataSet _dataSet = new DMSDataSet();
		private string _fileName = string.Empty;
		/// <summary>
		/// Maps each QS_LogMeasurementID to the StartTickCount of its study; filled by
		/// FindMeasurementStartTime and used to turn log tick counts into offsets.
		/// </summary>
		private Dictionary<int, int> _measurementStartTicks = new Dictionary<int, int>();
		/// <summary>
		/// Run-length lists of per-record flag values, one per log measurement ID, built in phase
		/// II of MakeLoggedDataStorage and finally handed to _logManager.
		/// </summary>
		private Dictionary<int, RLEList> _flags = new Dictionary<int, RLEList>();
		/// <summary>
		/// Run-length lists of tick offsets from the measurement start, one per log measurement ID,
		/// including ticks filled in for gaps between records.
		/// </summary>
		private Dictionary<int, RLEList> _ticks = new Dictionary<int, RLEList>();

		/// <summary>
		/// Receives the converted log values; replaced with a fresh instance at the start of each
		/// BuildTables call and returned inside ParsedData.
		/// </summary>
		private ManageLogData _logManager;
		private static readonly ExTraceSwitch trace = new ExTraceSwitch("Q3FParserTraceSwitch", "MIREVEX.ModuleManager.Q3FFileParser Traces.");

		/// <summary>
		/// Written into device rows that have no serial number, together with
		/// UnknownCalibratorDeviceName, by UpdateDeviceIDData.
		/// </summary>
		private static readonly string UnknownCalibratorSerialNumber = "QIC999999";
		private static readonly string UnknownCalibratorDeviceName = "Unknown device";

		/// <summary>
		/// Builds the tables and log data, then wraps them with the device type read from the first
		/// device row. The schema version for that type comes from QModuleManager. The result is
		/// null only when BuildTables has left _dataSet null, which happens when MakeModuleDataSet
		/// finds no module for the device.
		/// </summary>
		public ParsedData ParseFile(string fileName, LogNotificationMessageCallback callback)
		{
			ParsedData parsedData = null;
			BuildTables(_dataSet, fileName, callback);
			// BuildTables can set _dataSet to null for an unsupported device; in that case no
			// ParsedData is built.
			if (_dataSet != null)
			{
				DeviceModelTypes deviceType = FindDeviceType();
				parsedData = new ParsedData
				             	{
				             		FileName = fileName,
				             		WorkingDataSets = new List<DMSDataSet> {_dataSet},
				             		LogManagerList = new List<ManageLogData> {_logManager},
				             		DeviceType = deviceType,
				             		SchemaVersion = QModuleManager.FindInstrumentSchemaVersion(deviceType)
				             	};
			}
			return parsedData;
		}

		/// <summary>
		/// Loads every table of the file into a new DMSDataSet as stored, without the skipping, ID
		/// conversion or module reshaping that ParseFile applies. Tables with the same name are
		/// merged row by row.
		/// </summary>
		public static DMSDataSet CopyFileToDataSet(string q3fFileName)
		{
			FileStream fs = null;
			IBinaryReader q3fFileReader = null;
			DMSDataSet dataSet = new DMSDataSet();
			Q3F_Header q3fFileHeader = new Q3F_Header();
			try
			{
				fs = new FileStream(q3fFileName, FileMode.Open, FileAccess.Read);
				q3fFileReader = new ALLELINBinaryReader(fs);
				q3fFileHeader.LoadHeader(q3fFileReader);
				// An invalid header leaves the set empty; it is still returned.
				if (q3fFileHeader.IsValid)
				{
					int tableCount = q3fFileHeader.TableCount;
					for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
					{
						string tableName = Q3F_Utils.LoadString(q3fFileReader);
						DMSDataTable workTable = LoadTableFromFile(tableName, q3fFileReader);
						DMSDataTable table;
						// When a table name repeats, the first table's columns define the layout
						// and later rows are appended to it.
						if (dataSet.Tables.Contains(workTable.TableName))
						{
							table = dataSet.Tables[workTable.TableName];
						}
						else
						{
							table = dataSet.Tables.Add(workTable.TableName);
							foreach (DMSDataColumn column in workTable.Columns)
							{
								table.Columns.Add(column.ColumnName, column.DataType);
							}
						}
						foreach (DMSDataRow row in workTable.Rows)
						{
							table.Rows.Add(row.ItemArray);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only written to the console, so the caller gets whatever tables were
				// loaded before the failure.
				Console.WriteLine(ex.Message);
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
			return dataSet;
		}

		/// <summary>
		/// Device types whose log values are kept as 32-bit integers (FindLoggingDataType) and
		/// whose LogRate parameter is scaled by 1000 (FindLogRate); others use 16-bit values.
		/// </summary>
		private static List<DeviceModelTypes> Int32LogTypes = new List<DeviceModelTypes> 
			{ 
				DeviceModelTypes.EVM_7, 
				DeviceModelTypes.AlleNia_34, 
				DeviceModelTypes.TALTATIA_34_1_SD, 
				DeviceModelTypes.AlleNia_36, 
				DeviceModelTypes.TALTATIA_36_1_SD, 
				DeviceModelTypes.TALTATIA_36_1_SD_RTD 
			};
		/// <summary>
		/// Device types for which CleanUpFilterIDs leaves FilterID values as read.
		/// </summary>
		private static List<DeviceModelTypes> DontFixFilterIDDeviceTypes = new List<DeviceModelTypes>
		                                                                   	{
		                                                                   		DeviceModelTypes.QP_6601,
		                                                                   		DeviceModelTypes.QP_6602,
		                                                                   		DeviceModelTypes.QP_6603,
		                                                                   	};
		/// <summary>
		/// Tables that ScanFile reads past and discards.
		/// </summary>
		private static List<string> _skipTables = new List<string>
			{
				"tblPDFSessionReports", 
				"tblPDFStudyReports"
			};

		/// <summary>
		/// Logged-data tables; ScanFile records the stream position of such a table and skips it,
		/// and MakeLoggedDataStorage later reads it from that position. If several appear, the last
		/// one's position wins.
		/// </summary>
		private static List<string> _logTables = new List<string>
			{
				"tblAcousticData", 
				"tblIAQData", 
				"tblHeatData"
			};

		/// <summary>
		/// Pairs of table name and meter column; null values in these columns are replaced with
		/// QBaseModule.INVALID_METER_ID.
		/// </summary>
		private static string[,] _meterNumberTables = new string[,]
			{
				{"tblCalibrationHistory", "MeterNumber"},
				{"tblLoggedAcousticMeasurements", "MeterNumber"},
				{"tblSessionAccumulator", "MeterNumber"},
				{"tblSessionAcousticParameters", "MeterNumber"},
				{"tblSessionExceedance", "MeterNumber"},
				{"tblSessionStatistics", "MeterNumber"},
				{"tblSessionAcousticSummary", "MeterNumber"},
				{"tblStudyAccumulator", "MeterNumber"},
				{"tblStudyExceedance", "MeterNumber"},
				{"tblStudyAcousticMeasurements", "MeterNumber"},
				{"tblStudyAcousticSummary", "MeterNumber"},
				{"tblStudyStatistics", "MeterNumber"},
				{"tblSpeechIntelligibilityBackgroundNoise", "Meter"},
				{"tblLoggedIAQMeasurements", "MeterNumber"},
				{"tblSessionIAQParameters", "MeterNumber"},
				{"tblSessionIAQSummary", "MeterNumber"},
				{"tblStudyIAQSummary", "MeterNumber"},
				{"tblSessionHeatParameters", "MeterNumber"},
				{"tblSessionHeatSummary", "MeterNumber"},
				{"tblStudyHeatSummary", "MeterNumber"},
				{"tblLoggedHeatMeasurements", "MeterNumber"}
			};
		/// <summary>
		/// Parameter tables in the order they are searched; every lookup uses only the first one
		/// present in the dataset.
		/// </summary>
		private static List<string> _paramTables = new List<string>
			{
				"tblSessionAcousticParameters", 
				"tblSessionIAQParameters", 
				"tblSessionHeatParameters"
			};
		/// <summary>
		/// Logged measurement tables, searched in this order; only the first one present is used.
		/// </summary>
		private static List<string> _measTables = new List<string>
			{
				"tblLoggedAcousticMeasurements", 
				"tblLoggedIAQMeasurements", 
				"tblLoggedHeatMeasurements"
			};
		/// <summary>
		/// Tables whose Accumulator column is loaded as decimal rather than the type stored in the
		/// file.
		/// </summary>
		private static List<string> _accumulatorTables = new List<string>
			{
				"tblSessionAccumulator",
				"tblStudyAccumulator"
			};
		private static List<string> _accumulatorColumns = new List<string>
			{
				"Accumulator"
			};

		/// <summary>
		/// Triples of table, integer device ID column and the string column that replaces it with
		/// the device serial number.
		/// </summary>
		private static string[,] _deviceIDtables = new string[,]
			{
				{"tblSessions", "DeviceID", "DeviceSerialNumber"},
				{"tblProfiles", "DeviceID", "DeviceSerialNumber"},
				{"tblSoundCurves", "DeviceID", "DeviceSerialNumber"},
				{"tblCalibrationHistory", "CalibratorDeviceID", "CalibratorSerialNumber"},
				{"tblCertifications", "DeviceID", "CalibratorSerialNumber"},
				{"tblIAQCalibrationHistory", "CalibratorDeviceID", "CalibratorSerialNumber"}
			};

		/// <summary>
		/// Triples of table, integer session ID column and replacement Guid column; the names
		/// match, which is why ConvertIDFromIntToGuid renames the old column first.
		/// </summary>
		private static string[,] _sessionIDTables = new string[,]
			{
				{"tblCalibrationHistory", "QS_SessionID", "QS_SessionID"},
				{"tblCombinedStudies", "QS_SessionID", "QS_SessionID"},
				{"tblFeatureCode", "QS_SessionID", "QS_SessionID"},
				{"tblIAQCalibrationHistory", "QS_SessionID", "QS_SessionID"},
				{"tblNoiseParametersPivot", "QS_SessionID", "QS_SessionID"},
				{"tblNoiseSummaryPivot", "QS_SessionID", "QS_SessionID"},
				{"tblPDFSessionReports", "QS_SessionID", "QS_SessionID"},
				{"tblSessionAccumulator", "QS_SessionID", "QS_SessionID"},
				{"tblSessionAcousticParameters", "QS_SessionID", "QS_SessionID"},
				{"tblSessionAcousticSummary", "QS_SessionID", "QS_SessionID"},
				{"tblSessionExceedance", "QS_SessionID", "QS_SessionID"},
				{"tblSessionHeatParameters", "QS_SessionID", "QS_SessionID"},
				{"tblSessionHeatSummary", "QS_SessionID", "QS_SessionID"},
				{"tblSessionIAQParameters", "QS_SessionID", "QS_SessionID"},
				{"tblSessionIAQSummary", "QS_SessionID", "QS_SessionID"},
				{"tblSessionPanelLayouts", "QS_SessionID", "QS_SessionID"},
				{"tblSessions", "QS_SessionID", "QS_SessionID"},
				{"tblSessionState", "QS_SessionID", "QS_SessionID"},
				{"tblSessionStatistics", "QS_SessionID", "QS_SessionID"},
				{"tblSessionVibrationFFT", "QS_SessionID", "QS_SessionID"},
				{"tblSessionVibrationParameters", "QS_SessionID", "QS_SessionID"},
				{"tblSessionVibrationSummary", "QS_SessionID", "QS_SessionID"},
				{"tblSoundParametersPivot", "QS_SessionID", "QS_SessionID"},
				{"tblSoundSummaryPivot", "QS_SessionID", "QS_SessionID"},
				{"tblStudies", "QS_SessionID", "QS_SessionID"},
				{"tblVibrationParametersPivot", "QS_SessionID", "QS_SessionID"},
				{"tblVibrationSummaryPivot", "QS_SessionID", "QS_SessionID"}
			};

		/// <summary>
		/// Same layout for study IDs; tblCombinedStudies appears twice so both its combined-study
		/// and study columns are mapped through the study ID dictionary.
		/// </summary>
		private static string[,] _studyIDTables = new string[,]
			{
				{"tblBitMapsStudy", "QS_StudyID", "QS_StudyID"},
				{"tblCombinedStudies", "QS_CombinedStudyID", "QS_CombinedStudyID"},
				{"tblCombinedStudies", "QS_StudyID", "QS_StudyID"},
				{"tblFiles", "QS_StudyID", "QS_StudyID"},
				{"tblImpulseResponseCurve", "QS_StudyID", "QS_StudyID"},
				{"tblLoggedAcousticMeasurements", "QS_StudyID", "QS_StudyID"},
				{"tblLoggedHeatMeasurements", "QS_StudyID", "QS_StudyID"},
				{"tblLoggedIAQMeasurements", "QS_StudyID", "QS_StudyID"},
				{"tblLoggedVibrationMeasurements", "QS_StudyID", "QS_StudyID"},
				{"tblNoiseStudySummaryPivot", "QS_StudyID", "QS_StudyID"},
				{"tblPDFStudyReports", "QS_StudyID", "QS_StudyID"},
				{"tblReverbDecayCurve", "QS_StudyID", "QS_StudyID"},
				{"tblSpeechIntelligibilityBackgroundNoise", "QS_StudyID", "QS_StudyID"},
				{"tblSpeechIntelligibilityTransferFunction", "QS_StudyID", "QS_StudyID"},
				{"tblStudies", "QS_StudyID", "QS_StudyID"},
				{"tblStudyAccumulator", "QS_StudyID", "QS_StudyID"},
				{"tblStudyAcousticMeasurements", "QS_StudyID", "QS_StudyID"},
				{"tblStudyAcousticSummary", "QS_StudyID", "QS_StudyID"},
				{"tblStudyExceedance", "QS_StudyID", "QS_StudyID"},
				{"tblStudyHeatSummary", "QS_StudyID", "QS_StudyID"},
				{"tblStudyIAQSummary", "QS_StudyID", "QS_StudyID"},
				{"tblStudyPanelLayouts", "QS_StudyID", "QS_StudyID"},
				{"tblStudySoundCurve", "QS_StudyID", "QS_StudyID"},
				{"tblStudyState", "QS_StudyID", "QS_StudyID"},
				{"tblStudyStatistics", "QS_StudyID", "QS_StudyID"},
				{"tblStudyVibrationFFT", "QS_StudyID", "QS_StudyID"},
				{"tblStudyVibrationSummary", "QS_StudyID", "QS_StudyID"},
				{"tblWavFilesStudy", "QS_StudyID", "QS_StudyID"}
			};

		/// <summary>
		/// Pairs of table and FilterID column reset to zero by CleanUpFilterIDs.
		/// </summary>
		private static string[,] _filterIDtables = new string[,]
			{
				{"tblImpulseResponseCurve", "FilterID"},
				{"tblLoggedAcousticMeasurements", "FilterID"},
				{"tblSessionAccumulator", "FilterID"},
				{"tblSessionExceedance", "FilterID"},
				{"tblSessionStatistics", "FilterID"},
				{"tblSessionAcousticSummary", "FilterID"},
				{"tblStudyAccumulator", "FilterID"},
				{"tblStudyExceedance", "FilterID"},
				{"tblStudyAcousticSummary", "FilterID"},
				{"tblStudyStatistics", "FilterID"}
			};

		/// <summary>
		/// Drives one parse in this order: read the header, scan and convert the tables, clear
		/// filter IDs, map measurements to start ticks, then seek back and load the logged data.
		/// Each later step reads what the earlier ones produced. Any exception is reported as an
		/// ExtractError event rather than thrown, and the file is closed in every case.
		/// </summary>
		private void BuildTables(DMSDataSet dataSet, string q3fFileName, LogNotificationMessageCallback callback)
		{
			// A fresh log manager per call, so data from an earlier parse is not carried into this
			// one.
			_logManager = new ManageLogData();
			long dataTablesFilePosition = 0;
			FileStream fs = null;
			IBinaryReader q3fFileReader = null;
			Q3F_Header q3fFileHeader = new Q3F_Header();
			try
			{
				fs = new FileStream(q3fFileName, FileMode.Open, FileAccess.Read);
				q3fFileReader = new ALLELINBinaryReader(fs);
				q3fFileHeader.LoadHeader(q3fFileReader);
				if (q3fFileHeader.IsValid)
				{
					// ScanFile sets dataTablesFilePosition to where the logged-data table begins
					// and returns the module-shaped set, or null for an unsupported device.
					_dataSet = ScanFile(dataSet, q3fFileName, q3fFileHeader.TableCount, ref dataTablesFilePosition, q3fFileReader, callback);
					if (_dataSet != null)
					{
						// Runs on the module-shaped set; FindSessionID inside it reads _dataSet,
						// which now refers to that set.
						CleanUpFilterIDs(_dataSet);
						FindMeasurementStartTime(dataSet);
						// Jumps back to the logged-data table that ScanFile skipped; the reader
						// continues from the stream's new position.
						fs.Position = dataTablesFilePosition;
						MakeLoggedDataStorage(dataSet, q3fFileName, q3fFileReader, callback);
						ShowEvent(callback, LogNotificationType.ExtractMessage, q3fFileName, @"Finished loading file", -1);
					}
				}
			}
			catch (Exception ex)
			{
				// Reports the failure through the callback; ParseFile still goes on with whatever
				// _dataSet holds at this point.
				ShowEvent(callback, LogNotificationType.ExtractError, q3fFileName, MIREVEXLocalizer.TranslateString(@"Failed parsing") + @": " + ex.Message, -1);
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}

		/// <summary>
		/// This reads the entire Q3F file filtering out any table data that is already owned by QHM. The only data that is 
		/// kept is tblDevice - this made sense when we originally upgraded the Q3F file and needed the Serial number, but since
		/// then I decided it might be good to store a copy of the device record with each session.
		/// All of the various missing Ids are created at this time. If a table has an 
		/// MeterNumber column and it is null, we replace the value with the invalid meter id.
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="origFileName"></param>
		/// <param name="tableCount"></param>
		/// <param name="loggedDataTable"></param>
		/// <param name="origFileReader"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		private DMSDataSet ScanFile(DMSDataSet dataSet, string origFileName, int tableCount, ref long loggedDataTable, IBinaryReader origFileReader, LogNotificationMessageCallback callback)
		{
			// Progress share of one table; for example 4 tables give 25, so the events report 0,
			// 25, 50 and 75 before the final finished event.
			double percentPerTable = 100;
			if (tableCount > 0)
			{
				percentPerTable = (double)100 / (double)tableCount;
			}
			string tableName;
			for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
			{
				tableName = Q3F_Utils.LoadString(origFileReader);
				// Tables already held by QHistoryManager are not imported, except tblDevices,
				// which later steps need for serial numbers, model type and firmware.
				if (QHistoryManager.IsOwnedTable(tableName) && tableName != @"tblDevices")
				{
					SkipOriginalTable(origFileReader);
				}
				else
				{
					if (_logTables.Contains(tableName))
					{
						// The saved position is just after the table name, which is where
						// MakeLoggedDataStorage starts reading columns.
						loggedDataTable = origFileReader.BaseStream.Position;
						SkipOriginalTable(origFileReader);
					}
					else if (_skipTables.Contains(tableName))
					{
						//Unsupported tables, skip them.
						SkipOriginalTable(origFileReader);
					}
					else
					{
						// Reads the table and immediately drops or renames legacy columns, so
						// every later step sees the converted layout.
						DMSDataTable workTable = LoadTableFromFile(tableName, origFileReader);
						ConvertTable(workTable);
						DMSDataTable table;
						// Tables with the same name are merged, keeping the column layout of the
						// first one loaded.
						if (dataSet.Tables.Contains(workTable.TableName))
						{
							table = dataSet.Tables[workTable.TableName];
						}
						else
						{
							table = dataSet.Tables.Add(workTable.TableName);
							foreach (DMSDataColumn column in workTable.Columns)
							{
								table.Columns.Add(column.ColumnName, column.DataType);
							}
						}
						foreach (DMSDataRow row in workTable.Rows)
						{
							table.Rows.Add(row.ItemArray);
						}
					}
				}
				// Uses the index before increment, so the last table reports less than 100.
				int percent = (int)(tableIndex * percentPerTable);
				ShowEvent(callback, LogNotificationType.ExtractMessage, origFileName, @"Loading table: " + tableName, percent);
			}



			//Fix up various ids here...
			UpdateSessionAndStudyIDData(dataSet);
			// The ID fix-ups depend on order: session and study IDs are already Guids here, and
			// later steps such as MigrateDeviceFirmwareRev and FindDeviceModelType cast
			// QS_SessionID to Guid.
			CheckAndReplaceAnyNullMeterNumbers(dataSet);
			UpdateCalibrationHistory(dataSet);
			UpdateSessionUserData(dataSet);

			// Must run before anything reads device IDs; it replaces them with serial numbers and
			// removes DeviceID from tblDevices.
			UpdateDeviceIDData(dataSet);
            UpdateCertificationHistory(dataSet);

            // Reads the firmware revision and session ID through _dataSet, which at this stage is
            // the same object as dataSet.
            MigrateDeviceFirmwareRev(dataSet);
            UpdateRTimeCalculation(dataSet);
            UpdateReverbFilterIDType(dataSet);

			//The module dataset is created after the file scrubbing is done.
			DMSDataSet moduleSet = MakeModuleDataSet(dataSet, origFileName, callback);
			// A null set means no module handles this device; the error was already reported in
			// MakeModuleDataSet.
			if (moduleSet != null)
			{
				ShowEvent(callback, LogNotificationType.ExtractMessage, origFileName, @"Finished loading file", -1);
			}
			return moduleSet;
		}

		/// <summary>
		/// Replaces null meter numbers with QBaseModule.INVALID_METER_ID in each listed table that
		/// exists; the named column must exist in that table.
		/// </summary>
		private void CheckAndReplaceAnyNullMeterNumbers(DMSDataSet dataSet)
		{
			DMSDataTable table = null;
			// Length counts every element of the two-column array, so halving it gives the number
			// of table entries; for example 21 pairs hold 42 elements.
			for (int i = 0; i < _meterNumberTables.Length / 2; i++)
			{
				string tableName = _meterNumberTables[i, 0];
				string columnName = _meterNumberTables[i, 1];
				table = dataSet.Tables[tableName];
				if (table != null)
				{
					int meterNumberOrdinal = table.Columns[columnName].Ordinal;
					foreach (DMSDataRow row in table.Rows)
					{
						if (DAL.IsNull(row[meterNumberOrdinal]))
						{
							row[meterNumberOrdinal] = QBaseModule.INVALID_METER_ID;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gives calibration rows without an ID a number taken from their row position.
		/// </summary>
		private void UpdateCalibrationHistory(DMSDataSet dataSet)
		{
			DMSDataTable calTable = dataSet.Tables["tblCalibrationHistory"];
			if (calTable != null)
			{
				int ordinal = calTable.Columns.IndexOf("CalibrationHistoryID");
				for (int i = 0; i < calTable.Rows.Count; i++)
				{
					DMSDataRow row = calTable.Rows[i];
					if (row[ordinal] == DBNull.Value)
					{
						// Row positions start at 0, so the first row gets 1 and the fifth gets 5.
						row[ordinal] = (i + 1);
					}
				}
			}
		}

		/// <summary>
		/// Adds one user history record for each session row that carries any user identity;
		/// tblSessions must exist. FixUserName has already set these columns to strings.
		/// </summary>
		private static void UpdateSessionUserData(DMSDataSet dataSet)
		{
			DMSDataTable dataTable = dataSet.Tables["tblSessions"];
			foreach (DMSDataRow row in dataTable.Rows)
			{
				string userID = (string)row["UserID"];
				string firstName = (string)row["FirstName"];
				string middleName = (string)row["MiddleName"];
				string lastName = (string)row["LastName"];
				// Concatenating the four parts gives an empty string only when every part is empty
				// or null, so rows with no user data are skipped.
				if(!String.IsNullOrEmpty(userID+firstName+middleName+lastName))
				{
					UserHistoryManager manager = UserHistoryManager.GetManager();
					UserRecord userRecord = new UserRecord(userID, firstName, middleName, lastName);
					manager.AddRecord(userRecord);
				}
			}
		}

        /// <summary>
        /// Builds a map from integer device ID to serial number from tblDevices. In every listed
        /// table it then replaces the device ID column with a string column holding that serial
        /// number.
        /// </summary>
        private static void UpdateDeviceIDData(DMSDataSet dataSet)
        {
            // The devices table is scattered for devices with multiple ids.
            // Every device id reference is replaced by the serial number of the device record.
            DMSDataTable devicesTable = dataSet.Tables["tblDevices"];
            Dictionary<int, string> deviceMap = new Dictionary<int, string>();
            foreach(DMSDataRow row in devicesTable.Rows)
            {
                String serialNumber = (string) row["SerialNumber"];
                int deviceID = (int) row["DeviceID"];
                String deviceName = (string) row["DeviceName"];
                // Device rows with no serial number are relabelled as the unknown device; the map
                // keeps the value read before relabelling.
                if (String.IsNullOrEmpty(serialNumber))
                {
                    row["SerialNumber"] = UnknownCalibratorSerialNumber;
                    row["DeviceName"] = UnknownCalibratorDeviceName;
                }
                // Dictionary.Add throws on a repeated DeviceID, which BuildTables reports as a
                // parse failure.
                deviceMap.Add(deviceID, serialNumber);
            }
            // Three names per entry, so the element count divided by 3 gives the number of
            // entries.
            for (int i = 0; i < _deviceIDtables.Length / 3; i++)
            {
                string tableName = _deviceIDtables[i, 0];
                string idColumnName = _deviceIDtables[i, 1];
                string newIdColumnName = _deviceIDtables[i, 2];
                string tempColumnName = @"_temp" + idColumnName;

                DMSDataTable table = dataSet.Tables[tableName];
                if (table != null)
                {
                    // The old column is renamed first so the new column can be added even when
                    // both names are the same.
                    table.Columns[idColumnName].ColumnName = tempColumnName;
                    table.Columns.Add(newIdColumnName, typeof(string));

                    foreach (DMSDataRow row in table.Rows)
                    {
                        object id = row[tempColumnName];
                        string serialNumber = string.Empty;
                         // A null device ID becomes an empty serial number.
                         if(id != DBNull.Value)
                        {
                            int deviceID = (int) id;
                            // An ID that is not in tblDevices makes the indexer throw a
                            // KeyNotFoundException, which ends the parse.
                            serialNumber = deviceMap[deviceID];
                        }
                        row[newIdColumnName] = serialNumber;
                    }
                    table.Columns.Remove(tempColumnName);
                }
            }
            // tblDevices keeps only SerialNumber as its identity after this point.
            devicesTable.Columns.Remove("DeviceID");
        }

        /// <summary>
        /// Copies each certification row into the shared certification history; it does nothing
        /// when the file has no tblCertifications.
        /// </summary>
        private void UpdateCertificationHistory(DMSDataSet dataSet)
        {
            DMSDataTable certificationTable = dataSet.Tables["tblCertifications"];
            if (certificationTable == null)
            {
                return;
            }

        	// Held for the whole loop, so records from two parsers are not interleaved.
        	lock (_syncRoot)
        	{
				CertificationHistoryManager certificationHistoryManager = CertificationHistoryManager.GetManager();
				foreach (DMSDataRow row in certificationTable.Rows)
				{
					CertificationInfo info = new CertificationInfo
					                         	{
					                         		DeviceSerialNumber = (string) row["DeviceID"],
					                         		CertificationDate = (DateTime) row["CertificationDate"],
					                         		CertificationNumber = (string) row["CertificationNumber"],
					                         		PerformedBy = (string) row["PerformedBy"]
					                         	};

					certificationHistoryManager.AddRecord(info);
				}
			}
        }

        /// <summary>
        /// Ensures the first parameter table present has a SessionDeviceFirmwareRev row. When one
        /// is missing, a row is added with the first session's ID, the invalid meter number and the
        /// firmware revision from the first device row. Nothing changes when the device has no
        /// revision.
        /// </summary>
        private void MigrateDeviceFirmwareRev(DMSDataSet dataSet)
        {
            string deviceFirmwareRev = FindDeviceFirmwareRevision();
            if (!String.IsNullOrEmpty(deviceFirmwareRev))
            {
                DMSDataTable paramTable = null;
                // Only the first parameter table found is checked and extended.
                foreach (string tableName in _paramTables)
                {
                    if (dataSet.Tables.Contains(tableName))
                    {
                        paramTable = dataSet.Tables[tableName];
                        break;
                    }
                }
                if (paramTable != null)
                {
                    int ordinal = paramTable.Columns.IndexOf("ParameterID");
                    List<DMSDataRow> firmwareRows = new List<DMSDataRow>();
                    foreach (DMSDataRow row in paramTable.Rows)
                    {
                        ParameterIDs paramID = (ParameterIDs)row[ordinal];
                        if (paramID == ParameterIDs.SessionDeviceFirmwareRev)
                        {
                            firmwareRows.Add(row);
                        }
                    }

                    // Existing firmware rows are left as they are; a row is added only when there
                    // are none.
                    if (firmwareRows.Count == 0)
                    {
                        //Need to add a missing firmware revision parameter...
                        DMSDataRow row = paramTable.NewRow();

                        // FindSessionID takes the first session row from _dataSet.
                        row["QS_SessionID"] = FindSessionID();
                        row["ParameterID"] = (int)ParameterIDs.SessionDeviceFirmwareRev;
                        row["MeterNumber"] = QBaseModule.INVALID_METER_ID;
                        row["ParameterValue"] = deviceFirmwareRev;
                        paramTable.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the SummaryValue of every Rtime row in the first measurement table to the sum of
        /// StopTickCount minus StartTickCount over all study rows. Nothing happens if either the
        /// measurement table or tblStudies is missing.
        /// </summary>
        private void UpdateRTimeCalculation(DMSDataSet dataSet)
        {
            DMSDataTable measTable = null;
            foreach (string tableName in _measTables)
            {
                if (dataSet.Tables.Contains(tableName))
                {
                    measTable = dataSet.Tables[tableName];
                    break;
                }
            }
            if (measTable == null)
            {
                return;
            }

            DMSDataTable studiesTable = dataSet.Tables["tblStudies"];
            if (studiesTable == null)
            {
                return;
            }

            int rTimeSeconds = 0;
            // For example, studies running from 100 to 400 and from 500 to 700 ticks give 300 +
            // 200 = 500.
            foreach (DMSDataRow row in studiesTable.Rows)
            {
                var startTicks = Convert.ToInt32(row["StartTickCount"]);
                var stopTicks = Convert.ToInt32(row["StopTickCount"]);
                int delta = stopTicks - startTicks;
                rTimeSeconds += delta;
            }
            foreach (DMSDataRow row in measTable.Rows)
            {
                MeasurementIDs measId = (MeasurementIDs)Convert.ToInt32(row["MeasurementID"]);
                if (measId == MeasurementIDs.Rtime)
                {
                    row["SummaryValue"] = rTimeSeconds;
                }
            }
        }

        /// <summary>
        /// Changes the FilterID column of tblReverbDecayCurve to int and converts each stored value
        /// with Convert.ToInt32.
        /// </summary>
        private void UpdateReverbFilterIDType(DMSDataSet dataSet)
        {
            DMSDataTable workTable = dataSet.Tables["tblReverbDecayCurve"];
            if (workTable == null)
            {
                return;
            }
            DMSDataColumn filterIDColumn = workTable.Columns["FilterID"];
            int ordinal = filterIDColumn.Ordinal;
            filterIDColumn.DataType = typeof(int);
            foreach (DMSDataRow row in workTable.Rows)
            {
                row[ordinal] = Convert.ToInt32(row[ordinal]);
            }
        }

        /// <summary>
        /// Builds one int-to-Guid dictionary for sessions and one for studies, then rewrites every
        /// listed ID column through it.
        /// </summary>
        private static void UpdateSessionAndStudyIDData(DMSDataSet dataSet)
        {
            //5.5 Q3F Format
            //prior to this version the session id and study id were primary keys that caused indexing issues and 
            //prevented us from merging two different q3f together.... Since version 5.5 we changed them to be 36 character
            //uuids, but we still need to convert the old q3f files. Once converted they will have new uuid primary keys 
            //with the same index matching structure and thus have no effect on QHM.

        	lock (_syncRoot)
        	{
				Dictionary<int, Guid> sessionIDMapping = CreateIDMappingDictionary(dataSet, "tblSessions", "QS_SessionID");
				ConvertIDFromIntToGuid(dataSet, sessionIDMapping, _sessionIDTables);

				Dictionary<int, Guid> studyIDMapping = CreateIDMappingDictionary(dataSet, "tblStudies", "QS_StudyID");
				ConvertIDFromIntToGuid(dataSet, studyIDMapping, _studyIDTables);
			}
		}

		/// <summary>
		/// I hope for our users sake the ids match on all the tables - but we can't be certain they do not.
		/// Does not check for if they do.
		/// 
		/// We compile a dictionary here so we don't have to do this 20 times.
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="idTableName"></param>
		/// <param name="idColumnName"></param>
		/// <returns></returns>
		private static Dictionary<int, Guid> CreateIDMappingDictionary(DMSDataSet dataSet, string idTableName, string idColumnName)
		{
			// Each distinct integer ID in the source table gets one new Guid; the dictionary is
			// then shared by every table that references that ID.
			DMSDataTable sessionIDtable = dataSet.Tables[idTableName];
			Dictionary<int, Guid> mapping = new Dictionary<int, Guid>();
			foreach (DMSDataRow row in sessionIDtable.Rows)
			{
				int oldId = (int)row[idColumnName];
				// Repeated IDs keep the Guid given on their first occurrence.
				if (!mapping.ContainsKey(oldId))
				{
					// Guids are generated per parse, so parsing the same file twice yields
					// different IDs.
					Guid newId = Guid.NewGuid();
					mapping.Add(oldId, newId);
				}
			}
			return mapping;
		}

		/// <summary>
		/// For each listed table that exists, swaps the integer ID column for a Guid column of the
		/// given name. Each value is filled from the mapping, and the old column is dropped.
		/// </summary>
		private static void ConvertIDFromIntToGuid(DMSDataSet dataSet, Dictionary<int, Guid> mapping, string[,] idTables)
		{
			for (int i = 0; i < idTables.Length / 3; i++)
			{
				string tableName = idTables[i, 0];
				string idColumnName = idTables[i, 1];
				string newIdColumnName = idTables[i, 2];
				string tempColumnName = @"_temp" + idColumnName;

				DMSDataTable table = dataSet.Tables[tableName];
				if (table != null)
				{
					// Renaming first lets the Guid column take the same name as the integer column
					// it replaces.
					table.Columns[idColumnName].ColumnName = tempColumnName;
					table.Columns.Add(newIdColumnName, typeof(Guid));

					foreach (DMSDataRow row in table.Rows)
					{
						object id = row[tempColumnName];
                        // Null IDs and IDs missing from the mapping stay Guid.Empty and are only
                        // traced as errors.
                        Guid uuid = Guid.Empty;
						if(id != DBNull.Value)
						{
                            int mapkey = (int)id;
                            if (!mapping.TryGetValue(mapkey, out uuid))
                            {
                                ExTrace.WriteLineIf(trace.TraceError, String.Format("ID [{0}] not found in mapping dictionary, using default value - Parsing Q3F file", mapkey));
                            }
						}
						else
						{
                            ExTrace.WriteLineIf(trace.TraceError, String.Format("Null ID encountered in table [{0}], using default value - Parsing Q3F file", tableName));
                        }
						row[newIdColumnName] = uuid;
					}
					table.Columns.Remove(tempColumnName);
				}
			}
		}

		/// <summary>
		/// Returns the ordinal of the named column and throws with the column and table names when
		/// IndexOf reports -1.
		/// </summary>
		private static int FindColumnIndexByName(DMSDataTable table, string parameterid)
		{
			int index;
			if ((index = table.Columns.IndexOf(parameterid)) == -1)
			{
				throw new Exception(@"Column '" + parameterid + @"' not found in table " + table.TableName + @".");
			}
			return index;
		}

		/// <summary>
		/// Asks the module for the detected device type for its empty dataset and copies matching
		/// tables into it by column name. Tables the module's set does not contain are dropped.
		/// Returns null after an ExtractError event when no module supports the device.
		/// </summary>
		private DMSDataSet MakeModuleDataSet(DMSDataSet dataSet, string origFileName, LogNotificationMessageCallback callback)
		{
			DeviceModelTypes deviceType = FindDeviceModelType(dataSet);
			QBaseModule module = QModuleManager.ModuleFromDeviceType(deviceType);
			if (module == null)
			{
				ShowEvent(callback, LogNotificationType.ExtractError, origFileName, @"DMS " + MIREVEXLocalizer.TranslateString("does not support the") + @" " + deviceType.ToString(), -1);
				return null;
			}
			DMSDataSet nuDataSet = module.MakeDataSet();
			foreach (DMSDataTable sourceTable in dataSet.Tables)
			{
				// Only tables the module schema defines are carried over.
				if (nuDataSet.Tables.Contains(sourceTable.TableName))
				{
					DMSDataTable destinationTable = nuDataSet.Tables[sourceTable.TableName];

					var columnNames = new List<string>();
					var defaultValues = new List<object>();
					foreach (DMSDataColumn column in sourceTable.Columns)
					{
						columnNames.Add(column.ColumnName);
						defaultValues.Add(column.DefaultValue);
					}
					foreach (DMSDataRow sourceRow in sourceTable.Rows)
					{
						DMSDataRow destinationRow = destinationTable.NewRow();
						for (int i = 0; i < sourceTable.Columns.Count; i ++)
						{
							string columnName = columnNames[i];
							object value = sourceRow[columnName];
							// A null value takes the source column's default value before it is
							// stored.
							if (value == null)
							{
								value = defaultValues[i];
							}
							destinationRow[columnName] = value;
						}
						destinationTable.Rows.Add(destinationRow);
					}
				}
			}

			return nuDataSet;
		}

		/// <summary>
		/// Brings legacy tables to the current layout: sessions and studies lose their old key
		/// columns and get their user name split into four parts. Devices lose configuration
		/// columns, and logged measurement tables lose DataExists. Other tables pass unchanged.
		/// </summary>
		private void ConvertTable(DMSDataTable table)
		{
			string name = table.TableName;
			switch (name)
			{
				case "tblSessions":
					// The columns named here must exist, or Remove throws and the parse fails.
					table.Columns.Remove("SessionID");
					table.Columns.Remove("OrganizerNodeID");
					table.Columns.Remove("MarkedForDeletion");
					table.Columns["UserName"].ColumnName = "FirstName";
					table.Columns.Add("UserID", typeof(string));
					table.Columns.Add("MiddleName", typeof(string));
					table.Columns.Add("LastName", typeof(string));
					foreach(DMSDataRow row in table.Rows)
					{
						FixUserName(row);
					}
					break;
				case "tblStudies":
					table.Columns.Remove("StudyID");
					table.Columns["UserName"].ColumnName = "FirstName";
					table.Columns.Add("UserID", typeof(string));
					table.Columns.Add("MiddleName", typeof(string));
					table.Columns.Add("LastName", typeof(string));
					foreach (DMSDataRow row in table.Rows)
					{
						FixUserName(row);
					}
					break;
				case "tblDevices":
					table.Columns.Remove("IpAddress");
					table.Columns.Remove("PurchaseDate");
					table.Columns.Remove("CertificationFrequency");
					table.Columns.Remove("RecertificationDaysNotice");
					table.Columns.Remove("Managed");
					table.Columns.Remove("NextCertificationDate");
					table.Columns.Remove("VisibleInNavTree");
					break;
				case "tblLoggedAcousticMeasurements":
				case "tblLoggedIAQMeasurements":
				case "tblLoggedHeatMeasurements":
					table.Columns.Remove("DataExists");
					break;
			}
		}

		/// <summary>
		/// Splits the stored full name at the first space: "Ann Lee Park" gives first name "Ann",
		/// last name "Lee Park" and an empty middle name. A name without spaces is kept whole as
		/// the first name.
		/// </summary>
		private void FixUserName(DMSDataRow row)
		{
			string firstName = string.Empty;
			string middleName = string.Empty;
			string lastName = string.Empty;
			string userId = string.Empty;

			object oldName = row["FirstName"];
			// A null or empty name leaves all four columns as empty strings, which
			// UpdateSessionUserData then skips.
			if (oldName != DBNull.Value && !string.IsNullOrEmpty((string) oldName))
			{
				string fullName = (string) oldName;
				UserHistoryManager manager = UserHistoryManager.GetManager();
				// The user ID is the current history record count plus one, taken as a string.
				userId = (manager.RecordCount + 1).ToString();
				firstName = fullName;
				middleName = string.Empty;
				lastName = string.Empty;
				int index = fullName.IndexOf(' ');
				if (index >= 0)
				{
					firstName = fullName.Substring(0, index);
					lastName = fullName.Substring(index + 1);
				}
			}
			row["UserID"] = userId;
			row["FirstName"] = firstName;
			row["MiddleName"] = middleName;
			row["LastName"] = lastName;
		}

		/// <summary>
		/// Sets every FilterID in the listed tables to 0, unless the device type is in
		/// DontFixFilterIDDeviceTypes.
		/// </summary>
		private void CleanUpFilterIDs(DMSDataSet dataSet)
		{
			DeviceModelTypes deviceType = FindDeviceModelType(dataSet);
			if (DontFixFilterIDDeviceTypes.Contains(deviceType))
			{
				return;
			}
			for (int i = 0; i < _filterIDtables.Length / 2; i++)
			{
				string tableName = _filterIDtables[i, 0];
				string columnName = _filterIDtables[i, 1];
				DMSDataTable workTable = dataSet.Tables[tableName];
				if (workTable != null)
				{
					int columnOrdinal = workTable.Columns.IndexOf(columnName);
					foreach (DMSDataRow row in workTable.Rows)
					{
						row[columnOrdinal] = 0;
					}
				}
			}
		}

		/// <summary>
		/// Fills _measurementStartTicks with each log measurement's study start tick. The
		/// measurement table comes from the dataSet argument and tblStudies from _dataSet. It is
		/// cleared first, so a repeated call does not hit duplicate keys.
		/// </summary>
		private void FindMeasurementStartTime(DMSDataSet dataSet)
		{
            _measurementStartTicks.Clear();
			DMSDataTable measTable = null;
			foreach (string tableName in _measTables)
			{
				if (dataSet.Tables.Contains(tableName))
				{
					measTable = dataSet.Tables[tableName];
					break;
				}
			}
			if (measTable == null)
			{
				return;
			}
			Dictionary<Guid, int> studyStartTicks = new Dictionary<Guid, int>();
			// Read from _dataSet, which by now is the module-shaped set.
			DMSDataTable studiesTable = _dataSet.Tables[@"tblStudies"];
			foreach (DMSDataRow row in studiesTable.Rows)
			{
				Guid studyID = (Guid)row["QS_StudyID"];
				int startTicks = (int)row["StartTickCount"];
				// Study IDs must be unique, or Add throws.
				studyStartTicks.Add(studyID, startTicks);
			}
			foreach (DMSDataRow row in measTable.Rows)
			{
				int logMeasurementID = (int)row["QS_LogMeasurementID"];
				var studyID = (Guid)row["QS_StudyID"];
				// Every measurement's study must appear in tblStudies, or the lookup throws and
				// the parse is reported as failed.
				_measurementStartTicks.Add(logMeasurementID, studyStartTicks[studyID]);
			}
		}

		/// <summary>
		/// Takes the QS_SessionID of the first session row in _dataSet; the value must already be a
		/// Guid and the table must have a row.
		/// </summary>
		private Guid FindSessionID()
		{
			DMSDataTable sessionTable = _dataSet.Tables["tblSessions"];
			return (Guid)sessionTable.Rows[0]["QS_SessionID"];
		}

		/// <summary>
		/// Returns the FirmwareRev of the first device row in _dataSet, or an empty string when
		/// that value is null.
		/// </summary>
		private string FindDeviceFirmwareRevision()
		{
            string rev = String.Empty; 
			DMSDataTable deviceTable = _dataSet.Tables["tblDevices"];
			int columnIndex = deviceTable.Columns.IndexOf("FirmwareRev");
            if (!DAL.IsNull(deviceTable.Rows[0][columnIndex]))
            {
                rev = (string)deviceTable.Rows[0][columnIndex];
            }
			return rev;
		}

		/// <summary>
		/// Returns the DeviceSerialNumber of the first session whose ID matches, or an empty string
		/// when none does.
		/// </summary>
		private string FindDeviceSerialNumber(DMSDataSet dataSet, Guid sessionID)
		{
			DMSDataTable sessionTable = dataSet.Tables["tblSessions"];
			string serialNumber = string.Empty;
			foreach (DMSDataRow row in sessionTable.Rows)
			{
				if ((Guid)row["QS_SessionID"] == sessionID)
				{
					serialNumber = (string)row["DeviceSerialNumber"];
					break;
				}
			}
			return serialNumber;
		}

		/// <summary>
		/// Finds the device of the first session by serial number and returns its
		/// DeviceModelTypeID. If no device row matches, the value 0 is cast to the enum.
		/// </summary>
		private DeviceModelTypes FindDeviceModelType(DMSDataSet dataSet)
		{
			Guid sessionId = FindSessionID();
			string deviceSerialNumber = FindDeviceSerialNumber(dataSet, sessionId);
			int deviceModelType = 0;
			DMSDataTable devicetable = dataSet.Tables["tblDevices"];
			foreach (DMSDataRow row in devicetable.Rows)
			{
				if ((string)row["SerialNumber"] == deviceSerialNumber)
				{
					deviceModelType = (int)row["DeviceModelTypeID"];
					break;
				}
			}
			return (DeviceModelTypes)deviceModelType;
		}

		/// <summary>
		/// Unlike FindDeviceModelType, this reads the model type of the first device row directly.
		/// </summary>
		private DeviceModelTypes FindDeviceType()
		{
			DMSDataTable devicetable = _dataSet.Tables["tblDevices"];
			int deviceTypeIndex = devicetable.Columns.IndexOf("DeviceModelTypeID");
			int deviceType = (int)devicetable.Rows[0][deviceTypeIndex];
			return (DeviceModelTypes)deviceType;
		}

		/// <summary>
		/// Reads the LogRate parameter from the first parameter table and scales it by device type.
		/// Returns 10 when no parameter table or LogRate row exists.
		/// </summary>
		private int FindLogRate(DMSDataSet dataSet)
		{
			DeviceModelTypes deviceType = FindDeviceModelType(dataSet);
			int logRate = 10;
			DMSDataTable paramTable = null;
			foreach (string tableName in _paramTables)
			{
				if (dataSet.Tables.Contains(tableName))
				{
					paramTable = dataSet.Tables[tableName];
					break;
				}
			}
			if (paramTable == null)
			{
				return logRate;
			}
			foreach (DMSDataRow row in paramTable.Rows)
			{
				ParameterIDs paramId = (ParameterIDs)row["ParameterID"];
				if (paramId == ParameterIDs.LogRate)
				{
					int val = Convert.ToInt32(row["ParameterValue"]);
					// With a stored value of 5, the default case gives 50 and the Int32LogTypes
					// devices give 5000. The device that divides by 10 turns 50 into 5.
					switch (deviceType)
					{
						case DeviceModelTypes.EVM_7:
							logRate = val * 1000;
							break;
						case DeviceModelTypes.QP_6602:
							logRate = val / 10;
							break;
						case DeviceModelTypes.AlleNia_34:
						case DeviceModelTypes.TALTATIA_34_1_SD:
						case DeviceModelTypes.AlleNia_36:
						case DeviceModelTypes.TALTATIA_36_1_SD:
						case DeviceModelTypes.TALTATIA_36_1_SD_RTD:
							logRate = val * 1000;
							break;
						default:
							logRate = val * 10;
							break;
					}
					break;
				}
			}
			return logRate;
		}

        /// <summary>
        /// Selects 32-bit log values for the devices in Int32LogTypes and 16-bit values otherwise.
        /// </summary>
        private LoggingDataType FindLoggingDataType(DMSDataSet ds)
        {
            LoggingDataType result;
            DeviceModelTypes deviceType = FindDeviceModelType(ds);
            if (Int32LogTypes.Contains(deviceType))
            {
                result = LoggingDataType.INT32;
            }
            else
            {
                result = LoggingDataType.INT16;
            }
            return result;
        }


        /// <summary>
        /// Returns scale factor and significant digits for a measurement. It starts from 1 and 1
        /// and lets the device family's helper overwrite them for the types it handles.
        /// </summary>
        private void FindMeasurementInfo(DeviceModelTypes modelType, MeasurementIDs measID, ref int scaleFactor, ref int sigDigits)
        {
			scaleFactor = 1;
			sigDigits = 1;
            switch (modelType)
            {
	            case DeviceModelTypes.EVM_7:
                    EVMHelper.FindMeasurementInfo(measID, ref scaleFactor, ref sigDigits);
					break;
                case DeviceModelTypes.AlleNia_34:
                case DeviceModelTypes.TALTATIA_34_1_SD:
                case DeviceModelTypes.AlleNia_36:
                case DeviceModelTypes.TALTATIA_36_1_SD:
                case DeviceModelTypes.TALTATIA_36_1_SD_RTD:
                    HeatStressHelper.FindMeasurementInfo(modelType, measID, ref scaleFactor, ref sigDigits);
                    break;
            }
        }

        /// <summary>
        /// Looks up the MeasurementID of a log measurement in the first measurement table; throws
        /// when no measurement table exists.
        /// </summary>
        private MeasurementIDs FindMeasurementID(DMSDataSet dataSet, int logMeasurementID)
        {
            DMSDataTable measTable = null;
            foreach (string tableName in _measTables)
            {
                if (dataSet.Tables.Contains(tableName))
                {
                    measTable = dataSet.Tables[tableName];
                    break;
                }
            }
            if (measTable == null)
            {
                throw new Exception("Failed to find measurements table");
            }
            int logMeasurementIDordinal = measTable.Columns["QS_LogMeasurementID"].Ordinal;
            int measurementIDordinal = measTable.Columns["MeasurementID"].Ordinal;
            // Rtime is returned when no row matches the log measurement ID.
            MeasurementIDs measID = MeasurementIDs.Rtime;
            foreach (DMSDataRow row in measTable.Rows)
            {
                if ((int)row[logMeasurementIDordinal] == logMeasurementID)
                {
                    measID = (MeasurementIDs)row[measurementIDordinal];
                    break;
                }
            }
            return measID;
        }

		/// <summary>
		/// Forwards a progress or error event when a callback is set; exceptions from the callback
		/// are swallowed so reporting cannot stop a parse.
		/// </summary>
		private static void ShowEvent(LogNotificationMessageCallback callback, LogNotificationType eventType, string fileName, string message, int percent)
		{
			if (callback != null)
			{
				try
				{
					callback(eventType, fileName, message, percent);
				}
                catch
				{
				}
			}
		}

		/// <summary>
		/// Advances the reader past one table by reading its columns, indices, row info and every
		/// row, then dropping the data. Rows are read one after another, so they are read in full
		/// even when their contents are not needed.
		/// </summary>
		private void SkipOriginalTable(IBinaryReader origFileReader)
		{
			Q3F_Table origFileTable = new Q3F_Table();
			Q3F_Row origFileRow = new Q3F_Row();

			origFileTable.LoadColumns(origFileReader);
			origFileTable.LoadIndicies(origFileReader);
			origFileTable.LoadRowInfo(origFileReader);
			origFileRow.SetReader(origFileReader);

			// One buffer is reused for every row, since the values are discarded.
			var rowData = new object[origFileTable.Columns.Length];
			for (int i = 0; i < origFileTable.RowCount; i++)
			{
				origFileRow.LoadRowData(origFileTable.Columns, rowData);
			}
		}

		private void MakeLoggedDataStorage(DMSDataSet dataSet, string q3fFileName, IBinaryReader q3fReader, LogNotificationMessageCallback callback)
		{
			Q3F_Table logDataTable = new Q3F_Table();
			logDataTable.LoadColumns(q3fReader);
			logDataTable.LoadIndicies(q3fReader);
			logDataTable.LoadRowInfo(q3fReader);

			// Column positions are looked up by name once, then used for every row read into the
			// shared buffer.
			int measurementIdCol = logDataTable.ColumnPos("QS_LogMeasurementID");
			int dataErasedCol = logDataTable.ColumnPos("DataErased");
			int TickCountCol = logDataTable.ColumnPos("TickCount");
			int logValueCol = logDataTable.ColumnPos("LogValue");
			int editedLogValueCol = logDataTable.ColumnPos("EditedLogValue");
			// The expected tick step between consecutive records, used to insert ticks for missing
			// data.
			int logRate = FindLogRate(dataSet);
            LoggingDataType logDataType = FindLoggingDataType(dataSet);
			Q3F_Row logDataRow = new Q3F_Row();
			logDataRow.SetReader(q3fReader);

			var rowData = new object[logDataTable.Columns.Length];
			ShowEvent(callback, LogNotificationType.ExtractMessage, q3fFileName, @"Loading log data. Phase I", 0);
            //Phase I - put the log data into log data storage - sorted by log id - keeping logtimes in the q3f file.
            ManageLogData newLogManager = new ManageLogData();
			// Rows are stored under their log measurement ID together with their row index i.
			for (int i = 0; i < logDataTable.RowCount; i++)
			{
				logDataRow.LoadRowData(logDataTable.Columns, rowData);
				// For example, row 250 of 1000 reports 25 percent.
				int percent = (100 * i) / logDataTable.RowCount;
				ShowEvent(callback, LogNotificationType.ExtractMessage, q3fFileName, @"Loading log data. Phase I", percent);
				int logID = (int)rowData[measurementIdCol];
				object logValueObj = rowData[logValueCol];
				// Rows with a null LogValue are not stored, so they leave a gap that phase II
				// fills with ticks.
				if (!DAL.IsNull(logValueObj))
				{
					int loggedByte = Convert.ToInt32(logValueObj);
					// EditedLogValue falls back to LogValue when it is null; DataErased becomes
					// the record's flags.
					LogDataRecord lr = new LogDataRecord
					                   	{
					                   		TickCount = Convert.ToInt32(rowData[TickCountCol]),
					                   		Flags = Convert.ToUInt16(rowData[dataErasedCol]),
					                   		LogValue = loggedByte,
					                   		EditedLogValue = DAL.IsNull(rowData[editedLogValueCol]) ? loggedByte : Convert.ToInt32(rowData[editedLogValueCol]),
					                   	};
					newLogManager.AddLogDataBuffer(logID, i, lr.Serialize());
				}
			}
            newLogManager.FinishUp();
            
            // QHM needs to know when data is missing to we obtain tick counts from the data
            ShowEvent(callback, LogNotificationType.ExtractMessage, q3fFileName, @"Loading log data. Phase II", 0);
            // Counts records over all logs for the phase II progress, measured against the full
            // row count.
            int index = 0;
            foreach (KeyValuePair<int, LogDataStorage> logDataPair in newLogManager.Storage)
            {
                int logID = logDataPair.Key;
                LogDataStorage logDataStore = logDataPair.Value;
                // Records are collected per log and ordered afterwards. A read failure is traced
                // and the log keeps whatever records were read before it.
                var unorderedLogData = new List<LogDataRecord>();
				try
				{
					logDataStore.OpenForRead();
					for (int j = 0; j < logDataStore.RecordCount; j++)
					{
						int initialReadPosition = 0;
						byte[] dataBuffer = newLogManager.ReadBytesFromStream(logID, ref initialReadPosition);
						LogDataRecord logRec = LogDataRecord.Deserialize(dataBuffer);
						unorderedLogData.Add(logRec);
					}
				}
				catch(Exception ex)
				{
                    ExTrace.WriteLineIf(true, String.Format("Failed to parse phase II log data for {0} because {1}", q3fFileName, ex.Message));
				}
				finally
				{
                    logDataStore.Close();
				}

                // Uses LogDataRecord's own ordering.
                unorderedLogData.Sort();
                int lastTickCount = 0;

                for (int c = 0; c < unorderedLogData.Count; c++)
                {
                    LogDataRecord r = unorderedLogData[c];
                    int percent = (100 * index) / logDataTable.RowCount;
                    ShowEvent(callback, LogNotificationType.ExtractMessage, q3fFileName, @"Loading log data. Phase II", percent);
                    // The first record starts the tick sequence at its own tick count, so no ticks
                    // are added before it.
                    if (c == 0) // First record in storage
                    {
                        lastTickCount = r.TickCount;
                    }

                    // Creates this log's flag and tick lists on first use; each record adds one
                    // flag value.
                    RLEList rleList = null;
                    _flags.TryGetValue(logID, out rleList);
                    if (rleList == null)
                    {
                        rleList = new RLEList();
                        _flags.Add(logID, rleList);
                    }
                    rleList.AddValue(r.Flags);
                    rleList = null;
                    _ticks.TryGetValue(logID, out rleList);
                    if (rleList == null)
                    {
                        rleList = new RLEList();
                        _ticks.Add(logID, rleList);
                    }
                    bool lastRecord;
                    // Adds offsets from lastTickCount up to the record's tick in logRate steps,
                    // marking the last one. With logRate 10, a start tick of 50, lastTickCount 100
                    // and a record at 130, offsets 50, 60, 70 and 80 are added. The next record is
                    // then expected at 140.
                    do
                    {
                        lastRecord = lastTickCount == r.TickCount;
                        // The log ID must be in _measurementStartTicks, which
                        // FindMeasurementStartTime filled before this method ran.
                        rleList.AddDelta(lastTickCount-_measurementStartTicks[logID],lastRecord);
                        lastTickCount = lastTickCount + logRate;
                    } while (!lastRecord);

                    LogDataStorage dataStore = null;
                    // 16-bit devices store values cast to short; others keep the full int.
                    if (logDataType == LoggingDataType.INT16)
                    {
                        dataStore = _logManager.AddLoggedData(logID, (short)r.LogValue, (short)r.EditedLogValue);
                    } else
                    {
                        dataStore = _logManager.AddLoggedData(logID, r.LogValue, r.EditedLogValue);
                    }
                    //Scale factors and precision must be set for the new Log Manager...
                    //These need to be adjusted for the device type and for temp vs mV
                    DeviceModelTypes deviceType = FindDeviceModelType(dataSet);
                    // Device type and measurement ID are looked up again for every record, and the
                    // scale factor and digits are set on the store returned for this log.
                    MeasurementIDs measID = FindMeasurementID(dataSet, logID);
                    int scaleFactor = 0;
                    int sigDigits = 0;
                    FindMeasurementInfo(deviceType, measID, ref scaleFactor, ref sigDigits);
                    dataStore.SignificantDigits = sigDigits;
                    dataStore.ScaleFactor = scaleFactor;
                    index++;
                }
            }
            //We are responsible for the temp files created by the assemble data
            //Delete them now
            newLogManager.CleanUpFiles();

            //7/22/2011 adding compatability with 5.3.1 Files and devices that don't produce invalid data
            //here just add a single marker 
            foreach (RLEList ticks in _ticks.Values)
            {
                // A log whose list is still empty gets a single marker: logRate for ticks and 0
                // for flags.
                if (ticks.Count == 0)
                {
                    ticks.AddValue(logRate);
                }
            }
            foreach (RLEList flags in _flags.Values)
            {
                if (flags.Count == 0)
                {
                    flags.AddValue(0);
                }
            }
            //Phase III need to put the info in the ManageLogDat created
            _logManager.LogDataType = logDataType;
            // The manager receives the same dictionary objects held in the fields, not copies.
            _logManager.StartTicks = _measurementStartTicks;
            _logManager.Flags = _flags;
            _logManager.Ticks = _ticks;

            // Called after all values, ticks, flags and start ticks are in place.
            _logManager.FinishUp();

			ShowEvent(callback, LogNotificationType.ExtractMessage, q3fFileName, @"Finished with log data", -1);
		}

		/// <summary>
		/// Reads one table's columns, indices, row info and rows into a DMSDataTable. Accumulator
		/// columns of accumulator tables become decimal, and strings in object-typed columns are
		/// turned back into int or bool where possible.
		/// </summary>
		private static DMSDataTable LoadTableFromFile(string tableName, IBinaryReader reader)
		{
			Q3F_Table origTable = new Q3F_Table();
			// Only tables in _accumulatorTables get decimal accumulator columns.
			bool adjustAccumulators = _accumulatorTables.Contains(tableName);

			origTable.LoadColumns(reader);
			DMSDataTable workTable = new DMSDataTable(tableName);
			foreach (Q3F_Column column in origTable.Columns)
			{
				Type colType = column.SystemType;
				if (adjustAccumulators)
				{
					if (_accumulatorColumns.Contains(column.ColumnName))
					{
						colType = typeof(decimal);
					}
				}
				var col = new DMSDataColumn(column.ColumnName, colType);
				workTable.Columns.Add(col);
			}
			// Indices and row info must be read after the columns and before the rows.
			origTable.LoadIndicies(reader);
			origTable.LoadRowInfo(reader);

			var origDataRow = new Q3F_Row();
			origDataRow.SetReader(reader);
			// One buffer holds each row's values in turn before it is added to the table.
			var rowData = new object[origTable.Columns.Length];
			for (int i = 0; i < origTable.RowCount; i++)
			{
				origDataRow.LoadRowData(origTable.Columns, rowData);
				for (int j = 0; j < rowData.Length; j++)
				{
					var fromType = rowData[j].GetType();
					Type toType = workTable.Columns[j].DataType;
					// Raw accumulator bytes are turned into a decimal by
					// Accumulator.MakeAccumulatorValue.
					if (fromType == typeof(byte[]) && toType == typeof(decimal))
					{
						decimal accValue = Accumulator.MakeAccumulatorValue((byte[]) rowData[j]);
						rowData[j] = accValue;
					}
					else if (fromType == typeof(string) && toType == typeof(object))
					{
						// Promote old enums stored in DB as string back to enums.
						// Long custom data is still just stored as enum values.
						// Time stamps (EventTimeStamp) are stored as DateTime objects.
						// Flags (Flag) are stored as bool.
						// Special case: A flag was changed from a 1 being true to a -1.
						string value = (string) rowData[j];
						int intVal = 0;
						bool booleanVal = false;
						// Integer parsing is tried first: "-1" becomes -1, "True" becomes true,
						// and any other text stays a string.
						if (Int32.TryParse(value, out intVal))
						{
							rowData[j] = intVal;
						}
						else if (Boolean.TryParse(value, out booleanVal))
						{
							rowData[j] = booleanVal;
						}
					}
				}

				workTable.Rows.Add(rowData);
			}
			return workTable;
		}

	}
}
