using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Interaction logic for SpeechIntelligibilityPanel.xaml
	/// </summary>
	public partial class SpeechIntelligibilityPanel : UserControl, IDraggablePanel, IPanelControl
	{
		public delegate void ManageSoundCurvesHandler();
		public event ManageSoundCurvesHandler OnManageSoundCurves;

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
					return new double[] { 0.117, 0.117, 0.223, 0.216, 0.328, 0.250, 0.194 };
				}
			}

			public static double[] FemaleBetaWeightingFactors
			{
				get
				{
					return new double[] { 0.099, 0.099, 0.066, 0.062, 0.025, 0.076 };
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

		private List<Double> _scoreList = new List<double>();

		private const Int32 FactorSize = 7;

		private const Double MinDB = 15.0;

		public SpeechIntelligibilityPanel()
		{
			InitializeComponent();

			// hook a callback to the postprocessing list view
			_checkChangedCallback = new PropertyChangedEventHandler(lvPostProcessingEntries_ItemCheck);
		}

		#region IPanelControl Members

		public bool IsDraggableFromPoint(Point point)
		{
			return _panel.IsPointInHeader(point);
		}

		public string HeaderText
		{
			get
			{
				return _panel.Header.ToString();
			}
			set
			{
				_panel.Header = value;
			}
		}

		public string FamilyType
		{
			get
			{
				return _panel.FamilyType;
			}
			set
			{
				_panel.FamilyType = value;
			}
		}

		#endregion

		private bool _isDude = true;
		public bool IsDude
		{
			get
			{
				return _isDude;
			}
			set
			{
				_isDude = value;
				lblGender.Text = value ? MIREVEXLocalizer.TranslateString("Male") : MIREVEXLocalizer.TranslateString("Female");
			}
		}

		public RatingZoneList RatingZones
		{
			get
			{
				return RatingControl.RatingZones;
			}
		}

		/// <summary>
		/// Toggles the scale functions, between logarithmic, and the STIPA scale which is linear.
		/// </summary>
		public bool IsScaleSTI
		{
			get
			{
				return !RatingControl.UseLog;
			}
			set
			{
				RatingControl.UseLog = !value;

				// update the label to reflect the chosen scaling function
				CalculateScore();

				String label = value ? @"STI-PA" : @"CIS";
				lblScoreUnit.Text = label;
				lblScoreUnitModulation.Text = label;
				lblScoreUnitPostProcess.Text = label;
			}

		}

		///<summary>
		/// Gets/sets the calculated score.
		///</summary>
		public double Score
		{
			get
			{
				Double score = 0;

				if (_scoreList.Count > 0)
				{
					score = _scoreList[0];
				}

				return score;
			}
			set
			{
				if (_scoreList.Count > 0)
				{
					_scoreList[0] = value;
				}
				else
				{
					AddScore(value);
				}

				CalculateScore();
			}
		}

		public double Minimum 
		{ 
			get
			{ 
				return RatingControl.Minimum; 
			} 
			set
			{ 
				RatingControl.Minimum = value; 
			} 
		}

		public double Maximum 
		{ 
			get
			{ 
				return RatingControl.Maximum; 
			} 
			set 
			{ 
				RatingControl.Maximum = value; 
			} 
		}

		/// <summary>
		/// Returns the modulation transfer function values of the octave bands (two per band) from the list given to
		/// SetModulationTransferFunction; zero where it has none.
		/// </summary>
		private double[] STIPAModulationTransferList
		{
			get
			{
				double[] mtfValuesByBand = new double[14];

				List<STIPA_MTF> mtf = lvMTF.ItemsSource as List<STIPA_MTF>;
				for (int band = 0; mtf != null && band < mtf.Count && band < FactorSize; band++)
				{
					mtfValuesByBand[2 * band] = mtf[band].MF1;
					mtfValuesByBand[2 * band + 1] = mtf[band].MF2;
				}

				return mtfValuesByBand;
			}
		}

		/// <summary>
		/// Returns a new table of the speech signal's octave band levels (125 Hz to 8 kHz): the male reference speech
		/// spectrum at 60 dB(A).
		/// </summary>
		private double[] SignalValuesList
		{
			get
			{
				return new double[] { 62.9, 62.9, 59.2, 53.2, 47.2, 41.2, 35.2 };
			}
		}

		///<summary>
		/// Returns a table of the background noise values for each filter frequency.
		///</summary>
		private double[] BackgroundNoiseLevelsList
		{
			get
			{
				double[] array = null;

				// Get the actual listview index
				List<BackgroundNoiseStorage> storageList = lvPostProcessingEntries.DataContext as List<BackgroundNoiseStorage>;
				if (storageList != null && _backgroundNoiseIndex < storageList.Count && _backgroundNoiseIndex >= 0)
				{
					array = storageList[_backgroundNoiseIndex].ToDoubleArray();
				}
				else
				{
					array = new double[FactorSize];
				}

				return array;
			}
		}

		public void SetModulationTransferFunction(List<STIPA_MTF> mtf)
		{
			lvMTF.ItemsSource = mtf;
		}

		public void AddScore(Double score)
		{
			_scoreList.Add(score);

			CalculateScore();
		}

		public void ClearScores()
		{
			Double prescore = 0;

			if (_scoreList.Count > 0)
			{
				prescore = _scoreList[0];
			}

			_scoreList.Clear();

			AddScore(prescore);
		}

		private int _backgroundNoiseIndex = 0;

		private PropertyChangedEventHandler _checkChangedCallback;

		public void SetBackgroundNoiseLevels(List<BackgroundNoiseStorage> values)
		{
			List<BackgroundNoiseStorage> oldValues = lvPostProcessingEntries.DataContext as List<BackgroundNoiseStorage>;
			RemoveAllCallbacks(oldValues);

			AddAllCallbacks(values);

			// update the list in the listview box
			lvPostProcessingEntries.DataContext = values;
		}

		private void AddAllCallbacks(List<BackgroundNoiseStorage> values)
		{
			foreach (BackgroundNoiseStorage storage in values)
			{
				storage.PropertyChanged += _checkChangedCallback;
			}
		}

		private void RemoveAllCallbacks(List<BackgroundNoiseStorage> entries)
		{
			if (entries != null)
			{
				foreach (BackgroundNoiseStorage storage in entries)
				{
					storage.PropertyChanged -= _checkChangedCallback;
				}
			}
		}

		#region Utility Methods

		private void CalculateScore()
		{
			Double mean = CalculateAverage(_scoreList, RatingControl.UseLog);
			RatingControl.Score = CalculateAverage(_scoreList, false);

			// display this score on our results box
			if (_scoreList.Count > 1)
			{
				Double stdev = CalculateStandardDeviation(_scoreList, RatingControl.UseLog);

				lblAverage.Text = String.Format(MIREVEXLocalizer.TranslateString("{0} test average"), _scoreList.Count);
				lblStandardDeviation.Text = String.Format(MIREVEXLocalizer.TranslateString("Std. Dev.: {0:0.000}"), stdev);
			}
			else
			{
				lblAverage.Text = String.Empty;
				lblStandardDeviation.Text = String.Empty;
			}
			lblScore.Text = String.Format("{0:0.00}", mean);
			lblScoreModulation.Text = String.Format("{0:0.00}", mean);
			lblScorePostProcess.Text = String.Format("{0:0.00}", mean);
		}

		private Double CalculateAverage(List<Double> series, Boolean useLog)
		{
			Double mean = 0;

			foreach (Double value in series)
			{
				Double temp = (Double)value;

				if (useLog && temp > 0.0)
					mean += 1 + Math.Log(temp, 10.0);
				else
					mean += temp;
			}

			if (series.Count > 0)
				mean = mean / series.Count;

			return mean;
		}

		private Double CalculateStandardDeviation(List<Double> series, Boolean useLog)
		{
			Double avg = CalculateAverage(series, useLog);

			Double sum = 0;
			foreach (Double value in series)
			{
				Double temp = (Double)value;

				Double temp2 = temp;

				if (useLog && temp > 0.0)
				{
					temp2 = 1 + Math.Log(temp, 10.0);
				}

				sum += Math.Pow(temp2 - avg, 2.0);
			}

			if (series.Count > 0)
				sum = sum / series.Count;

			return Math.Pow(sum, 0.5);
		}

		#endregion

		/// <summary>
		/// This is an implementation of the table-based STI calculation.
		/// </summary>
		private void CalculateSTI()
		{
			double[] modulationTransferIndexList = STIPAModulationTransferList;

			//
			// These are the scratch data tables used during the STI calculation.
			//
			double[] backgroundNoiseTable = GetBackgroundNoiseTable();
			double[] intensityTable = GetIntensityTable();
			double[] absHearingThresholdTable = GetAbsoluteHearingThresholdTable();
			double[] auditoryMaskTable = GetAuditoryMaskingTable();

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
					signalTransferTable[i] = (double)intensityTable[i] / ((double)intensityTable[i] + (double)absHearingThresholdTable[i] +
																			(double)backgroundNoiseTable[i] + (double)auditoryMaskTable[i]);
				}

				// set the MTF for each octave band
				int transferIndex = 0;
				int innerIndex = 0;
				for (int modulationIndex = 0; modulationIndex < signalTransferTable.Length; modulationIndex++)
				{
					modulationTransferIndexList[innerIndex + 0] = modulationTransferIndexList[innerIndex + 0] * (double)signalTransferTable[transferIndex];
					modulationTransferIndexList[innerIndex + 1] = modulationTransferIndexList[innerIndex + 1] * (double)signalTransferTable[transferIndex];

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
					modulationTransferIndexList[i] = 10.0f * Math.Log10((double)modulationTransferIndexList[i] / (1.0f - (double)modulationTransferIndexList[i]));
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
				octaveAverageModulationTransferList[localIndex] = (Double)(modulationTransferIndexList[remoteIndex] + modulationTransferIndexList[remoteIndex + 1]) / 2.0f;
				++localIndex;
				remoteIndex += 2;
			}

			Double alphaSummation = 0;
			Double betaSummation = 0;

			// We'll calculate the summation coefficients for alpha, beta, and the computed MTF (STI)

			if (IsDude)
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

			Score = alphaSummation - betaSummation;
		}

		///<summary>
		/// Returns a table of intensity values.
		///</summary>
		private double[] GetIntensityTable()
		{
			Double[] intensityArray = SignalValuesList;

			for ( int index = 0; index < intensityArray.Length; index++ )
			{
				intensityArray[index] = CalculateIntensity( intensityArray[index] );
			}

			return intensityArray;
		}

		///<summary>
		/// Returns a table of the absolute hearing threshold values.
		///</summary>
		private double[] GetAbsoluteHearingThresholdTable()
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
		private double[] GetAuditoryMaskingTable()
		{
			Double[] array = SignalValuesList;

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
		private double[] GetBackgroundNoiseTable()
		{
			if (_backgroundNoiseIndex < 0)
			{
				double[] noiseArray = new double[FactorSize];
				return noiseArray;
			}

			Double[] values = BackgroundNoiseLevelsList;

			for ( int index = 0; index < values.Length; index++ )
			{
				values[index] = CalculateIntensity(values[index]);
			}


			return values;
		}


		private double CalculateIntensity(double value)
		{
			return Math.Pow(10.0, (value - 94.0) / 10.0);
		}


		private void btnManageSoundCurves_Click(object sender, RoutedEventArgs e)
		{
			if (OnManageSoundCurves != null)
			{
				try
				{
					OnManageSoundCurves();
				}
				catch
				{
					// Eat it.
				}
			}

			CalculateSTI();
		}

		private void lvPostProcessingEntries_ItemCheck(object sender, PropertyChangedEventArgs e)
		{
		}
	}
}
