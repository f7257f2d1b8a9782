/*
 * Keeps a decimal running sum of samples converted to powers of two, 2^((level − Floor) / exchange
 * rate). It turns that sum back into level-like figures with base-2 logarithms scaled by the
 * exchange rate. The sum comes from single points, a data series, a histogram of counts, or a
 * packed 12- or 16-byte little-endian bit field; ConvertAccumulatorToBytes and
 * AdjustAccumulatorByteOrder go the other way. The derived properties read the public fields
 * directly, so CountRate, RunCount, Floor and the criterion values must be set first. With the
 * constructor's zero CountRate and RunCount they give infinities or NaN.
 */
using System;


namespace MIREVEX.BaseDAL
{
    public class Accumulator
    {
        public enum Calculation
        {
            NONE = 0,
            LAVG,
            SEL,
            TWA,
            DOSE,
            DOSE8
        };

        public decimal AccumulatorValue;
        public double CountRate;
        public double CriterionLevel;
        public double CriterionTimeSeconds;
        public double Floor;
        public double ProjectedTimeSeconds;
        public double RunCount;
        public double PointCount;

        private const int ACC96_BYTE_SIZE = 12;
        private const int ACC128_BYTE_SIZE = 16;
        private double _exchangeRate;
        /// <summary>
        /// 8 × 3600 = 28800 seconds; used as the default criterion and projection time and as the
        /// fixed span for Dose8.
        /// </summary>
        private const double EightHourSeconds = 8 * 3600;

        public double ThresholdLevel;
        public bool ThresholdEnabled;

        #region Properties

        /// <summary>
        /// The getter rounds the stored rate, so 3.01 reads back as 3 and 6.02 as 6, matching the
        /// value that was set.
        /// </summary>
        public int ExchangeRate
        {
            get { return Convert.ToInt32(_exchangeRate); }
            set
            {
				// Override values 3 and 6 to use specific exchange rates
				if (value == 3)
					this._exchangeRate = 3.01;
				else if (value == 6)
					this._exchangeRate = 6.02;
				else
					this._exchangeRate = Convert.ToDouble(value);
            }
        }
        /// <summary>
        /// Computes Floor + rate × log2(sum / RunCount). Example: four AddDataPoint calls at Floor
        /// + 2·rate add 4 each, giving 16, and with RunCount 4 the result is Floor + 2·rate. It
        /// divides by RunCount, not PointCount, so the caller must set RunCount.
        /// </summary>
        public double Average
        {
            get
            {
                double val = Math.Log((double)AccumulatorValue, 2.0);
                double cnt = Math.Log(RunCount, 2.0);
                return Floor + _exchangeRate * (val - cnt);
            }
        }
        /// <summary>
        /// Computes Floor + rate × log2(sum / CountRate), which normalises the sum to one second of
        /// samples instead of one sample.
        /// </summary>
        public double SEL
        {
            get
            {
                double val = Math.Log((double)AccumulatorValue, 2.0);
                double rate = Math.Log(CountRate, 2.0);
                return Floor + _exchangeRate * (val - rate);
            }
        }
        /// <summary>
        /// Normalises by the criterion period in samples (CriterionTimeSeconds × CountRate). For
        /// example, a constant level L sampled once a second for 28800 s gives exactly L.
        /// </summary>
        public double TWA
        {
            get
            {
                double sel = Math.Log((double)AccumulatorValue, 2.0);

                double unmeasured = Math.Log(CriterionTimeSeconds, 2.0) + Math.Log(CountRate, 2.0);
                return Floor + _exchangeRate * (sel - unmeasured);
            }
        }
        /// <summary>
        /// Adds rate × log2(projected / criterion time) to Average; with both at their 28800 s
        /// defaults the term is 0.
        /// </summary>
        public double ProjectedTWA
        {
            get
            {
                double filler = Math.Log(ProjectedTimeSeconds / CriterionTimeSeconds, 2.0);
                return filler * _exchangeRate + Average;
            }
        }
        /// <summary>
        /// Returns a percentage. A constant level equal to CriterionLevel held for
        /// CriterionTimeSeconds fills the sum with CriterionTimeSeconds × CountRate ×
        /// 2^((CriterionLevel − Floor) / rate), which gives exactly 100.
        /// </summary>
        public double Dose
        {
            get
            {
                double critDbLevel = (CriterionLevel - Floor) / _exchangeRate;
                double dose = (double)AccumulatorValue / (CriterionTimeSeconds / 100.0 * CountRate * Math.Pow(2.0, critDbLevel));
                return dose;
            }
        }

