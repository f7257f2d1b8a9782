/*
 * Collapses a run of samples into one point holding the smallest value, the last timestamp and the
 * OR of all flags. Accumlate reports true once samplesPerPoint samples are in. The count is not
 * reset automatically, so the caller reads GetValue and then calls Clear.
 */
using System;
using System.Linq;

using MIREVEX.BaseDAL.Enumerations;


namespace MIREVEX.BaseDAL.DataCombiners
{
	public class MinDataCombiner: IDataCombiner
	{
        private int _pointsStored = 0;
		private int _samplesPerPoint = 1;
		private SampledLogData _min = new SampledLogData();

		public MinDataCombiner(int samplesPerPoint)
		{
			_samplesPerPoint = samplesPerPoint;
			Clear();
		}

		#region methods

		public int SignificantDigits
		{
			// Always 0; assignments are ignored.
			get{return 0;}
			set { }
		}

        public int SamplesPerPoint
        {
            get { return _samplesPerPoint; }
        }

		public void Clear()
		{
			// Starting from Double.MaxValue lets the first sample always become the minimum.
			_min.Clear(Double.MaxValue);
			_pointsStored = 0;
		}

		public bool Accumlate(double value, double timeStamp, DataLoggingFlags flag)
		{
			_min.Value = Math.Min(_min.Value, value);
			_min.TimeStamp = timeStamp;
			_min.Flag |=  flag;
			_pointsStored++;
			return _pointsStored >= _samplesPerPoint;
		}

		public SampledLogData GetValue()
		{
			return _min;
		}
		#endregion
	}
}
