// Stand-in for the markers assembly of the third-party chart library DynamicDataDisplay, which no package registry
// serves. A marker chart shows one element per item of ItemsSource, made from MarkerTemplate with the item as its
// DataContext. The element's root places itself through the ViewportPanel attached properties (X, Y, and
// ViewportWidth/ViewportHeight for a bar's extent in data units), usually bound to the item's values. The elements
// are made anew when ItemsSource, its contents or MarkerTemplate change.
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Markers
{
    public abstract class MarkerChart : ViewportHostPanel
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(MarkerChart), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty MarkerTemplateProperty = DependencyProperty.Register(
            "MarkerTemplate", typeof(DataTemplate), typeof(MarkerChart), new FrameworkPropertyMetadata(null, OnMarkerTemplateChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate MarkerTemplate
        {
            get { return (DataTemplate)GetValue(MarkerTemplateProperty); }
            set { SetValue(MarkerTemplateProperty, value); }
        }

        private void RebuildMarkers()
        {
            Children.Clear();
            if (ItemsSource == null || MarkerTemplate == null)
            {
                return;
            }
            foreach (object item in ItemsSource)
            {
                FrameworkElement marker = MarkerTemplate.LoadContent() as FrameworkElement;
                if (marker != null)
                {
                    marker.DataContext = item;
                    Children.Add(marker);
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildMarkers();
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MarkerChart chart = (MarkerChart)d;
            INotifyCollectionChanged oldCollection = e.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= chart.OnCollectionChanged;
            }
            INotifyCollectionChanged newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += chart.OnCollectionChanged;
            }
            chart.RebuildMarkers();
        }

        private static void OnMarkerTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MarkerChart)d).RebuildMarkers();
        }
    }
}
