using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Runtime.InteropServices;
using DMS.DataTables;
using BralaNex.Diagnostics;
using MIREVEX.Localizer;
using MIREVEX.CommonClasses;

namespace MIREVEX.BaseDAL
{
    public class NDX_DataReader : IDisposable
    {
        public static readonly string NDXDatabaseExtension = ".ndx";
        public static readonly string NDXHeaderName = "NDXHeader";
        private static readonly string TMPDatabaseExtension = ".tmp";
        private string _ndxFileName = string.Empty;
        private NDX_Header _header = new NDX_Header();
        private DMSDataSet _ndxDataSet;
        private bool _isReadonly;
        private Stream _dataFileStream;
        private NDXBinaryReader _dataFileReader;
        private NDXBinaryWriter _dataFileWriter;
        private List<string> _stringList = new List<string>();
        private List<AttachmentStorage> _attachmentList = new List<AttachmentStorage>();
        private long _attachmentSize;
        private string _template = string.Empty;

        public NDX_DataReader(string indexFileName)
            : this(indexFileName, NDXFileType.Combined, -1, -1)
        {
        }

        public NDX_DataReader(string indexFileName, NDXFileType fileType, int deviceID, int schemaVersion)
        {
            _ndxFileName = indexFileName;
            ClearLists();
            _header.DeviceID = deviceID;
            _header.SchemaVersion = schemaVersion;
            _header.FileType = fileType;
        }

        public void Dispose()
        {
            Close();
        }

        #region properties

        public string FileName
        {
            get { return _ndxFileName; }
        }

        public bool IsReadonly
        {
            get { return _isReadonly; }
        }

        internal int StringCount
        {
            get { return _stringList.Count; }
        }

        internal int AttachmentCount
        {
            get
            {
                lock (_attachmentList)
                {
                    return _attachmentList.Count;
                }
            }
        }

        #endregion

        #region get and set properties

        public DMSDataSet WorkingDataSet
        {
            get { return _ndxDataSet.Copy(); }
        }

        public string Template
        {
            get { return _template; }
            set
            {
                string oldTemplate = _template;
                try
                {
                    OpenForWrite();
                    _template = value;
                    _dataFileStream.Position = _header.TemplateStartPosition;
                    SaveTemplateToFile();
                }
                catch (Exception ex)
                {
                    _template = oldTemplate;
                    ExTrace.WriteLineIf(true, "Failed to update template: " + ex.Message);
                    Close();
                    throw;
                }
                Close();
            }
        }

        public string OriginalFile
        {
            get { return _header.OriginalFile; }
        }

        #endregion


        #region static file open functions
        public static int FindDeviceID(string ndxFileName)
        {
            int ret = 0;
            NDX_DataReader reader = new NDX_DataReader(ndxFileName);
            try
            {
                reader.OpenForRead();
                ret = reader.DeviceID;
            }
            finally
            {
                reader.Close();
            }
            return ret;
        }

        public static List<string> ChangeToNDXFileNameList(string origFileName, int sessionCount)
        {
            List<string> newFileList = new List<string>();
            for (int i = 0; i < sessionCount; i++)
            {
                newFileList.Add(ChangeToNDXFileName(origFileName, i));
            }
            return newFileList;
        }

        public static string ChangeToNDXFileName(string origFileName, int sessionIndex)
        {
            string newFileName = ChangeToNDXFileName(origFileName);
            if (sessionIndex > 0)
            {
                newFileName = AppendSessionToName(newFileName, sessionIndex);
            }
            return newFileName;
        }

        public static string AppendSessionToName(string newFileName, int sessionIndex)
        {
            string suffix = "_" + (sessionIndex + 1).ToString("000");
            int extIndex = newFileName.LastIndexOf(".");
            if (extIndex > 0)
            {
                newFileName = newFileName.Insert(extIndex, suffix);
            }
            else
            {
                newFileName += suffix;
            }
            return newFileName;
        }

        public static string ChangeToNDXFileName(string origFileName)
        {
            return Path.ChangeExtension(origFileName, NDXDatabaseExtension);
        }
        #endregion

        #region create file

