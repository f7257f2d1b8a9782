// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the viewport of a Plotter2D. It
// holds the visible data rectangle and the output (the central area's rectangle on screen), and every visible
// rectangle that is set passes through the constraints, in the order they were added.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public enum Viewport2DPanningState
    {
        None,
        Start
    }

    public class Viewport2D : DependencyObject
    {
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible", typeof(DataRect), typeof(Viewport2D),
            new PropertyMetadata(new DataRect(0, 0, 1, 1), OnVisibleChanged, CoerceVisible));

        private readonly Plotter2D _plotter;
        private readonly FrameworkElement _host;
        private readonly ObservableCollection<ViewportConstraints.ViewportConstraint> _constraints = new ObservableCollection<ViewportConstraints.ViewportConstraint>();
        private Rect _output;

        internal Viewport2D(Plotter2D plotter, FrameworkElement host)
        {
            _plotter = plotter;
            _host = host;
            _host.SizeChanged += (sender, e) => UpdateOutput(false);
            // A constraint added or removed applies at once to the rectangle last asked for.
            _constraints.CollectionChanged += (sender, e) => CoerceValue(VisibleProperty);
        }

        /// <summary>Raised when Visible or Output changes.</summary>
        public event EventHandler<ExtendedPropertyChangedEventArgs> PropertyChanged;

        public DataRect Visible
        {
            get { return (DataRect)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>The central area's rectangle, in its own coordinates.</summary>
        public Rect Output
        {
            get { return _output; }
        }

        /// <summary>The transform between data coordinates and Output, for the current Visible.</summary>
        public CoordinateTransform Transform
        {
            get { return new CoordinateTransform(Visible, _output); }
        }

        public ObservableCollection<ViewportConstraints.ViewportConstraint> Constraints
        {
            get { return _constraints; }
        }

        public Viewport2DPanningState PanningState { get; set; }

        /// <summary>Sets Visible to the bounds of the data of the plotter's graphs; with no data Visible stays.</summary>
        public void FitToView()
        {
            DataRect? bounds = null;
            foreach (IViewportContent content in _plotter.Children.OfType<IViewportContent>())
            {
                bounds = DataRect.Union(bounds, content.GetContentBounds());
            }
            if (bounds.HasValue)
            {
                Visible = bounds.Value;
            }
            else
            {
                CoerceValue(VisibleProperty);
            }
        }

        /// <summary>Takes the host's current size as Output; raises PropertyChanged when it changed or when forced.</summary>
        internal void UpdateOutput(bool force)
        {
            Rect output = new Rect(0, 0, _host.ActualWidth, _host.ActualHeight);
            Rect oldOutput = _output;
            if (force || output != oldOutput)
            {
                _output = output;
                RaisePropertyChanged("Output", oldOutput, output);
            }
        }

        private void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            EventHandler<ExtendedPropertyChangedEventArgs> handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new ExtendedPropertyChangedEventArgs(propertyName, oldValue, newValue));
            }
        }

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Viewport2D)d).RaisePropertyChanged("Visible", e.OldValue, e.NewValue);
        }

        private static object CoerceVisible(DependencyObject d, object baseValue)
        {
            Viewport2D viewport = (Viewport2D)d;
            DataRect previous = viewport.Visible;
            DataRect proposed = (DataRect)baseValue;
            foreach (ViewportConstraints.ViewportConstraint constraint in viewport._constraints)
            {
                proposed = constraint.Apply(previous, proposed, viewport);
            }
            return proposed;
        }
    }

    /// <summary>Tells which property of a viewport changed, with its old and new value.</summary>
    public class ExtendedPropertyChangedEventArgs : EventArgs
    {
        public ExtendedPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>A plotter element with data in the viewport, whose bounds FitToView takes in.</summary>
    internal interface IViewportContent
    {
        /// <summary>The data rectangle that holds all of the element's data, or null when it has none.</summary>
        DataRect? GetContentBounds();
    }
}
