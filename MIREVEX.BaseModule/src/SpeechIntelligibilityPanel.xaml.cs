/*
 * Code-behind for a draggable panel that shows speech intelligibility scores on a rating control.
 * Scores collect in _scoreList, whose first entry is the primary score. Every change to the list
 * passes through CalculateScore, which fills the mean labels and, when there are several tests,
 * the average and standard deviation labels. IsScaleSTI switches the averaging between linear and
 * logarithmic. The STI is recomputed from the modulation transfer list, a fixed signal spectrum
 * and the selected background noise entry when the manage-sound-curves button is clicked, provided
 * its handler succeeds or is absent.
 */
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
		/// <summary>
		/// Raised by the manage-sound-curves button before the STI is recalculated; if a handler
		/// throws, the recalculation is skipped.
		/// </summary>
		public event ManageSoundCurvesHandler OnManageSoundCurves;

		/// <summary>
		/// Index 0 holds the primary score that Score reads and writes; further entries come from
		/// AddScore and are averaged together with it.
		/// </summary>
		private List<Double> _scoreList = new List<double>();

		/// <summary>
		/// Number of octave bands handled here; it caps the modulation transfer rows that are read
		/// and sizes the all-zero background noise table.
		/// </summary>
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
			// Only a point inside the panel header starts a drag.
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

		private bool _isMale = true;
		public bool IsMale
		{
			get
			{
				return _isMale;
			}
			set
			{
				_isMale = value;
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
				// The scale is switched before CalculateScore runs so that the displayed mean is
				// recomputed with the new averaging.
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
				// Replaces the primary score in place so that test scores added later are kept; an
				// empty list gets the value as its first entry.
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
				// Holds two values per band for seven bands. With a three-row list only indices 0
				// to 5 are filled and the rest stay zero; rows past the seventh are ignored.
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
				// Falls back to a table of FactorSize zeros when no list is bound or the index
				// lies outside it.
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
			// Keeps only the primary score: a list of 0.4 and 0.6 becomes just 0.4, and an empty
			// list becomes a single 0, which AddScore then displays.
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
			// The old entries are unhooked before the new ones are hooked, so replaced entries
			// stop raising the callback; values must not be null, because AddAllCallbacks walks it
			// directly.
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
			// The displayed mean follows the chosen scale, while the rating control always
			// receives the linear mean.
			Double mean = CalculateAverage(_scoreList, RatingControl.UseLog);
			RatingControl.Score = CalculateAverage(_scoreList, false);

			// display this score on our results box
			if (_scoreList.Count > 1)
			{
				// The deviation is shown only from two scores on; with a single score the labels
				// are cleared.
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

				// On the log scale each positive score maps to 1 + log10(score). For example,
				// scores 0.1 and 1.0 map to 0 and 1, giving a mean of 0.5 against a linear mean of
				// 0.55. Zero or negative scores are added unchanged.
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
			// This is a population deviation, divided by the count: linear scores 0.4 and 0.6 have
			// mean 0.5 and squared deviations of 0.01 each, so the variance is 0.01 and the
			// deviation is 0.1.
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
		/// Calculates the speech transmission index of the modulation transfer values (STIPA_MTF.CalculateSTI).
		/// </summary>
		private void CalculateSTI()
		{
			// A negative noise index passes null in place of a noise table; assigning Score then
			// refreshes the labels.
			Score = STIPA_MTF.CalculateSTI(STIPAModulationTransferList, SignalValuesList,
				_backgroundNoiseIndex < 0 ? null : BackgroundNoiseLevelsList, IsMale);
		}


		private void btnManageSoundCurves_Click(object sender, RoutedEventArgs e)
		{
			if (OnManageSoundCurves != null)
			{
				try
				{
					OnManageSoundCurves();
				}
				catch (Exception ex)
				{
					// Report the failure and skip the recalculation.
					MessageBox.Show(ex.Message);
					return;
				}
			}

			// Also reached when no handler is subscribed.
			CalculateSTI();
		}

		private void lvPostProcessingEntries_ItemCheck(object sender, PropertyChangedEventArgs e)
		{
		}
	}
}
