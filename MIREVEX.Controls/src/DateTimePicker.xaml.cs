/*
 * Picks a date and a time of day. DateTimeSelected holds the whole value (bindable); each change
 * raises the routed DateTimeSelectedChanged event with the old and the new value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.CommonClasses;

namespace MIREVEX.Controls
{
    public partial class DateTimePicker : UserControl
    {
        /// <summary>
        /// True while ShowDateTime writes the two inner controls, so the change events they raise
        /// do not run TakeDateTime and write back a half-updated value, such as the new date with
        /// the old time.
        /// </summary>
        private bool _showingDateTime;

        /// <summary>
        /// The default DateTime.Today is taken once, at registration, not when each picker is
        /// created.
        /// </summary>
        public static readonly DependencyProperty DateTimeSelectedProperty = DependencyProperty.Register("DateTimeSelected", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeSelectedChanged));

        public static readonly RoutedEvent DateTimeSelectedChangedEvent = EventManager.RegisterRoutedEvent("DateTimeSelectedChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(DateTimePicker));

        public DateTimePicker()
        {
            InitializeComponent();
            // The change callback does not run for the default value, so the controls are filled
            // here.
            ShowDateTime(DateTimeSelected);
        }

        public event RoutedEventHandler DateTimeSelectedChanged
        {
            add { AddHandler(DateTimeSelectedChangedEvent, value); }
            remove { RemoveHandler(DateTimeSelectedChangedEvent, value); }
        }

        public DateTime DateTimeSelected
        {
            get { return (DateTime)GetValue(DateTimeSelectedProperty); }
            set { SetValue(DateTimeSelectedProperty, value); }
        }

        private static void OnDateTimeSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            picker.ShowDateTime((DateTime)e.NewValue);
            picker.RaiseEvent(new DateTimeSelectedChangedRoutedEventArgs(DateTimeSelectedChangedEvent) { OldDate = (DateTime)e.OldValue, NewDate = (DateTime)e.NewValue });
        }

        private void ShowDateTime(DateTime value)
        {
            _showingDateTime = true;
            _date.SelectedDate = value.Date;
            // Only hours, minutes and seconds are shown; fractions of a second in the value are
            // not.
            _time.SelectedTime = new ALLELINTimeSpan(value.Hour, value.Minute, value.Second);
            _showingDateTime = false;
        }

        private void TakeDateTime()
        {
            if (_showingDateTime)
                return;
            // A cleared date keeps the current date rather than failing. The time is added to
            // midnight of that date: if TotalSeconds is 52215, the result is 14:30:15 on the
            // chosen day.
            DateTime date = _date.SelectedDate ?? DateTimeSelected.Date;
            DateTimeSelected = date.Date.AddSeconds(_time.SelectedTime.TotalSeconds);
        }

        private void _date_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handled stops the inner control's event from bubbling out of the picker; callers
            // listen to DateTimeSelectedChanged instead.
            e.Handled = true;
            TakeDateTime();
        }

        private void _time_SelectedTimeChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TakeDateTime();
        }
    }
}
