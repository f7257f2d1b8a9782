/*
 * Averages a run of samples into one point. Accumlate adds each value to a running sum, keeps the
 * last timestamp, ORs the flags together, and returns true once SamplesPerPoint samples are in;
 * GetValue then divides and rounds. Accumlate never resets the sum, so Clear must run before the
 * next point starts.
 */
using System;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseDAL.DataCombiners
{
  public class AveragingDataCombiner : IDataCombiner
  {
    int _pointsStored;
    int _samplesPerPoint = 1;
    int _significantDigits = 1;
    SampledLogData _average = new SampledLogData();

    public AveragingDataCombiner(int samplesPerPoint)
    {
      _samplesPerPoint = samplesPerPoint;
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
      // Starts the sum at 0 rather than the NaN a new SampledLogData holds, which would turn every
      // sum into NaN.
      _average.Clear(0);
      _pointsStored = 0;
    }

    public bool Accumlate(double value, double timeStamp, DataLoggingFlags flag)
    {
      _average.Value      += value;
      _average.TimeStamp   = timeStamp;
      _average.Flag       |= flag;
      _pointsStored++;

      // With SamplesPerPoint 3 and values 1, 2 and 4, the third call returns true and GetValue
      // gives 7 / 3 rounded to one digit, which is 2.3.
      return _pointsStored >= _samplesPerPoint;
    }

    public SampledLogData GetValue()
    {
      // With zero or one sample, the stored instance itself is returned unrounded, so later
      // Accumlate or Clear calls change what the caller holds.
      if( _pointsStored <= 1)
        return _average;

      SampledLogData retVal = new SampledLogData
      {
        Value     = Math.Round(_average.Value / _pointsStored, _significantDigits),
        TimeStamp = _average.TimeStamp,
        Flag      = _average.Flag
      };

      return retVal;
    }
  }
}