        public static List<NDX_DataReader> CreateFile(CreateDataFileInfo createFileInfo, LogNotificationMessageCallback callback)
        {
            List<DMSDataSet> dsList = createFileInfo.DataSetList;
            int deviceID = createFileInfo.DeviceID;
            int schemaVersion = createFileInfo.SchemaVersion;
            List<ManageLogData> logMgrList = createFileInfo.LogManagerList;
            string origFileName = createFileInfo.OrigFileName;
            List<string> ndxFileNames = createFileInfo.NewFileNameList;
            NDXFileType fileType = createFileInfo.FileType;

            List<NDX_DataReader> readerList = new List<NDX_DataReader>();
            for (int sessionIndex = 0; sessionIndex < dsList.Count; sessionIndex++)
            {
                DMSDataSet ds = dsList[sessionIndex];
                ManageLogData logManager = (logMgrList != null) ? logMgrList[sessionIndex] : null;
                string outputFileName = System.IO.Path.ChangeExtension(ndxFileNames[sessionIndex], TMPDatabaseExtension);
                NDX_DataReader reader = new NDX_DataReader(outputFileName, fileType, deviceID, schemaVersion);
                reader.BuildNdxFile(ds, sessionIndex, logManager, origFileName, callback);
                readerList.Add(reader);
            }
            // rename the old file
            string origExtension = System.IO.Path.GetExtension(origFileName);
            if (String.Compare(origExtension, NDXDatabaseExtension, true) != 0)
            {
                origExtension = ".orig_" + origExtension.TrimStart('.');
                string renamedOrigFileName = System.IO.Path.ChangeExtension(origFileName, origExtension);
                try
                {
                    if (File.Exists(renamedOrigFileName))
                    {
                        File.Delete(renamedOrigFileName);
                    }
                    File.Move(origFileName, renamedOrigFileName);
                }
                catch { }
            }
            return readerList;
        }
        #endregion

        public static DMSDataSet LoadFileIntoDataSet(string fullMetaFileName, DMSDataSet ds)
        {
            NDX_DataReader ndxFile = new NDX_DataReader(fullMetaFileName);
            ndxFile.LoadFile(ds, fullMetaFileName, null);
            return ds;
        }

        public int DeviceID
        {
            get { return _header.DeviceID; }
        }

        public int SessionIndex
        {
            get { return _header.SessionIndex; }
        }

        public NDXFileType FileType
        {
            get { return _header.FileType; }
        }

        public int SchemaVersion
        {
            get { return _header.SchemaVersion; }
        }

        public DateTime GetCreationDate()
        {
            return _header.CreationDateUtc.ToLocalTime();
        }

        public int LogStreamCount
        {
            get { return _header.LogStreamCount; }
        }

        public long LogDataStreamStartPosition
        {
            get { return _header.LogDataStreamStartPosition; }
        }
        #region load file into dataset

