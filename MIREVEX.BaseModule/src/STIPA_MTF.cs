using System;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
	public class STIPA_MTF
	{
		public Int32 Band { get; set; }
		public Double Average { get; set; }
		public Double MF1 { get; set; }
		public Double MF2 { get; set; }
		public String Status { get; set; }
		public Enumerations.FilterIDs FilterID { get; set; }

		private const Int32 FactorSize = 7;

		private const Double MinDB = 15.0;

		///<summary>
		/// This class contains the absolute and bias compensation tables used in the Speech Transmission Index calculation.
		///</summary>
		private static class Tables
		{
			public static double[] MaleAlphaWeightingFactors
			{
				get
				{
					return new double[] { 0.085, 0.127, 0.230, 0.233, 0.309, 0.224, 0.173 };
				}
			}

			public static double[] MaleBetaWeightingFactors
			{
				get
				{
					return new double[] { 0.085, 0.078, 0.065, 0.011, 0.047, 0.095 };
				}
			}

			public static double[] FemaleAlphaWeightingFactors
			{
				get
				{
					return new double[] { 0.0, 0.117, 0.223, 0.216, 0.328, 0.250, 0.194 };
				}
			}

			public static double[] FemaleBetaWeightingFactors
			{
				get
				{
					return new double[] { 0.0, 0.099, 0.066, 0.062, 0.025, 0.076 };
				}
			}

			public static double[] AbsoluteReceptionThreshold
			{
				get
				{
					return new double[] { 46.0, 27.0, 12.0, 6.5, 7.5, 8.0, 12.0 };
				}
			}

			///<summary>
			/// The table is named "Auditory Masking Factor" in the documentation, but it really represents the
			/// reception threshold elevation.
			///</summary>
			public static double[] AuditoryMaskingFactor
			{
				get
				{
					return new double[] { 0.0001 , 0.000316 , 0.003162 , 0.01 , 0.031622 , 0.1 };
				}
			}


			/// <summary>
			/// Linear search for the element of the AuditoryMaskingFactor table that is
			/// associated with the range of DBValue. If DBValue is less than the minimum,
			/// always returns 0.
			/// </summary>
			/// <param name="dBValue"></param>
			public static double LookupAMF(double dBValue)
			{
				if (dBValue < 46.0)
					return 0.0;
				else if (dBValue >= 46.0 && dBValue < 56.0)
					return AuditoryMaskingFactor[0];
				else if (dBValue >= 56.0 && dBValue < 66.0)
					return AuditoryMaskingFactor[1];
				else if (dBValue >= 66.0 && dBValue < 76.0)
					return AuditoryMaskingFactor[2];
				else if (dBValue >= 76.0 && dBValue < 86.0)
					return AuditoryMaskingFactor[3];
				else if (dBValue >= 86.0 && dBValue < 96.0)
					return AuditoryMaskingFactor[4];
				else
					return AuditoryMaskingFactor[5];
			}
		}

		/// <summary>
		/// This is an implementation of the table-based STI calculation.
		/// </summary>
		/// <param name="modulationTransferIndexList">The modulation transfer values, two per octave band (125 Hz to 8 kHz);
		/// they are overwritten.</param>
		/// <param name="signalLevels">The speech signal's level in each octave band (dB).</param>
		/// <param name="backgroundLevels">The background noise's level in each octave band (dB); null for none.</param>
		/// <param name="isMale">True for the male weighting factors, false for the female ones.</param>
		public static double CalculateSTI(double[] modulationTransferIndexList, double[] signalLevels, double[] backgroundLevels, bool isMale)
		{

			//
			// These are the scratch data tables used during the STI calculation.
			//
			double[] backgroundNoiseTable = GetBackgroundNoiseTable(backgroundLevels);
			double[] intensityTable = GetIntensityTable(signalLevels);
			double[] absHearingThresholdTable = GetAbsoluteHearingThresholdTable();
			double[] auditoryMaskTable = GetAuditoryMaskingTable(signalLevels);

			if (backgroundNoiseTable.Length == FactorSize &&
				intensityTable.Length == FactorSize &&
				absHearingThresholdTable.Length == FactorSize &&
				auditoryMaskTable.Length == FactorSize)
			{
				double[] signalTransferTable = new double[7];

				//
				// Find the signal transfer table, which contains a weighting per frequency
				//
				for (int i = 0; i < signalTransferTable.Length; i++)
				{
					signalTransferTable[i] = intensityTable[i] / (intensityTable[i] + absHearingThresholdTable[i] +
																			backgroundNoiseTable[i] + auditoryMaskTable[i]);
				}

				// set the MTF for each octave band
				int transferIndex = 0;
				int innerIndex = 0;
				for (int modulationIndex = 0; modulationIndex < signalTransferTable.Length; modulationIndex++)
				{
					modulationTransferIndexList[innerIndex + 0] = modulationTransferIndexList[innerIndex + 0] * signalTransferTable[transferIndex];
					modulationTransferIndexList[innerIndex + 1] = modulationTransferIndexList[innerIndex + 1] * signalTransferTable[transferIndex];

					transferIndex += 1;
					innerIndex += 2;
				}
			}

			//
			// We'll use the decibel calculation a number of times
			//
			for (int i = 0; i < modulationTransferIndexList.Length; i++)
			{
				if (modulationTransferIndexList[i] < 1.0f)
				{
					modulationTransferIndexList[i] = 10.0f * Math.Log10(modulationTransferIndexList[i] / (1.0f - modulationTransferIndexList[i]));
				}
				else
				{
					modulationTransferIndexList[i] = MinDB;
				}

				if (modulationTransferIndexList[i] > MinDB)
				{
					modulationTransferIndexList[i] = MinDB;
				}
				if (modulationTransferIndexList[i] < -15.0)
				{
					modulationTransferIndexList[i] = -15.0;
				}

				// convert dB meter level to an absolute linear value
				modulationTransferIndexList[i] = (modulationTransferIndexList[i] + MinDB) / (MinDB - -15.0);
			}

			//
			// We'll now compute the raw modulation transfer (MTF) through the average
			// of bands coupled with an octave band spacing (two items per average).
			//
			Double[] octaveAverageModulationTransferList = new Double[modulationTransferIndexList.Length / 2];
			Int32 localIndex = 0;
			Int32 remoteIndex = 0;

			while (localIndex < octaveAverageModulationTransferList.Length)
			{
				octaveAverageModulationTransferList[localIndex] = (modulationTransferIndexList[remoteIndex] + modulationTransferIndexList[remoteIndex + 1]) / 2.0f;
				++localIndex;
				remoteIndex += 2;
			}

			Double alphaSummation = 0;
			Double betaSummation = 0;

			// We'll calculate the summation coefficients for alpha, beta, and the computed MTF (STI)

			if (isMale)
			{
				for (int i = 0; i < octaveAverageModulationTransferList.Length; i++)
				{
					alphaSummation += Tables.MaleAlphaWeightingFactors[i] * octaveAverageModulationTransferList[i];
				}

				for (int i = 0; i < octaveAverageModulationTransferList.Length - 1; i++)
				{
					betaSummation += Tables.MaleBetaWeightingFactors[i] * Math.Pow(octaveAverageModulationTransferList[i] * octaveAverageModulationTransferList[i + 1], 0.5);
				}
			}
			else
			{
				for (int i = 0; i < octaveAverageModulationTransferList.Length; i++)
				{
					alphaSummation += Tables.FemaleAlphaWeightingFactors[i] * octaveAverageModulationTransferList[i];
				}

				for (int i = 0; i < octaveAverageModulationTransferList.Length - 1; i++)
				{
					betaSummation += Tables.FemaleBetaWeightingFactors[i] * Math.Pow(octaveAverageModulationTransferList[i] * octaveAverageModulationTransferList[i + 1], 0.5);
				}
			}

			return alphaSummation - betaSummation;
		}

		///<summary>
		/// Returns a table of intensity values.
		///</summary>
		private static double[] GetIntensityTable(double[] signalLevels)
		{
			Double[] intensityArray = (double[])signalLevels.Clone();

			for ( int index = 0; index < intensityArray.Length; index++ )
			{
				intensityArray[index] = CalculateIntensity( intensityArray[index] );
			}

			return intensityArray;
		}

		///<summary>
		/// Returns a table of the absolute hearing threshold values.
		///</summary>
		private static double[] GetAbsoluteHearingThresholdTable()
		{
			double[] array = new double[FactorSize];

			for (int index = 0; index < array.Length; index++)
			{
				array[index] = CalculateIntensity(Tables.AbsoluteReceptionThreshold[index]);
			}

			return array;
		}


		/// <summary>
		/// Returns a table of the masking values of each filter level.
		/// </summary>
		private static double[] GetAuditoryMaskingTable(double[] signalLevels)
		{
			Double[] array = (double[])signalLevels.Clone();

			for (int index = array.Length - 1; index > 0; index--)
			{
				array[index] = CalculateIntensity(array[index - 1]) * Tables.LookupAMF(array[index - 1]);
			}

			if (array.Length > 0)
			{
				array[0] = 0;
			}

			return array;
		}

		///<summary>
		/// Returns the background noise intensity table.
		/// When no background noise is selected, a zeroed table is returned.
		///</summary>
		private static double[] GetBackgroundNoiseTable(double[] backgroundLevels)
		{
			if (backgroundLevels == null)
			{
				double[] noiseArray = new double[FactorSize];
				return noiseArray;
			}

			Double[] values = (double[])backgroundLevels.Clone();

			for ( int index = 0; index < values.Length; index++ )
			{
				values[index] = CalculateIntensity(values[index]);
			}


			return values;
		}


		private static double CalculateIntensity(double value)
		{
			return Math.Pow(10.0, (value - 94.0) / 10.0);
		}
	}
}
