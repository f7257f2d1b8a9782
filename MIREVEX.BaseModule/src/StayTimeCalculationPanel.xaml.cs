/*
 * Draggable panel in which the user picks a stay-time calculation, a sensor bar, indoor or outdoor
 * WBGT, clothing and worker condition, and sees the results in a list view. The Storage property
 * copies these settings between the controls and a StayTimeDataStorage, switching to the UI thread
 * when needed. Pressing Calculate raises OnCalculatePressed. Afterwards the button stays disabled
 * until a radio button, the clothing combo or the numeric value changes. The results table is
 * built with ClearColumns and AddColumn, then filled with BindData.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MIREVEX.Controls;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.BaseModule
{
	public partial class StayTimeCalculatorPanel : UserControl, IDraggablePanel, IPanelControl
	{
		/// <summary>
		/// Subscribers receive the panel itself, so they can read Storage and fill the results
		/// table.
		/// </summary>
		public delegate void OnCalculatePressedDelegate( StayTimeCalculatorPanel panel );

		/// <summary>
		/// The worker condition of the ACGIH calculation (StayTimeDataStorage.SelectedWorkerCondition): TLV or action limit.
		/// </summary>
		public enum WorkerCondition
		{
			ACCLIMATIZED = 0,
			UNACCLIMATIZED = 1
		}

		/// <summary>
		/// The same GridView is kept for the panel's lifetime, so clearing or adding columns
		/// changes what lvList shows.
		/// </summary>
		private GridView _gridView;

		/// <summary>
		/// Raised by the Calculate button. An exception thrown by a handler is shown to the user
		/// instead of being passed on.
		/// </summary>
		public event OnCalculatePressedDelegate OnCalculatePressed;

		// Constructors
		public StayTimeCalculatorPanel()
		{
			// The default storage is applied only after the XAML controls exist, so every control
			// starts from StayTimeDataStorage defaults.
			this.InitializeComponent();

			_gridView = new GridView();
			_gridView.AllowsColumnReorder = false;
			lvList.View = _gridView;
			SetStorage( new StayTimeDataStorage() );
		}


		/// <summary>
		/// Each get builds a new snapshot from the controls, so changing the returned object does
		/// not change the panel; assign it back to apply changes.
		/// </summary>
		public StayTimeDataStorage Storage {
		  get { return GetStorage(); }
		  set { SetStorage( value ); }
		}

		#region IDraggablePanel Members
		public bool IsDraggableFromPoint( Point point )
		{
			// The panel can only be dragged by its header area.
			return _panel.IsPointInHeader( point );
		}
		#endregion

        #region IPanelControl Members

        public string HeaderText
        {
            get { return _panel.Header.ToString(); }
            set { _panel.Header = value; }
        }

        public string FamilyType
        {
            get { return _panel.FamilyType; }
            set { _panel.FamilyType = value; }
        }

        public void BindData(IEnumerable data)
        {
            lvList.ItemsSource = data;
        }

        public void ClearColumns()
        {
            _gridView.Columns.Clear();
        }

        /// <summary>
        /// Columns are appended in call order. The width and display binding come from the
        /// definition, so call ClearColumns first to rebuild the table.
        /// </summary>
        public void AddColumn(TableColumnDefinition colDef)
        {
            GridViewColumn column = new GridViewColumn();
            column.DisplayMemberBinding = colDef.Binding;
            column.Header = colDef.HeaderName;
            column.Width = colDef.Width;
            _gridView.Columns.Add(column);
        }

        #endregion

        private StayTimeDataStorage GetStorage()
        {
            // Off the UI thread the method re-runs itself through a blocking Dispatcher.Invoke and
            // returns that result, because WPF controls may only be read on their own thread.
            if (!Dispatcher.CheckAccess())
            {
                StayTimeDataStorage storage = null;
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    storage = GetStorage();
                }));
                return storage;
            }

            StayTimeDataStorage s = new StayTimeDataStorage();
            s.SensorBar1Enabled = SensorBar1Enabled.IsEnabled;
            s.SensorBar2Enabled = SensorBar2Enabled.IsEnabled;
            s.SensorBar3Enabled = SensorBar3Enabled.IsEnabled;
            // Maps the checked radio button to index 0, 1 or 2. If none is checked the index falls
            // back to 0.
            s.SelectedSensorBar = (SensorBar1Enabled.IsChecked == true ? 0 : (SensorBar2Enabled.IsChecked == true ? 1 : (SensorBar3Enabled.IsChecked == true ? 2 : 0)));

            s.NavyPHELVisible = (NavyPHELSelected.Visibility == Visibility.Visible);
            s.ACGIHVisible = (ACGIHSelected.Visibility == Visibility.Visible);
            s.MarineFlagVisible = (MarineFlagSelected.Visibility == Visibility.Visible);
            s.EPRIVisible = (EPRISelected.Visibility == Visibility.Visible);
            s.ISOVisible = (ISOSelected.Visibility == Visibility.Visible);
            // The first checked option wins in the order Navy, ACGIH, MarineFlag, EPRI. If none of
            // these is checked the result is ISO.
            s.Calculation = (NavyPHELSelected.IsChecked == true ? StayTimeDataStorage.StayCalculation.Navy
                            : ACGIHSelected.IsChecked == true ? StayTimeDataStorage.StayCalculation.ACGIH
                            : MarineFlagSelected.IsChecked == true ? StayTimeDataStorage.StayCalculation.MarineFlag
                            : EPRISelected.IsChecked == true ? StayTimeDataStorage.StayCalculation.EPRI
                            : StayTimeDataStorage.StayCalculation.ISO);

            // Anything other than a checked indoor button is stored as outdoor WBGT.
            s.SelectedMeasurement = (WBGTIndoorSelected.IsChecked == true ? Enumerations.MeasurementIDs.WBGTIn : Enumerations.MeasurementIDs.WBGTOut);

            s.WorkerConditionEnabled = gbWorkerCondition.IsEnabled;
            // The numeric control holds a decimal, so it is converted to the storage's double.
            s.ClothingFactor = Convert.ToDouble( nudClothingFactor.Value );
            s.ClothingTypeEnabled = cmbClothingType.IsEnabled;
            s.SelectedClothingType = cmbClothingType.SelectedIndex;
            // A checked TLV button gives 0. Anything else, including no choice, gives 1, matching
            // the WorkerCondition values.
            s.SelectedWorkerCondition = (TLVSelected.IsChecked == true ? 0 : 1);

            return s;
        }

        private void SetStorage(StayTimeDataStorage storage)
        {
            // Writes to controls need the UI thread, so a call from another thread is marshalled
            // over and waits for it to finish.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    SetStorage(storage);
                }));
                return;
            }

            SensorBar1Enabled.IsEnabled = storage.SensorBar1Enabled;
            SensorBar2Enabled.IsEnabled = storage.SensorBar2Enabled;
            SensorBar3Enabled.IsEnabled = storage.SensorBar3Enabled;
            // Each sensor bar button is checked only when the index matches. An index outside 0 to
            // 2 leaves all three unchecked.
            SensorBar1Enabled.IsChecked = (storage.SelectedSensorBar == 0);
            SensorBar2Enabled.IsChecked = (storage.SelectedSensorBar == 1);
            SensorBar3Enabled.IsChecked = (storage.SelectedSensorBar == 2);

            // Hidden, not Collapsed, keeps the layout space of a calculation option that is turned
            // off.
            NavyPHELSelected.Visibility = storage.NavyPHELVisible ? Visibility.Visible : Visibility.Hidden;
            ACGIHSelected.Visibility = storage.ACGIHVisible ? Visibility.Visible : Visibility.Hidden;
            MarineFlagSelected.Visibility = storage.MarineFlagVisible ? Visibility.Visible : Visibility.Hidden;
            EPRISelected.Visibility = storage.EPRIVisible ? Visibility.Visible : Visibility.Hidden;
            ISOSelected.Visibility = storage.ISOVisible ? Visibility.Visible : Visibility.Hidden;

            NavyPHELSelected.IsChecked = (storage.Calculation == StayTimeDataStorage.StayCalculation.Navy);
            ACGIHSelected.IsChecked = (storage.Calculation == StayTimeDataStorage.StayCalculation.ACGIH);
            MarineFlagSelected.IsChecked = (storage.Calculation == StayTimeDataStorage.StayCalculation.MarineFlag);
            EPRISelected.IsChecked = (storage.Calculation == StayTimeDataStorage.StayCalculation.EPRI);
            ISOSelected.IsChecked = (storage.Calculation == StayTimeDataStorage.StayCalculation.ISO);

            WBGTIndoorSelected.IsChecked = (storage.SelectedMeasurement == Enumerations.MeasurementIDs.WBGTIn);
            WBGTOutdoorSelected.IsChecked = (storage.SelectedMeasurement == Enumerations.MeasurementIDs.WBGTOut);

            // The item list is set before SelectedIndex, so the index refers to the new list.
            cmbClothingType.ItemsSource = storage.ClothingTypeList;
            cmbClothingType.IsEnabled = storage.ClothingTypeEnabled;
            cmbClothingType.SelectedIndex = storage.SelectedClothingType;
            nudClothingFactor.Value = Convert.ToDecimal( storage.ClothingFactor );

            gbWorkerCondition.IsEnabled = storage.WorkerConditionEnabled;
            TLVSelected.IsChecked = (storage.SelectedWorkerCondition == 0);
            ActionLimitSelected.IsChecked = (storage.SelectedWorkerCondition == 1);
        }

        private void btnCalculate_Click(object sender, RoutedEventArgs e)
        {
			// With no subscribers the button is still disabled below.
			if ( OnCalculatePressed != null )
			{
				try
				{
					OnCalculatePressed( this );
				}
				catch ( Exception ex )
				{
					// On failure the method returns before disabling the button, so the user can
					// press Calculate again.
					MessageBox.Show( ex.Message );
					return;
				}
			}
			// Disabled after a successful run. The change handlers below enable it again once a
			// setting changes.
			btnCalculate.IsEnabled = false;
        }

        private void cmbClothingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnCalculate.IsEnabled = true;
        }

        private void rb_Clicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool. If it is null, the comparison is unequal and the group
            // is disabled, so the worker condition group is enabled only while ACGIH is checked.
            if( gbWorkerCondition.IsEnabled != ACGIHSelected.IsChecked )
            {
                gbWorkerCondition.IsEnabled = (ACGIHSelected.IsChecked == true);
            }

            // EPRI takes a clothing type from the combo, while the other calculations take the
            // numeric clothing factor; the two controls are always switched opposite to each
            // other.
            bool lbval = (EPRISelected.IsChecked == true);
            // Runs only when the EPRI state flips, so clicking the same option again keeps the
            // chosen clothing type. For example, going from Navy to EPRI enables the combo,
            // disables the factor and selects item 0. Going back clears the selection to -1.
            if (cmbClothingType.IsEnabled != lbval)
            {
                cmbClothingType.IsEnabled = lbval;
                nudClothingFactor.IsEnabled = !lbval;
                cmbClothingType.SelectedIndex = (lbval ? 0 : -1);
            }

            btnCalculate.IsEnabled = true;
        }

        private void nud_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            btnCalculate.IsEnabled = true;
        }
	}
}
