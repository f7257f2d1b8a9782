/*
 * Draws one fixed-size ellipse around each point of a set of data points on a DynamicDataDisplay
 * plot, all as a single WPF shape. Changing Centers, RadiusX or RadiusY requests a redraw through
 * the base class. The redraw rebuilds a GeometryGroup by mapping each point through the optional
 * DataTransform and then the plotter's data-to-screen transform. That group is the shape's
 * defining geometry.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using MIREVEX.CommonClasses;
using MIREVEX.Controls;

namespace MIREVEX.BaseModule
{
  /// <summary>Represents an ellipse whose centers are defined by list of points.
  /// Radius are specified in pixels.</summary>
  public class EllipseShape : ViewportShape
  {
    public EllipseShape()
    {
    }

    /// <summary>
    /// Nonzero fill keeps the area where ellipses overlap filled; under EvenOdd that area would be
    /// left empty.
    /// </summary>
    private GeometryGroup _geometryGroup = new GeometryGroup() { FillRule = FillRule.Nonzero };

    protected GeometryGroup Geometry
    {
      get { return _geometryGroup; }
    }

    /// <summary>Gets or sets a DataTransform, applied to this follower.</summary>
    public DataTransform DataTransform { get; set; }

    /// <summary>
    /// Returning the shared group lets one Stroke and Fill apply to every ellipse, so a redraw only
    /// has to rebuild the group's children.
    /// </summary>
    protected override Geometry DefiningGeometry
    {
      get { return _geometryGroup; }
    }

    /// <summary>Data source this follower is bound to.</summary>
    public static readonly DependencyProperty CentersProperty = DependencyProperty.Register(
      "Centers", typeof(HashSet<IndexedPoint>), typeof(EllipseShape), new PropertyMetadata(null, OnCenterChanged));

    /// <summary>
    /// The callback fires only when a different set is assigned, so adding points to the current
    /// set in place does not redraw.
    /// </summary>
    public HashSet<IndexedPoint> Centers
    {
      get { return (HashSet<IndexedPoint>)GetValue(CentersProperty); }
      set { SetValue(CentersProperty, value); }
    }

    private static void OnCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      EllipseShape shape = (EllipseShape)d;
      shape.OnValueChanged();
    }


    /// <summary>
    /// Radii are screen pixels, applied after the point is transformed, so ellipses keep their size
    /// when the plot zooms; the default is 2.
    /// </summary>
    public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register(
      "RadiusX", typeof(double), typeof(EllipseShape), new PropertyMetadata(2.0, OnRadiusXChanged));

    public double RadiusX
    {
      get { return (double)GetValue(RadiusXProperty); }
      set { SetValue(RadiusXProperty, value); }
    }

    private static void OnRadiusXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      EllipseShape shape = (EllipseShape)d;
      shape.OnValueChanged();
    }


    public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register(
      "RadiusY", typeof(double), typeof(EllipseShape), new PropertyMetadata(2.0, OnRadiusYChanged));

    public double RadiusY
    {
      get { return (double)GetValue(RadiusYProperty); }
      set { SetValue(RadiusYProperty, value); }
    }

    private static void OnRadiusYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      EllipseShape shape = (EllipseShape)d;
      shape.OnValueChanged();
    }

    public static readonly List<IndexedPoint> Empty = new List<IndexedPoint>();

    protected virtual void OnValueChanged()
    {
      UpdateUIRepresentation();
    }

    protected override void UpdateUIRepresentationCore()
    {
      // Clearing first drops the ellipses of points no longer in Centers; a null Centers leaves
      // the shape empty.
      _geometryGroup.Children.Clear();

      if (Centers != null)
      {
        CoordinateTransform transform = Plotter.Viewport.Transform;
        Point center;

        foreach (IndexedPoint ip in Centers)
        {
          center = new Point(ip.X, ip.Y);
          if (DataTransform != null)
          {
            // Example: a point (3,4) is first mapped by DataTransform into viewport coordinates,
            // then converted to pixels by the viewport transform, and the ellipse is centred on
            // that pixel position.
            center = DataTransform.DataToViewport(center);
          }
          center = transform.DataToScreen(center);
          
          EllipseGeometry ellipseGeom = new EllipseGeometry()
          {
            RadiusX = RadiusX,
            RadiusY = RadiusY,
            Center = center
          };

          _geometryGroup.Children.Add(ellipseGeom);


        }
      }
    }
  }
}
