/*
 * A WPF panel holding thermal comfort inputs: three sensor-bar radio buttons and six numeric
 * inputs, mirrored into a ThermalComfortDataStorage. Reading Storage first copies the controls
 * into the stored object. Assigning Storage pushes its values back into the controls. The
 * Calculate and Reset buttons raise events for the owner to handle. After either handler succeeds,
 * Calculate is disabled, and it is enabled again whenever a radio button is clicked or a numeric
 * value changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
    public partial class ThermalComfortCalculatorPanel : UserControl, MIREVEX.Controls.IDraggablePanel, IPanelControl
    {
        #region Customer Events and Delegates
        public delegate void OnCalculatePressedDelegate(ThermalComfortCalculatorPanel panel);
        public event OnCalculatePressedDelegate OnCalculatePressed;

        public delegate void OnResetPressedDelegate(ThermalComfortCalculatorPanel panel);
        public event OnResetPressedDelegate OnResetPressed;
        #endregion

        GridView _gridView;

        /// <summary>
        /// Starts with a default instance so the constructor's SetStorage call has values to show.
        /// </summary>
        ThermalComfortDataStorage _storage = new ThermalComfortDataStorage();

        public ThermalComfortCalculatorPanel()
        {
            InitializeComponent();

            // grid view columns
            _gridView = new GridView();
            _gridView.AllowsColumnReorder = false;
            // The GridView is attached before any columns exist; AddColumn and ClearColumns change
            // it in place afterwards.
            lvList.View = _gridView;

            SetStorage();
        }

        #region IPanelControl Members

        /// <summary>
        /// The getter has a side effect: it overwrites _storage with the current control state and
        /// returns that same instance.
        /// </summary>
        public ThermalComfortDataStorage Storage
        {
            get
            {
                GetStorage();
                return _storage;
            }
            set
            {
                _storage = value;
                SetStorage();
            }
        }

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

        public void BindData(System.Collections.IEnumerable data)
        {
            lvList.ItemsSource = data;
        }

        public void ClearColumns()
        {
            _gridView.Columns.Clear();
        }

        public void AddColumn(TableColumnDefinition colDef)
        {
            GridViewColumn col = new GridViewColumn();
            col.DisplayMemberBinding = colDef.Binding;
            col.Header = colDef.HeaderName;
            // The width is copied as given; a NaN width lets WPF size the column automatically.
            col.Width = colDef.Width;


            _gridView.Columns.Add(col);
        }
        #endregion


        #region Private Functions

        private ThermalComfortDataStorage GetStorage()
        {
            _storage.SensorBar1Enabled = SensorBar1Enabled.IsEnabled;
            _storage.SensorBar2Enabled = SensorBar2Enabled.IsEnabled;
            _storage.SensorBar3Enabled = SensorBar3Enabled.IsEnabled;

            // The first checked radio wins, and 0 is used if none is checked. Example: if only the
            // third bar is checked, the value is 2.
            _storage.SelectedSensorBar = SensorBar1Enabled.IsChecked == true ? 0 : (SensorBar2Enabled.IsChecked == true ? 1 : (SensorBar3Enabled.IsChecked == true ? 2 : 0));

            // Numeric input values are decimals, so each is converted to double for storage.
            _storage.Clothing = Convert.ToDouble(nudClothing.Value);
            _storage.MetabolicRate = Convert.ToDouble(nudMetabolicRate.Value);
            _storage.ExternalWork = Convert.ToDouble(nudExternalWork.Value);
            _storage.DryBulb = Convert.ToDouble(nudDryBulb.Value);
            _storage.RelativeHumidity = Convert.ToDouble(nudRH.Value);
            _storage.AirFlow = Convert.ToDouble(nudAirFlow.Value);


            return _storage;
        }

        private void SetStorage()
        {
            SensorBar1Enabled.IsEnabled = _storage.SensorBar1Enabled;
            SensorBar2Enabled.IsEnabled = _storage.SensorBar2Enabled;
            SensorBar3Enabled.IsEnabled = _storage.SensorBar3Enabled;

            // A SelectedSensorBar outside 0 to 2 leaves all three radio buttons unchecked.
            SensorBar1Enabled.IsChecked = _storage.SelectedSensorBar == 0;
            SensorBar2Enabled.IsChecked = _storage.SelectedSensorBar == 1;
            SensorBar3Enabled.IsChecked = _storage.SelectedSensorBar == 2;

            // Converting to decimal throws if a stored double is NaN, infinite or beyond the
            // decimal range.
            nudClothing.Value = Convert.ToDecimal(_storage.Clothing);
            nudMetabolicRate.Value = Convert.ToDecimal(_storage.MetabolicRate);

            nudExternalWork.Value = Convert.ToDecimal(_storage.ExternalWork);
            nudDryBulb.Value = Convert.ToDecimal(_storage.DryBulb);

            nudRH.Value = Convert.ToDecimal(_storage.RelativeHumidity);
            nudAirFlow.Value = Convert.ToDecimal(_storage.AirFlow);
        }

        /// <summary>
        /// If a handler throws, its message is shown and the method returns early, so Calculate
        /// stays enabled for a retry. With no subscribers, the button is simply disabled.
        /// </summary>
        private void btnCalculate_Click(object sender, RoutedEventArgs e)
        {
            if (OnCalculatePressed != null)
                try { OnCalculatePressed(this); }
                catch (Exception ex) { MessageBox.Show(ex.Message); return; }

            btnCalculate.IsEnabled = false;
        }
        #endregion

        /// <summary>
        /// Reset also disables Calculate, so the user must change an input before calculating
        /// again.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (OnResetPressed != null)
                try { OnResetPressed(this); }
                catch (Exception ex) { MessageBox.Show(ex.Message); return; }

            btnCalculate.IsEnabled = false;
        }

        private void rb_Clicked(object sender, RoutedEventArgs e)
        {
            // Any radio click marks the inputs as changed and enables Calculate.
            btnCalculate.IsEnabled = true;
        }

        private void nud_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            btnCalculate.IsEnabled = true;
        }
    }
}
