/*
 * Combines a run of samples through an Accumulator set up with a floor of 0 and the exchange rate
 * passed to the constructor. Accumlate hands each value to it, keeps the latest value and
 * timestamp and the OR of all flags, and returns true once SamplesPerPoint samples are in.
 * GetValue tells the Accumulator how many points it saw and returns its Average rounded to
 * SignificantDigits.
 */
using System;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseDAL.DataCombiners
{
  public class IntegratingDataCombiner : IDataCombiner
  {
    int             _pointsStored;
    int             _exchangeRate         = 3;
    int             _samplesPerPoint      = 1;
    int             _significantDigits    = 1;

    SampledLogData  _storage              = new SampledLogData();
    Accumulator     _accumulator          = new Accumulator();

    public IntegratingDataCombiner(int samplesPerPoint, int exchangeRate)
    {
      _samplesPerPoint = samplesPerPoint;
      _exchangeRate    = exchangeRate;
      Clear();
    }

    public int SignificantDigits
    {
      get { return _significantDigits;}
      set {_significantDigits = value;}
    }

    public int SamplesPerPoint
    {
      get { return _samplesPerPoint;}
    }

    public void Clear()
    {
      _pointsStored                 = 0;
      _storage.Clear(0);
      // A new Accumulator drops the earlier samples, so its floor and exchange rate have to be set
      // again each time.
      _accumulator = new Accumulator();
      _accumulator.Floor = 0;
      _accumulator.ExchangeRate     = _exchangeRate;
    }

    public bool Accumlate(double value, double timeStamp, DataLoggingFlags flag)
    {
      _accumulator.AddDataPoint(value);

      // Only the latest raw value is kept; it is what GetValue returns when at most one sample has
      // arrived.
      _storage.Value    = value;
      _storage.TimeStamp= timeStamp;
      _storage.Flag    |= flag;

      _pointsStored++;

      return _pointsStored >= _samplesPerPoint;
    }

    public SampledLogData GetValue()
    {
      if( _pointsStored <= 1)
        return _storage;

      // RunCount is set just before Average is read.
      _accumulator.RunCount = _pointsStored;

      SampledLogData retVal = new SampledLogData
      {
        Value     = Math.Round(_accumulator.Average, _significantDigits),
        TimeStamp = _storage.TimeStamp,
        Flag      = _storage.Flag
      };

      return retVal;
    }
  }
}