        public void LoadFile(DMSDataSet ds, string origFileName, LogNotificationMessageCallback callback)
        {
            ds.Clear();
            try
            {
                OpenForRead();
                _dataFileStream.Position = _header.TableStartPosition;
                int tableCount = _header.TableCount;
                double PercentStep = 100.0;
                if (tableCount > 0)
                {
                    PercentStep = 100.0 / tableCount;
                }

                for (int i = 0; i < tableCount; i++)
                {
                    NDX_Table ndxTable = NDX_Table.Deserialize(_dataFileReader);
                    DMSDataTable dtable;

                    if (!ds.Tables.Contains(ndxTable.TableName))
                    {
                        dtable = ndxTable.MakeDataTable();
                        ds.Tables.Add(dtable);
                    }
                    else
                    {
                        dtable = ds.Tables[ndxTable.TableName];
                    }
                    LoadTableIntoDataTable(dtable, ndxTable);
                    int percentDone = (int)(i * PercentStep);
                    ShowEvent(callback, LogNotificationType.DownloadPercent, origFileName, "Loading table: " + ndxTable.TableName, percentDone);
                    ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Downloading file [{0}] - Loading table: {1}, progress = {2}",
                            origFileName, ndxTable.TableName, percentDone));
                }
                ShowEvent(callback, LogNotificationType.DownloadPercent, origFileName, "Finished loading file", -1);
                ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Downloading file [{0}] - Finished loading file", origFileName));
            }
            finally
            {
                Close();
            }
            _ndxDataSet = ds;
        }

        private void LoadTableIntoDataTable(DMSDataTable newTable, NDX_Table table)
        {
            NDX_Row row = new NDX_Row();
            row.SetReader(_dataFileReader);
            _dataFileStream.Position = table.RowDataStart;
            object[] rowdata = new object[table.Columns.Length];
            for (int i = 0; i < table.RowCount; i++)
            {
                row.LoadRowData(table.Columns, rowdata);
                newTable.Rows.Add(rowdata);
            }

        }
        #endregion

        public void LoadStaticTables(DMSDataSet staticTables)
        {
            foreach (DMSDataTable newTable in staticTables.Tables)
            {
                string tableName = newTable.TableName;
                DMSDataTable oldTable = null;
                if (_ndxDataSet.Tables.Contains(tableName))
                {
                    oldTable = _ndxDataSet.Tables[tableName];
                }
                else
                {
                    oldTable = new DMSDataTable(tableName);
                    foreach (DMSDataColumn col in newTable.Columns)
                    {
                        oldTable.Columns.Add(col.ColumnName, col.DataType);
                    }
                    _ndxDataSet.Tables.Add(oldTable);
                }
                oldTable.Clear();
                foreach (DMSDataRow data in newTable.Rows)
                {
                    oldTable.Rows.Add(data.ItemArray);
                }
            }
        }

        public DMSDataTable SelectTable(string tableName)
        {
            DMSDataTable ret = _ndxDataSet.Tables[tableName];
            if (ret == null)
            {
                throw new Exception("Unknown table: " + tableName);
            }
            return ret;
        }

        #region save original file
        public bool ExtractOriginalFile(string directory, ref string errorMessage)
        {
            bool ret = false;
            errorMessage = string.Empty;
            try
            {
                using (FileStream inputStream = new FileStream(_ndxFileName, FileMode.Open, FileAccess.Read))
                {
                    _header.LoadHeader(new ALLELINBinaryReader(inputStream));
                    inputStream.Position = _header.OriginalFileStart;
                    string origFileName = System.IO.Path.Combine(directory, System.IO.Path.GetFileName(_header.OriginalFile));
                    using (FileStream outStream = new FileStream(origFileName, FileMode.Create, FileAccess.Write))
                    {
                        Compressor.DecompressStreamToFile(inputStream, outStream, _header.OriginalSize);
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                errorMessage = MIREVEXLocalizer.TranslateString("Failed to save original file") + " :" + MIREVEXLocalizer.TranslateString("because") + " " + ex.Message;
            }
            return ret;
        }
        #endregion

        #region attachments
        public List<AttachmentStorage> GetAttachmentList()
        {
            List<AttachmentStorage> retList = null;
            lock (_attachmentList)
            {
                retList = new List<AttachmentStorage>(_attachmentList);
            }
            return retList;
        }

        public string SaveAttachmentAsFile(int index, string fileName)
        {
            string errorMessage = string.Empty;
            lock (_attachmentList)
            {
                if (index < 0 || index >= _attachmentList.Count)
                {
                    return MIREVEXLocalizer.TranslateString("Invalid Attachment index") + ": " + index.ToString();
                }
                AttachmentStorage attach = _attachmentList[index];
                try
                {
                    using (Stream inStream = new FileStream(_ndxFileName, FileMode.Open, FileAccess.Read))
                    {
                        inStream.Position = attach.FilePosition;
                        NDXBinaryReader.CopyStreamToFile(inStream, fileName, attach.Size);
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = MIREVEXLocalizer.TranslateString("Failed to save attachments") + " :" + MIREVEXLocalizer.TranslateString("because") + " " + ex.Message;
                }
            }
            return errorMessage;
        }

        public byte[] GetAttachment(int index)
        {
            byte[] retBytes = null;
            lock (_attachmentList)
            {
                if (index >= 0 && index < _attachmentList.Count)
                {
                    AttachmentStorage attach = _attachmentList[index];
                    using (Stream inStream = new FileStream(_ndxFileName, FileMode.Open, FileAccess.Read))
                    {
                        inStream.Position = attach.FilePosition;
                        retBytes = new byte[attach.Size];
                        NDXBinaryReader.CopyStreamToStream(inStream, new MemoryStream(retBytes), attach.Size);
                    }
                }
            }
            return retBytes;
        }

        public string AddAttachments(string[] fileNames)
        {
            string errorMsg = string.Empty;
            long runningSize = _attachmentSize;
            string tempFileName = Path.GetTempFileName();
            List<AttachmentStorage> newAttachList = new List<AttachmentStorage>();
            try
            {
                OpenForWrite();
                runningSize = _attachmentSize;
                using (Stream outStream = new FileStream(tempFileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    _dataFileStream.Position = _header.AttachmentStartPosition;
                    NDXBinaryReader.CopyStreamToStream(_dataFileStream, outStream, runningSize);
                    foreach (string fileName in fileNames)
                    {
                        string fileType = Path.GetExtension(fileName).Replace(".", string.Empty).ToUpper();
                        byte[] theData = null;
                        try
                        {
                            theData = File.ReadAllBytes(fileName);
                        }
                        catch (Exception ex)
                        {
                            errorMsg = MIREVEXLocalizer.TranslateString("Failed to load attachment") + " '" + fileName + "' :" + MIREVEXLocalizer.TranslateString("because") + " " + ex.Message;
                            return errorMsg;
                        }

                        AttachmentStorage ndxAttach = new AttachmentStorage
                        {
                            Name = Path.GetFileNameWithoutExtension(fileName),
                            Index = _attachmentList.Count + newAttachList.Count,
                            FileType = fileType,
                            Size = theData.Length
                        };
                        newAttachList.Add(ndxAttach);
                        runningSize += theData.Length;
                        outStream.Write(theData, 0, theData.Length);
                    }
                }
                _attachmentList.AddRange(newAttachList);
                _attachmentSize = runningSize;
                SaveBuffers(false, tempFileName);
                _header.SaveHeader(_dataFileWriter, true);
            }
            catch (Exception ex)
            {
                errorMsg = MIREVEXLocalizer.TranslateString("Failed to load attachments") + " :" + MIREVEXLocalizer.TranslateString("because") + " " + ex.Message;
            }
            finally
            {
                Close();
                try
                {
                    File.Delete(tempFileName);
                }
                catch { }
            }
            return errorMsg;
        }

        public string DeleteAttachment(int index)
        {
            string errMessage = string.Empty;
            if (index < 0 || index >= _attachmentList.Count)
            {
                return MIREVEXLocalizer.TranslateString("Invalid Attachment index") + ": " + index.ToString();
            }
            AttachmentStorage attach = _attachmentList[index];
            long runningSize = _attachmentSize;
            string tempFileName = Path.GetTempFileName();
            try
            {
                OpenForWrite();
                _dataFileStream.Position = _header.AttachmentStartPosition;
                int copyLength = attach.Size;
                CopyAttachmentStreamToFile(_dataFileStream, runningSize, attach.FilePosition,
                    copyLength, tempFileName);
                lock (_attachmentList)
                {
                    _attachmentList.RemoveAt(index);
                    for (int i = 0; i < _attachmentList.Count; i++)
                    {
                        _attachmentList[i].Index = i;
                    }
                    _attachmentSize = runningSize - attach.Size;
                }
                SaveBuffers(false, tempFileName);
                _header.SaveHeader(_dataFileWriter, true);
            }
            catch (Exception ex)
            {
                errMessage = MIREVEXLocalizer.TranslateString("Failed to load attachments") + " :" + MIREVEXLocalizer.TranslateString("because") + " " + ex.Message;
            }
            finally
            {
                Close();
                try
                {
                    File.Delete(tempFileName);
                }
                catch
                {
                }
            }
            return errMessage;
        }

        internal List<AttachmentStorage> LoadAttachmentTables()
        {
            _attachmentSize = 0;
            List<AttachmentStorage> retList = new List<AttachmentStorage>();
            _dataFileStream.Position = _header.AttachmentTablePosition;
            long runningPointer = _header.AttachmentStartPosition;
            int attachmentCount = _dataFileReader.ReadInt32();
            for (int i = 0; i < attachmentCount; i++)
            {
                string attachName = _dataFileReader.LoadInlineString();
                string fileType = _dataFileReader.LoadInlineString();
                int attachSize = _dataFileReader.ReadInt32();
                _attachmentSize += attachSize;
                AttachmentStorage attach = new AttachmentStorage
                {
                    Name = attachName,
                    FileType = fileType,
                    Index = i,
                    Size = attachSize,
                    FilePosition = runningPointer
                };
                runningPointer += attachSize;
                retList.Add(attach);
            }
            return retList;
        }

        internal byte[] GetAttachmentTableBytes()
        {
            List<byte> retList = new List<byte>();
            retList.AddRange(BitConverter.GetBytes(_attachmentList.Count));
            foreach (AttachmentStorage attach in _attachmentList)
            {
                retList.AddRange(attach.ToBytes());
            }
            return retList.ToArray();
        }

        private static void CopyAttachmentStreamToFile(Stream inputStream, long length, long skipPosition, long skipSize, string fileName)
        {
            using (Stream oStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
            {
                oStream.Seek(0, SeekOrigin.Begin);
                long ndx = skipPosition - inputStream.Position;
                NDXBinaryReader.CopyStreamToStream(inputStream, oStream, ndx);
                length -= ndx + skipSize;
                inputStream.Position += skipSize;
                NDXBinaryReader.CopyStreamToStream(inputStream, oStream, length);
            }
        }
        #endregion

        #region open close

        public void OpenForRead()
        {
            Open(FileMode.Open, FileAccess.Read);
        }

        public void OpenForWrite()
        {
            if (_isReadonly)
            {
                throw new InvalidOperationException("File opened as readonly");
            }
            Open(FileMode.Open, FileAccess.ReadWrite);
        }

        public void OpenForCreate()
        {
            Open(FileMode.Create, FileAccess.ReadWrite);
        }

        private void Open(FileMode mode, FileAccess access)
        {
            Close();
            Open(new FileStream(_ndxFileName, mode, access));
        }

        public void Open(Stream stream)
        {
            _isReadonly = new FileInfo(_ndxFileName).IsReadOnly;
            _dataFileStream = stream;
            _dataFileReader = new NDXBinaryReader(_dataFileStream, this);
            if (_dataFileStream.CanWrite)
            {
                _dataFileWriter = new NDXBinaryWriter(_dataFileStream, this);
            }
            if (_dataFileStream.Length > 0)
            {
                _header.LoadHeader(_dataFileReader);
                if (!_header.IsValid)
                {
                    Close();
                    throw new Exception("Invalid NDX file: " + _ndxFileName);
                }
                LoadBuffers();
            }
        }

        public void Close()
        {
            if (_dataFileStream != null)
            {
                _dataFileStream.Close();
            }
            _dataFileStream = null;
            _dataFileReader = null;
            _dataFileWriter = null;
        }
        #endregion

        #region Update output file

        public void UpdateOutputFile(Dictionary<string, List<RebuildRecordStorage>> records)
        {
            try
            {
                OpenForWrite();
                int tableCount = _header.TableCount;
                foreach (KeyValuePair<string, List<RebuildRecordStorage>> kvp in records)
                {
                    string tableName = kvp.Key;
                    List<RebuildRecordStorage> recordList = kvp.Value;
                    if (tableName == NDXHeaderName)
                    {
                        foreach (RebuildRecordStorage rec in recordList)//each column
                        {
                            _header.UpdateHeaderValue(rec.ColName, rec.NewValue);
                        }
                        continue;
                    }
                    _dataFileStream.Position = _header.TableStartPosition;
                    for (int i = 0; i < tableCount; i++)
                    {
                        NDX_Table ndxTable = NDX_Table.Deserialize(_dataFileReader);
                        if (string.Compare(ndxTable.TableName, tableName, true) == 0)
                        {
                            foreach (RebuildRecordStorage rec in recordList)//each column
                            {
                                List<UpdateRecordTest> tests = rec.Tests;
                                string colName = rec.ColName;
                                object newValue = rec.NewValue;

                                int colPos = ndxTable.ColumnPos(colName);
                                bool changeNeeded = false;
                                NDX_Row row = new NDX_Row();
                                row.SetReader(_dataFileReader);
                                _dataFileStream.Position = ndxTable.RowDataStart;
                                object[] rowdata = new object[ndxTable.Columns.Length];
                                for (int j = 0; j < ndxTable.RowCount; j++)
                                {
                                    long rowStart = _dataFileStream.Position;
                                    row.LoadRowData(ndxTable.Columns, rowdata);
                                    changeNeeded = true;
                                    foreach (UpdateRecordTest test in tests)
                                    {
                                        int testColPos = ndxTable.ColumnPos(test.ColName);
                                        object rowValue = rowdata[testColPos];
                                        if (!rowValue.Equals(test.Value))
                                        {
                                            changeNeeded = false;
                                            break;
                                        }
                                    }
                                    if (!changeNeeded)
                                    {
                                        continue;
                                    }
                                    rowdata[colPos] = newValue;
                                    _dataFileStream.Position = rowStart;
                                    row.WriteRowData(_dataFileWriter, ndxTable.Columns, rowdata);
                                    if (_ndxDataSet != null)
                                    {
                                        _ndxDataSet.Tables[tableName].Rows[j][colPos] = newValue;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                SaveBuffers(false, string.Empty);
                _header.SaveHeader(_dataFileWriter, true);
            }
            finally
            {
                Close();
            }
        }
        #endregion

        #region build file

        private void BuildNdxFile(DMSDataSet dataSet, int sessionIndex, ManageLogData logManager, string origFileName, LogNotificationMessageCallback callback)
        {
            string logDataFile = Path.GetTempFileName();
            OpenForCreate();
            try
            {

                _header.CultureName = Thread.CurrentThread.CurrentCulture.Name;
                _header.OriginalFile = Path.GetFileName(origFileName);
                _header.SessionIndex = sessionIndex;
                _header.SaveHeader(_dataFileWriter, false);
                long origSize = 0;
                if (Path.GetExtension(origFileName) != NDXDatabaseExtension)
                {
                    ShowEvent(callback, LogNotificationType.ExtractMessage, origFileName, "Copying original data", 0);
                    ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Extracting file [{0}] - Copying original data", origFileName));
                    origSize = CompressOriginalFile(_dataFileStream, origFileName, callback);
                    _dataFileWriter.WriteInlineString(NDX_Header.EndOfOriginalFileSignature);
                }
                _header.LogDataStreamStartPosition = _dataFileStream.Position;
                // Save Logged Streams
                long LogStreamStart = _dataFileStream.Position;
                int LogStreamCount = 0;
                if (logManager != null)
                {
                    SaveLoggedStreamStorage(logManager, origFileName, callback);
                    AddLoggedDataTable(dataSet, logManager);
                    LogStreamCount = logManager.Storage.Count;
                }
                _header.LogStreamCount = LogStreamCount;
                _header.LogStreamStartPosition = LogStreamStart;
                long tableStart = _dataFileStream.Position;
                //create Table
                int totalTables = dataSet.Tables.Count;
                double ProgressPercentStep = 100.0;
                if (totalTables > 0)
                {
                    ProgressPercentStep = 100.0 / totalTables;
                }
                int j = 0;
                foreach (DMSDataTable table in dataSet.Tables)
                {
                    LoadAndSerializeTable(table); //reads and writes each table
                    _header.TableCount++;
                    int percentDone = (int)(j * ProgressPercentStep);
                    j++;
                    ShowEvent(callback, LogNotificationType.DownloadPercent, origFileName, "Loading table: " + table.TableName, percentDone);
                    ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Downloading file [{0}] - Loading table: {1}, progress = {2}", origFileName, table.TableName, percentDone));
                }
                _header.TableStartPosition = tableStart;

                _header.OriginalSize = origSize;
                _header.CreationDateUtc = DateTime.UtcNow;

                SaveBuffers(true, logDataFile);
                Close();
                string finalOuputName = Path.ChangeExtension(_ndxFileName, NDXDatabaseExtension);
                if (File.Exists(finalOuputName))
                {
                    File.Delete(finalOuputName);
                }
                File.Move(_ndxFileName, finalOuputName);
                _ndxFileName = finalOuputName;
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Failed to Build File '{0}': {1}.  Deleting file.", origFileName, ex.Message));
                Close();
                try
                {
                    File.Delete(_ndxFileName);
                }
                catch { }
                _ndxFileName = string.Empty;
                throw;
            }
            // Delete the log temp file
            try
            {
                File.Delete(logDataFile);
            }
            catch { }
            try
            {
                DMSFileSecurity.AddFileSecurityAllUsers(_ndxFileName);
            }
            catch { }

            _ndxDataSet = dataSet.Copy();
        }

        private static void AddLoggedDataTable(DMSDataSet dataSet, ManageLogData logManager)
        {
            Dictionary<int, LogDataStorage> logStorageDict = logManager.Storage;

            // create logged data table
            List<DMSDataColumn> colList = new List<DMSDataColumn>();
            colList.Add(new DMSDataColumn { ColumnName = "QS_LogMeasurementID", DataType = typeof(int) });
            colList.Add(new DMSDataColumn { ColumnName = "SampleCount", DataType = typeof(int) });
            colList.Add(new DMSDataColumn { ColumnName = "Scale", DataType = typeof(int) });
            colList.Add(new DMSDataColumn { ColumnName = "Digits", DataType = typeof(int) });
            colList.Add(new DMSDataColumn { ColumnName = "LogDataType", DataType = typeof(int) });
            colList.Add(new DMSDataColumn { ColumnName = "LogDataPosition", DataType = typeof(long) });
            DMSDataTable loggedDataTable = new DMSDataTable("tblLoggedData");
            foreach (DMSDataColumn dc in colList)
            {
                loggedDataTable.Columns.Add(dc);
            }

            object[] rowData = new object[colList.Count];
            foreach (KeyValuePair<int, LogDataStorage> kvp in logStorageDict)
            {
                LogDataStorage lds = kvp.Value;
                rowData[0] = kvp.Key;
                rowData[1] = lds.RecordCount;
                rowData[2] = lds.ScaleFactor;
                rowData[3] = lds.SignificantDigits;
                rowData[4] = (int)lds.LogDataType;
                rowData[5] = lds.FilePosition;
                loggedDataTable.Rows.Add(rowData);
            }
            dataSet.Tables.Add(loggedDataTable);
        }

        private void SaveLoggedStreamStorage(ManageLogData logManager, string origFileName, LogNotificationMessageCallback callback)
        {
            Dictionary<int, LogDataStorage> logStorageDict = logManager.Storage;
            int count = 1;
            int totalCount = logStorageDict.Count;
            foreach (KeyValuePair<int, LogDataStorage> kvp in logStorageDict)
            {
                int qsLogID = kvp.Key;
                LogDataStorage lds = kvp.Value;
                long startPos = _dataFileStream.Position;
                using (FileStream inStream = new FileStream(lds.TempFileName, FileMode.Open))
                {
                    string Title = string.Format("Copying log data stream {0} of {1}", count, totalCount);
                    LogDataHeader ldh = new LogDataHeader
                    {
                        RecordCount = lds.RecordCount,
                        ScaleFactorExponent = lds.ScaleFactor,
                        SignificantDigits = lds.SignificantDigits,
                        LogDataType = lds.LogDataType,
                        StartTick = logManager.GetStart(qsLogID)
                    };
                    ldh.SaveHeader(_dataFileWriter);
                    //tick list
                    RLEList tickList = logManager.GetTicks(qsLogID);
                    _dataFileWriter.Write(tickList.Count);
                    for (int i = 0; i < tickList.Count; i++)
                    {
                        RLEEntry rle = tickList[i];
                        rle.WriteEntry(_dataFileWriter);
                    }
                    //flags
                    RLEList flagList = logManager.GetFlags(qsLogID);
                    _dataFileWriter.Write(flagList.Count);
                    for (int i = 0; i < flagList.Count; i++)
                    {
                        RLEEntry rle = flagList[i];
                        rle.WriteEntry(_dataFileWriter);
                    }
                    CopyStream(inStream, _dataFileStream, origFileName, Title, callback);
                }
                lds.FilePosition = startPos;
                count++;
            }

        }

        private static void CopyStream(Stream inputStream, Stream outputStream, string originalFile, string title, LogNotificationMessageCallback callback)// show progress
        {
            long bufferSize = 4096;
            byte[] buffer = new byte[bufferSize];
            inputStream.Seek(0, SeekOrigin.Begin);  //seek to Start
            long length = inputStream.Length;
            double origLength = length;
            double PercentStep = 100.0;
            if (length > 0)
            {
                PercentStep = 100.0 / length;
            }
            while (length > 0)
            {
                int count = (int)Math.Min(length, bufferSize);
                count = inputStream.Read(buffer, 0, count);
                if (count <= 0)
                    break; // reached end of data
                outputStream.Write(buffer, 0, count);
                int percentDone = (int)((origLength - length) * PercentStep);
                ShowEvent(callback, LogNotificationType.DownloadPercent, originalFile, title, percentDone);
                ExTrace.WriteLineIf(trace.TraceSuperVerbose, string.Format("Downloading file [{0}] - Copying stream, title = {1}, progress = {2}",
                        originalFile, title, percentDone));

                length -= count;
            }
        }

        private NDX_Table LoadAndSerializeTable(DMSDataTable table)
        {
            string tableName = table.TableName;
            NDX_Table ndxTable = new NDX_Table();
            ndxTable.TableName = tableName;
            ndxTable.SetColumns(table.Columns);
            long tableStart = _dataFileStream.Position;
            ndxTable.Serialize(_dataFileWriter);	// write a blank header and need RowDataStart
            ndxTable.RowDataStart = _dataFileStream.Position;
            // write the rows
            NDX_Row row = new NDX_Row();
            foreach (DMSDataRow dmsrow in table.Rows)
            {
                object[] items = dmsrow.ItemArray;
                row.WriteRowData(_dataFileWriter, ndxTable.Columns, items);
            }
            ndxTable.RowCount = table.Rows.Count;
            ndxTable.TableEnd = _dataFileStream.Position;
            // skip back and write the table header
            _dataFileStream.Position = tableStart;
            ndxTable.Serialize(_dataFileWriter);
            _dataFileStream.Position = ndxTable.TableEnd;
            return ndxTable;
        }

        public void SaveTemplateToFile()
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(_template);
            List<byte> templateBytes = new List<byte>();
            templateBytes.AddRange(BitConverter.GetBytes(dataBytes.Length));
            templateBytes.AddRange(dataBytes);
            byte[] compressedBytes = Compressor.Compress(templateBytes.ToArray());
            _dataFileWriter.Write(compressedBytes.Length);
            _dataFileWriter.Write(compressedBytes, 0, compressedBytes.Length);
        }

        private static void ShowEvent(LogNotificationMessageCallback callback, LogNotificationType eventType,
            string fileName, string message, int percent)
        {
            if (callback != null)
            {
                try
                {
                    callback(eventType, fileName, message, percent);
                }
                catch { }
            }
        }

        #endregion

        #region misc internal
        private void SaveBuffers(bool savePositions, string attachmentFilename)
        {
            // attachment data table
            if (savePositions)
            {
                _header.AttachmentTablePosition = _dataFileStream.Position;
            }
            else
            {
                _dataFileStream.Position = _header.AttachmentTablePosition;
            }
            if (!string.IsNullOrEmpty(attachmentFilename))
            {
                byte[] bytes = GetAttachmentTableBytes();
                _dataFileWriter.Write(bytes, 0, bytes.Length);
                _header.AttachmentStartPosition = _dataFileStream.Position;
                long pointer = _header.AttachmentStartPosition;
                foreach (AttachmentStorage attach in _attachmentList)
                {
                    attach.FilePosition = pointer;
                    pointer += attach.Size;
                }
                NDXBinaryReader.CopyFileToStream(attachmentFilename, _dataFileStream);
            }
            else
            {
                _dataFileStream.Position = _header.StringStartPosition;
            }
            _header.StringEntryCount = StringCount;
            _header.StringStartPosition = _dataFileStream.Position;
            byte[] theSize = GetStringTableBytes();
            theSize = Compressor.Compress(theSize);
            _dataFileWriter.Write(theSize.Length);
            _dataFileWriter.Write(theSize, 0, theSize.Length);
            // Template
            _header.TemplateStartPosition = _dataFileStream.Position;
            SaveTemplateToFile();
            {
                long pos = _dataFileStream.Position;
                _dataFileStream.SetLength(pos); //set end of the stream
                _header.SaveHeader(_dataFileWriter, true);
            }
        }

        private static long CompressOriginalFile(Stream outputStream, string fileName, LogNotificationMessageCallback callback)
        {
            long origSize = 0;
            using (Stream inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                origSize = inStream.Length;
                Compressor.WriteCompressedFile(inStream, outputStream, fileName, MIREVEXLocalizer.TranslateString("Compressing original file"), callback);
            }
            return origSize;
        }

        private void LoadBuffers()
        {
            _attachmentList = LoadAttachmentTables();
            _dataFileStream.Position = _header.StringStartPosition;
            int count = _dataFileReader.ReadInt32();
            byte[] buffer = _dataFileReader.ReadBytes(count);
            buffer = Compressor.Decompress(buffer);
            LoadStringTables(buffer);
            _dataFileStream.Position = _header.TemplateStartPosition;
            count = _dataFileReader.ReadInt32();
            buffer = _dataFileReader.ReadBytes(count);
            buffer = Compressor.Decompress(buffer);
            //retrieve the template
            int pos = 0;
            int length = BitConverter.ToInt32(buffer, pos);
            pos += Marshal.SizeOf(typeof(int));
            _template = Encoding.UTF8.GetString(buffer, pos, length);
        }

        internal void ClearLists()
        {
            _stringList.Clear();
            _attachmentList.Clear();
        }

        internal void LoadStringTables(byte[] buffer)
        {
            _stringList.Clear();
            int bufSize = buffer.Length;
            int pos = 0;
            int sizeOfInt = Marshal.SizeOf(typeof(int));
            while (pos + sizeOfInt < bufSize)
            {
                int strlen = BitConverter.ToInt32(buffer, pos);
                pos += sizeOfInt;
                if (pos + strlen <= bufSize)
                {
                    string s = Encoding.UTF8.GetString(buffer, pos, strlen);
                    _stringList.Add(s);
                }
                pos += strlen;
            }
        }

        internal byte[] GetStringTableBytes()
        {
            List<byte> retList = new List<byte>();
            foreach (string str in _stringList)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                retList.AddRange(BitConverter.GetBytes(bytes.Length));
                retList.AddRange(bytes);
            }
            return retList.ToArray();
        }

        internal void WriteString(string text)
        {
            int stringPos = AddString(text);
            _dataFileWriter.Write(stringPos);
        }

        internal int AddString(string text)
        {
            int ret = _stringList.Count;
            _stringList.Add(text);
            return ret;
        }

        internal string LoadString(int index)
        {
            string ret = string.Empty;
            if (index >= 0 && index < _stringList.Count)
            {
                ret = _stringList[index];
            }
            return ret;
        }



        #endregion

        static readonly ExTraceSwitch trace = new ExTraceSwitch("AllelinDbTraceSwitch", "MIREVEX.BaseDAL.NDX_DataReader Traces.");
    }
}