        /// <summary>
        /// Scales Dose linearly from the measured run time (RunCount / CountRate) to
        /// ProjectedTimeSeconds; for example, 25 over 2 h projected to 8 h gives 100.
        /// </summary>
        public double ProjectedDose
        {
            get
            {
                double runTimeSeconds = RunCount / CountRate;
                return ProjectedTimeSeconds * Dose / runTimeSeconds;
            }
        }

        /// <summary>
        /// Same scaling as ProjectedDose, but to a fixed 28800 s.
        /// </summary>
        public double Dose8
        {
            get
            {
                double runTimeSeconds = RunCount / CountRate;
                return EightHourSeconds * Dose / runTimeSeconds;
            }
        }

        /// <summary>
        /// Multiplies the run time in seconds by 2^((Average − 94) / 3.01). These constants are
        /// fixed and ignore ExchangeRate, so each 3.01 above 94 doubles the result.
        /// </summary>
        public double ExpSec
        {
            get
            {
                double expPower = RunCount / CountRate;
                return expPower * Math.Pow(2.0, (Average - 94.0) / 3.01);
            }
        }

        /// <summary>
        /// ExpSec expressed in hours.
        /// </summary>
        public double ExpHrs
        {
            get
            {
                double expPower = RunCount / CountRate;
				return (expPower * Math.Pow(2.0, (Average - 94.0) / 3.01)) / 3600.0;
            }
        }
        #endregion

        #region constructor

        public Accumulator()
        {
            AccumulatorValue = 0.0M;
            PointCount = 0;
            // Assigned through the property, so the stored rate becomes 3.01.
            ExchangeRate = 3;
            Floor = 0;
            CountRate = 0;
            RunCount = 0;
            ProjectedTimeSeconds = EightHourSeconds;
            CriterionLevel = 80;
            ThresholdLevel = 0;
            ThresholdEnabled = false;
            CriterionTimeSeconds = EightHourSeconds;
        }

        #endregion

        #region functions
        /// <summary>
        /// Reads bits least significant first. Bit 0 of byte 0 weighs 2^-16 and each later bit
        /// doubles, so byte 2 bit 0 is 1.0. A 12-byte input tops out at 2^79. In a 16-byte input,
        /// any set bit in the last two bytes needs 2^96 or more, beyond decimal's range, so the
        /// cast throws. Lengths other than 12 or 16 throw.
        /// </summary>
        public static decimal MakeAccumulatorValue(byte[] data)
        {
            decimal value = 0;
            int dataLength = data.Length;
            if (dataLength == ACC96_BYTE_SIZE || dataLength == ACC128_BYTE_SIZE)
            {
                int exponent = -16;
                for (int byteNum = 0; byteNum < dataLength; byteNum++)
                {
                    byte mask = 1;
                    byte binValue = data[byteNum];
                    for (int bitNum = 0; bitNum < 8; bitNum++)
                    {
                        if ((binValue & mask) == mask)
                        {
                            value += (decimal)Math.Pow(2.0, (double)exponent);
                        }
                        mask <<= 1;
                        exponent++;
                    }
                }
                return value;
            }
            else
            {
                throw new Exception("Invalid accumulator length");
            }
        }

        /// <summary>
        /// Only AccumulatorValue is filled; every other field keeps the constructor defaults.
        /// </summary>
        public static Accumulator MakeAccumulator(byte[] data)
        {
            Accumulator accumulator = new Accumulator();
            accumulator.AccumulatorValue = MakeAccumulatorValue(data);
            return accumulator;
        }

        /// <summary>
        /// Uses the fixed 28800 s as the divisor, where ProjectedTWA uses CriterionTimeSeconds; the
        /// two agree only at the default criterion time.
        /// </summary>
        public double CalcProjectedTWA(double projectedTimeSeconds, double average)
        {
            double filler = Math.Log(projectedTimeSeconds / EightHourSeconds, 2.0);
            return filler * _exchangeRate + average;
        }

        public double CalcProjectedDose(double projectedTimeSeconds, double runTimeSeconds, double dose)
        {
            return projectedTimeSeconds * dose / runTimeSeconds;
        }

