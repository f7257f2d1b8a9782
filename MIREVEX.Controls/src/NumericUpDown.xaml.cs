/*
 * A number box with up and down buttons. Value is a decimal kept within Minimum and Maximum (no
 * limit unless they are set); the buttons add or take away Increment, and typed text is taken on
 * Enter or when the box loses focus (text that is not a number puts the value back). Each change
 * of Value raises the routed ValueChanged event with the old and the new value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MIREVEX.Controls
{
    public partial class NumericUpDown : UserControl
    {
        private decimal _minimum = decimal.MinValue;
        private decimal _maximum = decimal.MaxValue;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(NumericUpDown));

        public NumericUpDown()
        {
            InitializeComponent();
            Increment = 1m;
            ShowValue();
        }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                CoerceValue(ValueProperty);
            }
        }

        public decimal Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                CoerceValue(ValueProperty);
            }
        }

        public decimal Increment { get; set; }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (NumericUpDown)d;
            return Math.Max(control._minimum, Math.Min(control._maximum, (decimal)value));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)d;
            control.ShowValue();
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            _textBox.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private void TakeText()
        {
            decimal typed;
            if (decimal.TryParse(_textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out typed))
                Value = typed;
            ShowValue();
        }

        private void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TakeText();
        }

        private void _textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                TakeText();
        }

        private void _upButton_Click(object sender, RoutedEventArgs e)
        {
            TakeText();
            Value = Math.Min(_maximum - Increment, Value) + Increment;
        }

        private void _downButton_Click(object sender, RoutedEventArgs e)
        {
            TakeText();
            Value = Math.Max(_minimum + Increment, Value) - Increment;
        }
    }
}
