/*
 * Keeps log samples in a temporary file together with the metadata describing them: record count,
 * scale factor, significant digits, run-length lists of flags and ticks, the stored data type and
 * the start tick. MakeFreshAndOpenForWrite resets that metadata and creates a new temp file opened
 * only for writing. OpenForRead and OpenForReadAndWrite later reopen the same file by name, and
 * Close or FinishUp releases it. The Write overloads do nothing when no writer is open, while the
 * Read methods need a reader and throw NullReferenceException without one.
 */
using System;
using System.IO;
using MIREVEX.BaseDAL;

namespace MIREVEX.BaseDAL
{
  public class LogDataStorage
  {
    public const int DefaultScaleFactor = 1;
    public const int DefaultSignificantDigits = 1;

    public string        TempFileName        = String.Empty;
    public long          FilePosition        = 0;
    public int           RecordCount         = 0;
    public int           ScaleFactor         = DefaultScaleFactor;
    public int           SignificantDigits   = DefaultSignificantDigits;
    public RLEList       Flags               = new RLEList();
    public RLEList       Ticks               = new RLEList();
    public LoggingDataType LogDataType         = LoggingDataType.INT16;
    public int           StartTicks          = 0;

    public long Position
    {
      get
      {
        // A value of -1 means no stream is open.
        long retVal = -1;
        if(_stream != null)
          retVal = _stream.Position;

        return retVal;
      }

      set
      {
        // Setting the position is ignored while closed, and the seek is skipped when the stream is
        // already there.
        if(_stream != null && _stream.Position != value)
          _stream.Position = value;
      }
    }

    private FileStream   _stream;
    private BinaryWriter _writer;
    private BinaryReader _reader;

    #region Public Methods

    public void MakeFreshAndOpenForWrite()
    {
      RecordCount       = 0;
      ScaleFactor       = DefaultScaleFactor;
      SignificantDigits = DefaultSignificantDigits;
      StartTicks        = 0;
      LogDataType       = LoggingDataType.INT16;
      Flags.Clear();
      Ticks.Clear();

      // Closing first releases the previous stream before TempFileName is replaced; each call gets
      // a new temp file name.
      Close();
      TempFileName = Path.GetTempFileName();
      // FileMode.Create truncates the empty file that GetTempFileName made.
      _stream      = new FileStream(TempFileName, FileMode.Create);

      _writer      = new BinaryWriter(_stream);
    }

    public void FinishUp()
    {
      if (_stream != null)
        _stream.Close();

      _stream = null;
      _reader = null;
      _writer = null;
    }

    public void OpenForRead()
    {
      Close();
      _stream = new FileStream(TempFileName, FileMode.Open, FileAccess.Read);
      _reader = new BinaryReader(_stream);
    }

    public void OpenForReadAndWrite()
    {
      Close();
      // The reader and writer share one stream and therefore one position: reading a value moves
      // the point where the next write lands.
      _stream = new FileStream(TempFileName, FileMode.Open, FileAccess.ReadWrite);
      _reader = new BinaryReader(_stream);
      _writer = new BinaryWriter(_stream);
    }

    public void Close()
    {
      if(_stream != null)
        _stream.Close();

      _stream = null;
      _reader = null;
      _writer = null;
    }

    public void Write(byte[] buffer)
    {
      if (_writer != null)
        _writer.Write(buffer);
    }

    public void Write(Int16 val)
    {
      if (_writer != null)
        _writer.Write(val);
    }

    public void Write(UInt32 val)
    {
      if (_writer != null)
        _writer.Write(val);
    }

    public void Write(Int32 val)
    {
      if (_writer != null)
        _writer.Write(val);
    }

    public UInt32 ReadUInt32()
    {
      return _reader.ReadUInt32();
    }

    public Int32 ReadInt32()
    {
      return _reader.ReadInt32();
    }

    public Int16 ReadInt16()
    {
      return _reader.ReadInt16();
    }

    public byte[] ReadBytes(int count)
    {
      return _reader.ReadBytes(count);
    }
    #endregion Public Methods
  }
}