        /// <summary>
        /// Treats statistics as a histogram whose bin i sits at level rangeBase + i / 10. For
        /// example, rangeBase 40 and i = 25 give 42.5. Each count is weighted by 2^(level / rate)
        /// with no Floor offset. Bins below ThresholdLevel are dropped when ThresholdEnabled is
        /// set. The sum is rebuilt from zero; PointCount is left untouched.
        /// </summary>
        public void BuildAccumulatorFromStatistics(uint[] statistics, int rangeBase)
        {
            AccumulatorValue = 0;
            for (int i = 0; i < statistics.Length; i++)
            {
                bool pointOK = true;
                double range = rangeBase + (Convert.ToDouble(i) / 10.0);
                if (ThresholdEnabled && range < ThresholdLevel)
                {
                    pointOK = false;
                }
                if (pointOK)
                {
                    AccumulatorValue += Convert.ToDecimal(statistics[i]) *
                    Convert.ToDecimal(Math.Pow(2.0, (range) / _exchangeRate));
                }
            }
        }

        /// <summary>
        /// A point at Floor adds 1, and a point at Floor + rate adds 2.
        /// </summary>
        public void AddDataPoint(double data)
        {
            AccumulatorValue += Convert.ToDecimal(Math.Pow(2, (data - Floor) / _exchangeRate));
            PointCount++;
        }

        /// <summary>
        /// Rebuilds the sum from zero and skips NaN entries. The whole total is then scaled once by
        /// multiplier. PointCount ends at 0 and the threshold settings are not applied.
        /// </summary>
        public void BuildAccumulatorFromDataSeries(double[] data, double multiplier)
        {
            AccumulatorValue = 0;
            PointCount = 0;
            for (int i = 0; i < data.Length; i++)
            {
                double lValue = data[i];
                if (!double.IsNaN(lValue))
                {
                    AccumulatorValue += Convert.ToDecimal(Math.Pow(2, (lValue - Floor) / _exchangeRate));
                }
            }
            AccumulatorValue *= Convert.ToDecimal(multiplier);
        }

        #region adjust accumulator = HPG special

        /// <summary>
        /// Greedy binary expansion over the same 96 weights MakeAccumulatorValue uses, 2^-16 to
        /// 2^79, taken from the top. The highest weight lands in bit 7 of byte 11 and the lowest in
        /// bit 0 of byte 0. Bytes 12 to 15 of the 16-byte result stay zero, and any remainder below
        /// 2^-16 is dropped.
        /// </summary>
        public byte[] ConvertAccumulatorToBytes(decimal accumulator)
        {
            byte[] hundredBytes = new byte[ACC128_BYTE_SIZE];
            decimal[] hundredBits = new decimal[96];
            int exponent = -16;
            for (int i = 0; i < hundredBits.Length; i++)
            {
                hundredBits[i] = Convert.ToDecimal(Math.Pow(2.0, (double)exponent));
                exponent++;
            }

            int k = hundredBits.Length / 8 - 1;
            byte mask = 128;
            for (int i = hundredBits.Length - 1; i >= 0; i--)
            {
                if (accumulator >= hundredBits[i])
                {
                    accumulator -= hundredBits[i];
                    hundredBytes[k] |= mask;
                }
                mask >>= 1;
                if (mask == 0)
                {
                    mask = 128;
                    k--;
                }
            }
            return hundredBytes;
        }

        /// <summary>
        /// Reverses the byte order inside each of the three 4-byte groups, so input bytes 0,1,2,3
        /// come out as 3,2,1,0. Only 12-byte input is accepted.
        /// </summary>
        public byte[] AdjustAccumulatorByteOrder(byte[] accumulator)
        {
            byte[] HPGaccumulator = new byte[ACC96_BYTE_SIZE];
            if (accumulator.Length != ACC96_BYTE_SIZE)
            {
                throw new Exception("Invalid accumulator length");
            }
            HPGaccumulator[0] = accumulator[3];
            HPGaccumulator[1] = accumulator[2];
            HPGaccumulator[2] = accumulator[1];
            HPGaccumulator[3] = accumulator[0];
            HPGaccumulator[4] = accumulator[7];
            HPGaccumulator[5] = accumulator[6];
            HPGaccumulator[6] = accumulator[5];
            HPGaccumulator[7] = accumulator[4];
            HPGaccumulator[8] = accumulator[11];
            HPGaccumulator[9] = accumulator[10];
            HPGaccumulator[10] = accumulator[9];
            HPGaccumulator[11] = accumulator[8];

            return HPGaccumulator;
        }
        #endregion

        #endregion
    }
}
