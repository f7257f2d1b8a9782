/*
 * Folds successive spectral readings into one data point. Accumlate adds a sample and reports when
 * SamplesPerPoint samples are in, GetValue returns the combined result, and Clear starts a new
 * point. The averaging combiner takes the arithmetic mean of the values. The integrating combiner
 * feeds them to an Accumulator with floor 0 and the given exchange rate. Both keep only the latest
 * sample's timestamp, tick count and filter.
 */
using System;

namespace MIREVEX.SoundProModule
{
    public class SpectralAveragingDataCombiner : ISpectralDataCombiner
    {
        int _pointsStored = 0;
        int _samplesPerPoint = 1;
        SpectralResults _average = new SpectralResults();

        public SpectralAveragingDataCombiner(int samplesPerPoint) 
        {
            this._samplesPerPoint = samplesPerPoint;
            this.Clear();
        }

        public int SamplesPerPoint {get{return _samplesPerPoint;}}
        public void Clear()
        {
            this._average = new SpectralResults();
            this._pointsStored = 0;
        }
        public bool Accumlate(DateTime timestamp, double value, int tickCount, BaseDAL.Enumerations.FilterIDs filterID)
        {
            this._average.Timestamp = timestamp;
            this._average.TickCount = tickCount;
            this._average.LogValue += value;
            this._average.FilterID = filterID;
            this._pointsStored++;
            // Returns true from the samplesPerPoint-th call onward; with 3, the third call returns
            // true. Samples keep accumulating until Clear is called.
            return (this._pointsStored >= this._samplesPerPoint);
        }

        public SpectralResults GetValue()
        {
            // With 0 or 1 points this returns the stored object itself. Otherwise it returns a
            // copy with the mean, so 60 and 66 give 126 / 2 = 63.
            return (this._pointsStored<=1) ? 
                this._average :
                new SpectralResults(this._average) { LogValue = this._average.LogValue / this._pointsStored };
        }
    }

    public class SpectralIntegratingDataCombiner : ISpectralDataCombiner
    {
        int _pointsStored = 0;
        int _exchangeRate = 3;
        int _samplesPerPoint = 1;
        SpectralResults _storage = new SpectralResults();
        BaseDAL.Accumulator _logAccumulator = new BaseDAL.Accumulator();

        public SpectralIntegratingDataCombiner(int samplesPerPoint, int exchangeRate)
        {
            this._samplesPerPoint = samplesPerPoint;
            this._exchangeRate = exchangeRate;
            this.Clear();
        }

        public int SamplesPerPoint
        {
            get { return _samplesPerPoint; }
        }

        public void Clear()
        {
            this._pointsStored = 0;
            this._storage = new SpectralResults();
            this._logAccumulator = new BaseDAL.Accumulator();
            this._logAccumulator.Floor = 0;
            this._logAccumulator.ExchangeRate = this._exchangeRate;
        }

        public bool Accumlate(DateTime timestamp, double value, int tickCount, BaseDAL.Enumerations.FilterIDs filterID)
        {
            this._storage.Timestamp = timestamp;
            this._storage.TickCount = tickCount;
            this._storage.FilterID = filterID;

            this._logAccumulator.AddDataPoint(value);
            // LogValue keeps only the newest raw value, which GetValue returns unchanged when a
            // single point is stored.
            this._storage.LogValue = value;
            this._pointsStored++;
            return (this._pointsStored >= this._samplesPerPoint);
        }

        public SpectralResults GetValue()
        {
            if (_pointsStored <= 1)
                return this._storage;

            // RunCount is set to the stored point count before Average is read.
            this._logAccumulator.RunCount = this._pointsStored;
            return new SpectralResults(this._storage) { LogValue = this._logAccumulator.Average };
        }
    }
}
