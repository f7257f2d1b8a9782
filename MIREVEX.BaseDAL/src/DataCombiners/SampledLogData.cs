/*
 * Holds one logged sample: a value, a timestamp and DataLoggingFlags. The parameterless
 * constructor sets Value to NaN, while Clear sets a value given by the caller.
 */
using System;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseDAL.DataCombiners
{
  public class SampledLogData
  {
    public double              Value;
    public double              TimeStamp;
    public DataLoggingFlags    Flag;

    public SampledLogData()
    {
      Value      = Double.NaN;
      TimeStamp  = 0;
      Flag       = DataLoggingFlags.DLF_DATA_NONE;
    }

    public SampledLogData(double timespan, double value)
    {
      Value     = value;
      TimeStamp = timespan;
      Flag      = DataLoggingFlags.DLF_DATA_NONE;
    }

    public SampledLogData(double timespan, double value, DataLoggingFlags flag)
    {
      Value     = value;
      TimeStamp = timespan;
      Flag      = flag;
    }
    
    public void Clear(double value)
    {
      Value     = value;
      TimeStamp = 0;
      Flag      = DataLoggingFlags.DLF_DATA_NONE;
    }

    public override string ToString()
    {
      long ticks = 0;
      // TimeStamp is scaled by 10^10 into DateTime ticks, so 0.5 gives 5,000,000,000 ticks; a NaN
      // timestamp shows as tick 0.
      if(double.IsNaN(TimeStamp) == false)
        ticks = (long)Math.Round(TimeStamp * 10000000000, 3);

      DateTime time = new DateTime(ticks);
      return string.Format("{0} -> {1} : {2})", time, Value, Flag);
    }
  }
}
