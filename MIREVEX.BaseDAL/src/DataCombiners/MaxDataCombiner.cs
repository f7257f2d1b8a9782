/*
 * Collapses a run of samples into one point that holds the largest value seen, the timestamp of
 * the last sample and the OR of all flags. Accumlate returns true once samplesPerPoint samples
 * have been taken. It keeps counting after that, so the caller reads GetValue and then calls Clear
 * to start the next point.
 */
using System;
using System.Linq;
using MIREVEX.BaseDAL.Enumerations;


namespace MIREVEX.BaseDAL.DataCombiners
{
	public class MaxDataCombiner : IDataCombiner
	{
        private int _pointsStored = 0;
		private SampledLogData _max = new SampledLogData();
		private int _samplesPerPoint = 1;

		public MaxDataCombiner(int samplesPerPoint)
		{
			_samplesPerPoint = samplesPerPoint;
			Clear();
		}

		#region observers

		public int SignificantDigits
		{
			// Fixed at 0; the setter is ignored.
			get { return 0; }
			set { }
		}

        public int SamplesPerPoint
        {
            get { return _samplesPerPoint; }
        }

		public void Clear()
		{
			// Starting from Double.MinValue lets the first sample always become the maximum.
			_max.Clear(Double.MinValue);
			_pointsStored = 0;
		}

		public bool Accumlate(double value, double timeStamp, DataLoggingFlags flag)
		{
			_max.Value = Math.Max(value, _max.Value);
			_max.TimeStamp = timeStamp;
			_max.Flag |= flag;
            _pointsStored++;
			return _pointsStored >= _samplesPerPoint;
		}

		public SampledLogData GetValue()
		{
			return _max;
		}
		#endregion
	}
}
