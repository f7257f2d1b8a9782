/*
 * Routed event arguments for a date selection change, carrying both the previous and the newly
 * selected date.
 */
using System;
using System.Windows;

namespace MIREVEX.Controls
{
    public class DateTimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public DateTime NewDate { get; set; }
        public DateTime OldDate { get; set; }

        public DateTimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }
}
