/*
 * Picks a time of day or a duration as hours, minutes and seconds. SelectedTime holds the whole
 * value (bindable); SelectedHour, SelectedMinute and SelectedSecond read and set its parts. Each
 * change raises the routed SelectedTimeChanged event with the old and the new time.
 */
using System.Windows;
using System.Windows.Controls;
using MIREVEX.CommonClasses;

namespace MIREVEX.Controls
{
    public partial class TimePicker : UserControl
    {
        /// <summary>
        /// Shows SelectedTime in three part controls (_hours, _minutes, _seconds) and keeps the two
        /// sides in step. A new SelectedTime is copied into the parts, and a change in any part
        /// rebuilds SelectedTime from all three. _showingTime is true only during that copy, so the
        /// copy does not feed back.
        /// </summary>
        private bool _showingTime;

        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", typeof(ALLELINTimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(new ALLELINTimeSpan(0, 0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TimePicker));

        public TimePicker()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        public ALLELINTimeSpan SelectedTime
        {
            get { return (ALLELINTimeSpan)GetValue(SelectedTimeProperty); }
            // Null becomes zero time, so the part getters never read from a null value.
            set { SetValue(SelectedTimeProperty, value ?? new ALLELINTimeSpan(0, 0, 0)); }
        }

        public int SelectedHour
        {
            get { return SelectedTime.Hours; }
            // Each part setter rebuilds the whole value from the new part and the other two
            // current parts, so one set gives one change.
            set { SelectedTime = new ALLELINTimeSpan(value, SelectedMinute, SelectedSecond); }
        }

        public int SelectedMinute
        {
            get { return SelectedTime.Minutes; }
            set { SelectedTime = new ALLELINTimeSpan(SelectedHour, value, SelectedSecond); }
        }

        public int SelectedSecond
        {
            get { return SelectedTime.Seconds; }
            set { SelectedTime = new ALLELINTimeSpan(SelectedHour, SelectedMinute, value); }
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (TimePicker)d;
            var time = (ALLELINTimeSpan)e.NewValue;
            // While this is set, part changes do not rebuild the time. Without it, setting _hours
            // first would rebuild from the new hour and the old minutes and seconds. For example,
            // going from 1:30:00 to 2:45:10 would pass through 2:30:00.
            picker._showingTime = true;
            picker._hours.Value = time.Hours;
            picker._minutes.Value = time.Minutes;
            picker._seconds.Value = time.Seconds;
            picker._showingTime = false;
            // Raised after all three parts show the new time. Handlers receive a plain
            // RoutedEventArgs and must cast it to read OldTime and NewTime.
            picker.RaiseEvent(new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent) { OldTime = (ALLELINTimeSpan)e.OldValue, NewTime = time });
        }

        private void Part_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Marks the part's bubbling ValueChanged as handled, so outer listeners do not see it
            // as a decimal change.
            e.Handled = true;
            // The null checks skip part changes that arrive while the named parts are not all
            // assigned yet. The int casts drop any fraction a part holds.
            if (!_showingTime && _hours != null && _minutes != null && _seconds != null)
                SelectedTime = new ALLELINTimeSpan((int)_hours.Value, (int)_minutes.Value, (int)_seconds.Value);
        }
    }
}
