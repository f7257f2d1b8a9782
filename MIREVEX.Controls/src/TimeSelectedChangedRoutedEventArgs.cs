/*
 * Routed event arguments carrying the previous and newly selected time when a time selection
 * changes; both start unset.
 */
using MIREVEX.CommonClasses;
using System.Windows;

namespace MIREVEX.Controls
{
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        
        public ALLELINTimeSpan NewTime { get; set; }
        public ALLELINTimeSpan OldTime { get; set; }

        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
            
            
        }

        

    }

}
