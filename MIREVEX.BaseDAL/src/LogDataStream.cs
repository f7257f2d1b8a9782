/*
 * Gives paged, cached read access to a block of log samples stored in a file at a given offset,
 * and lets single samples be edited in place. Open loads the header through LogDataHeader, which
 * returns where the sample data starts. ReadLogRecord then loads 1000 records per page and keeps
 * at most three pages. The edit methods close the stream and reopen it for read and write, seek to
 * each sample and write it. Whether or not they succeed, they close again, clear the cache and
 * reopen read-only if the stream was open before. The shared Empty instance ignores Open and
 * Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MIREVEX.CommonClasses;

namespace MIREVEX.BaseDAL
{
  /// <summary>
  /// Holds a timestamp and a raw value as untyped objects, alongside the text shown for them.
  /// </summary>
  public class LogValue
  {
    public object Timestamp
    {
      get; set;
    }

    public object RawValue
    {
      get; set;
    }

    public string DisplayedValue
    {
      get; set;
    }
  }

  public class LogDataStream : IDisposable
  {
    #region Public Methods

    /// <summary>
    /// Each entry's Key is a sample index and its Value the new stored value. For Int16 data,
    /// values outside -32768..32767 throw OverflowException. The exception is logged and rethrown,
    /// and entries already written stay in the file.
    /// </summary>
    public void UpdateLogData(List<KeyValuePair<int, int>> entry)
    {
      // Captured before Close so that the finally block can restore the open state.
      bool isOpen = _logReader != null;
      try
      {
        Close();
        OpenFileStream(FileAccess.ReadWrite);
  
        BinaryWriter logWriter = new BinaryWriter(_fileStream);
        _fileStream.Position = _streamStart;

        foreach (var kvp in entry)
        {
          int sampleIndex  = kvp.Key;
          int replaceValue = kvp.Value;

          long newPos = _streamStart + sampleIndex * _header.SizeofLogData;
          if (newPos != _fileStream.Position)
            _fileStream.Position = newPos;

          if(_header.LogDataType == LoggingDataType.INT32)
          {
            // Reading moves past the original value, so the write lands on the edited value that
            // follows it, in the order ReadRecord reads the two.
            _logReader.ReadInt32();
            Int32 logValue = Convert.ToInt32(replaceValue);

            logWriter.Write(logValue);
          }
          else
          {
            _logReader.ReadInt16();
            Int16 logValue = Convert.ToInt16(replaceValue);
            logWriter.Write(logValue);
          }
        }
      }
      catch(Exception e)
      {
        Console.WriteLine("Failed to update log data: " + e.Message);
        throw e;
      }
      finally
      {
        Close();
        _cache.Clear();
        if(isOpen)
          Open();
      }
    }

    private delegate void ManageLogDataDelegate(BinaryWriter logWriter, int currentIndex);

    /// <summary>
    /// Walks RecordCount points from startPoint. Invalid points are not stored as samples and do
    /// not advance sampleIndex, and only selected points are handed to del. With points valid,
    /// invalid, then valid and selected, the third point is sample 1 and is written at _streamStart
    /// + 1 * SizeofLogData. points must hold at least startPoint + RecordCount entries.
    /// </summary>
    private void ManageLogData(IndexedPoint[] points, int startPoint, ManageLogDataDelegate del)
    {
      bool isOpen = _logReader != null;
      try
      {
        Close();
        OpenFileStream(FileAccess.ReadWrite);

        BinaryWriter logWriter = new BinaryWriter(_fileStream);
        _fileStream.Position = _streamStart;
        
        int sampleIndex = -1;
        for(int ndx = 0; ndx < _header.RecordCount; ++ndx)
        {
          int pointIndex = startPoint + ndx;

          if(points[pointIndex].IsValid == false)
            continue;

          ++sampleIndex;
          if(points[pointIndex].IsSelected == false)
            continue;

          long newPos = _streamStart + sampleIndex * _header.SizeofLogData;
          if(newPos != _fileStream.Position)
            _fileStream.Position = newPos;

          del.Invoke(logWriter, pointIndex);
        }
      }
      catch(Exception ex)
      {
        Console.WriteLine("Failed to reset: " + ex.Message);
        throw;
      }
      finally
      {
        Close();
        _cache.Clear();
        if(isOpen) Open();
      }
    }

    public void ResetLogData(IndexedPoint[] points, int startPoint)
    {
      // Reads the original value and sets the point's OrigY to it divided by ScaleFactor (125 with
      // a factor of 10 gives 12.5). It then writes that value over the edited value, undoing the
      // edit.
      this.ManageLogData(points, startPoint, (logWriter, currentIndex) =>
        {
          if(_header.LogDataType == LoggingDataType.INT32)
          {
            Int32 logValue = _logReader.ReadInt32();
            points[currentIndex].OrigY = Convert.ToDouble(logValue) / _header.ScaleFactor;

            logWriter.Write(logValue);
          }
          else
          {
            Int16 logValue = _logReader.ReadInt16();
            points[currentIndex].OrigY = Convert.ToDouble(logValue) / _header.ScaleFactor;

            logWriter.Write(logValue);
          }
      });
    }

    public void UpdateLogData(IndexedPoint[] points, int startPoint)
    {
      this.ManageLogData(points, startPoint, (logWriter, currentIndex) =>
      {
        if (_header.LogDataType == LoggingDataType.INT32)
        {
          // As in the list overload, the read skips the original so the write replaces only the
          // edited value.
          _logReader.ReadInt32();
          // Convert.ToInt32 rounds halves to even: Y 1.25 with ScaleFactor 2 gives 2.5, which is
          // stored as 2. Results outside the type's range throw OverflowException.
          Int32 logValue = Convert.ToInt32(points[currentIndex].Y * _header.ScaleFactor);

          logWriter.Write(logValue);
        }
        else
        {
          _logReader.ReadInt16();
          Int16 logValue = Convert.ToInt16(points[currentIndex].Y * _header.ScaleFactor);
          logWriter.Write(logValue);
        }
      });
    }

    public override string ToString()
    {
      return _header.RecordCount.ToString();
    }

    /// <summary>
    /// IsEmpty compares against this shared instance by reference.
    /// </summary>
    public static LogDataStream Empty = new LogDataStream();

    #endregion Public Methods

    #region Private Data Members

    private string _filename = String.Empty;
    private LogDataHeader _header = new LogDataHeader();
    private long _startPosition;
    private long _streamStart;

    private FileStream     _fileStream;
    private BinaryReader   _logReader;

    private const int PAGE_SIZE = 1000;
    private const int PAGES_IN_CACHE = 3;
    private Dictionary<int, LogDataRecord[]> _cache = new Dictionary<int, LogDataRecord[]>();

    #endregion Private Data Members

    #region Public Properties

    public LogDataStream()
    {
      _header.RecordCount = 0;
    }

    /// <summary>
    /// Only stores the location; nothing is read until Open.
    /// </summary>
    public LogDataStream(string fileName, long startPosition, int sampleCount)
    {
      _filename           = fileName;
      _startPosition      = startPosition;
      _header.RecordCount = sampleCount;
    }

    public bool IsEmpty
    {
      get{ return this == Empty;}
    }

    public bool IsOpen
    {
      get
      {
        return _logReader != null;
      }
    }

    public int RecordCount
    {
      get
      {
        return _header.RecordCount;
      }
    }

    public int StartTick
    {
      get
      {
        return _header.StartTick;
      }
    }

    public double ScaleFactor
    {
      get
      {
        return _header.ScaleFactor;
      }
    }

    public int SignificantDigits
    {
      get
      {
        return _header.SignificantDigits;
      }
    }

    public LoggingDataType LogDataType
    {
      get
      {
        return _header.LogDataType;
      }
    }

    public RLEList Ticks
    {
      get
      {
        // Hands out the result of Copy() rather than the header's list, which ReadRecord steps
        // through.
        return _header.Ticks.Copy();
      }
    }
    #endregion Public Properties

    public void Open()
    {
      if (this != Empty)
      {
        // Open is read-only; the edit methods reopen with write access themselves.
        FileAccess access = FileAccess.Read;
        OpenFileStream(access);
      }
    }

    public void Close()
    {
      if(this != Empty)
        CloseLogStream();
    }

    /// <summary>
    /// Record 2345 falls on page 2 at offset 345. On a miss, the whole page is read starting at
    /// _streamStart + 2000 * SizeofLogData, and the previous stream position is restored
    /// afterwards. The stream must be open.
    /// </summary>
    public LogDataRecord ReadLogRecord(int record)
    {
      int page  = record / PAGE_SIZE;
      int recInPage = record % PAGE_SIZE;

      if(!_cache.ContainsKey(page))
      {
        CleanOutCache(page);
        long pos = _fileStream.Position;
        int pageStart = page * PAGE_SIZE;

        _fileStream.Position = _streamStart + pageStart * _header.SizeofLogData;
        int recTillEnd = PAGE_SIZE;

        // The last page is shorter: with RecordCount 2500, page 2 holds 500 records.
        if(pageStart + recTillEnd > _header.RecordCount )
          recTillEnd = _header.RecordCount - pageStart;

        LogDataRecord[] data = new LogDataRecord[recTillEnd];

        for(int ndx = 0; ndx < recTillEnd; ndx++)
        {
          LogDataRecord rec = ReadRecord(pageStart + ndx, _header.LogDataType);
          data[ndx] = rec;
        }

        _cache[page] = data;
        _fileStream.Position = pos;
      }

      return _cache[page][recInPage];
    }

    private LogDataRecord ReadRecord(int index, LoggingDataType logDataType)
    {
      LogDataRecord rec = new LogDataRecord();

      // The tick and flag come from successive NextSum and NextValue calls on the header's lists,
      // not from index, so they follow the order in which records are loaded.
      rec.TickCount = _header.Ticks.NextSum();
      rec.Flags = _header.Flags.NextValue();

      if (logDataType == LoggingDataType.INT32)
      {
        rec.LogValue       = _logReader.ReadInt32();
        rec.EditedLogValue = _logReader.ReadInt32();
      }
      else
      {
        rec.LogValue       = _logReader.ReadInt16();
        rec.EditedLogValue = _logReader.ReadInt16();
      }

      return rec;
    }

    #region Private Methods

    /// <summary>
    /// When three pages are cached, drops the one whose page number is farthest from the page being
    /// loaded. With pages 0, 1 and 5 cached and page 3 requested, the distances are 3, 2 and 2, so
    /// page 0 goes. On a tie, the first key found is kept as the one to drop.
    /// </summary>
    private void CleanOutCache(int page)
    {
      if(_cache.Count >= PAGES_IN_CACHE)
      {
        int farthestPage  = 0;
        // Starting at MinValue lets the first key always win the first comparison.
        int farthestRange = Int32.MinValue;

        foreach(int p in _cache.Keys)
        {
          int range = Math.Abs(p - page);
          if(range > farthestRange)
          {
            farthestRange  = range;
            farthestPage   = p;
          }
        }

        _cache.Remove(farthestPage);
      }
    }

    private void OpenFileStream(FileAccess access)
    {
      _fileStream = new FileStream(_filename, FileMode.Open, access);
      _logReader = new BinaryReader(_fileStream);
      // The header is reloaded on every open, and its return value is where the samples begin.
      _streamStart = _header.LoadLogDataHeaderInfo(_logReader, _startPosition);
    }

    private void CloseLogStream()
    {
      // Cached pages are dropped on close. IsOpen turns false because it checks _logReader, while
      // _fileStream still refers to the closed stream.
      _cache.Clear();
      if (_fileStream != null)
      {
        _logReader = null;
        _fileStream.Close();
      }

      _logReader = null;
    }

    void IDisposable.Dispose()
    {
      Close();
    }
    #endregion Private Methods

  }

}
