/*
 * Draws a line from StartPoint to EndPoint on a DynamicDataDisplay plot, with a filled triangular
 * head at EndPoint. The points are in data coordinates and are converted to screen pixels on every
 * update, so the head keeps its pixel size while the plot zooms. A change to any of the four
 * dependency properties triggers UpdateUIRepresentation, which rebuilds the line and head
 * geometries. Both sit in one group returned as DefiningGeometry; an angle change first recomputes
 * the two rotation matrices.
 */
using System;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows.Media;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// 带有箭头的线
    /// </summary>
    public class FilledArrow : ViewportShape
    {
        /// <summary>
        /// 起始点
        /// </summary>
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register(
          "StartPoint", typeof(Point), typeof(FilledArrow), new FrameworkPropertyMetadata(default(Point), OnPointChanged));
        /// <summary>
        /// 终止点
        /// </summary>
        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register(
          "EndPoint", typeof(Point), typeof(FilledArrow), new FrameworkPropertyMetadata(default(Point), OnPointChanged));
        /// <summary>
        /// 箭头长度
        /// </summary>
        public static readonly DependencyProperty ArrowLengthProperty = DependencyProperty.Register(
          "ArrowLength", typeof(double), typeof(FilledArrow), new FrameworkPropertyMetadata(20.0, OnPointChanged));
        /// <summary>
        /// 角度
        /// </summary>
        public static readonly DependencyProperty ArrowAngleProperty = DependencyProperty.Register(
          "ArrowAngle", typeof(double), typeof(FilledArrow), new FrameworkPropertyMetadata(30.0, OnPointChanged));
        /// <summary>
        /// Rotations by plus and minus half of ArrowAngle that turn the back-pointing vector into
        /// the two sides of the head; with the default of 30, each side is 15 degrees off the line.
        /// </summary>
        Matrix leftMatrix;
        Matrix rightMatrix;
        LineGeometry segmentGeometry = new LineGeometry();
        StreamGeometry arrowGeometry = new StreamGeometry();
        /// <summary>
        /// Combines the line and the head so the shape renders both as one geometry.
        /// </summary>
        GeometryGroup geometryGroup = new GeometryGroup();

        public FilledArrow()
        {
            Init();
        }

        public FilledArrow(Point startPoint, Point endPoint)
        {
            // Init runs before the points are set, so the property-change callbacks find the
            // geometries and matrices ready.
            Init();

            StartPoint = startPoint;
            EndPoint = endPoint;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            geometryGroup.Children.Add(segmentGeometry);
            geometryGroup.Children.Add(arrowGeometry);

            arrowGeometry.FillRule = FillRule.EvenOdd;

            // The matrices must exist before the first update, which can come before any angle
            // change.
            SetMatrices();
        }

        private void SetMatrices()
        {
            leftMatrix = Matrix.Identity;
            leftMatrix.Rotate(ArrowAngle / 2);

            rightMatrix = Matrix.Identity;
            rightMatrix.Rotate(-ArrowAngle / 2);
        }
        /// <summary>
        /// 起始点
        /// </summary>
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        /// <summary>
        /// 终止点
        /// </summary>
        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
        /// <summary>
        /// 箭头长度
        /// </summary>
        public double ArrowLength
        {
            get { return (double)GetValue(ArrowLengthProperty); }
            set { SetValue(ArrowLengthProperty, value); }
        }
        /// <summary>
        /// 箭头角度
        /// </summary>
        public double ArrowAngle
        {
            get { return (double)GetValue(ArrowAngleProperty); }
            // The setter recomputes the matrices, but values set through bindings or styles skip
            // it, which is why OnPointChanged also recomputes them for ArrowAngleProperty.
            set { SetValue(ArrowAngleProperty, value); SetMatrices(); }
        }
        /// <summary>
        /// 属性变化时调用
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        protected static void OnPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilledArrow source = (FilledArrow)d;
            if (e.Property == ArrowAngleProperty)
                source.SetMatrices();
            source.UpdateUIRepresentation();
        }
        /// <summary>
        /// 更新图
        /// </summary>
        protected override void UpdateUIRepresentationCore()
        {
            // Without a plotter there is no viewport transform, so nothing is drawn until the
            // shape is attached.
            if (Plotter == null)
                return;

            CoordinateTransform transform = Plotter.Viewport.Transform;
            Point screenPoint = StartPoint.DataToScreen(transform);
            Point screenPoint2 = EndPoint.DataToScreen(transform);

            segmentGeometry.StartPoint = screenPoint;
            segmentGeometry.EndPoint = screenPoint2;

            // Vector from the tip back toward the start, in pixels.
            Vector v = screenPoint - screenPoint2;

            // A long segment gets a head exactly ArrowLength pixels long; a segment no longer than
            // three times that gets a head one fifth of its length. For example, with ArrowLength
            // 20 a 100 px line gets a 20 px head and a 50 px line gets a 10 px head.
            if (v.Length > 3 * ArrowLength)
            {
                v.Normalize();
                v *= ArrowLength;

                // Opening the StreamGeometry replaces its previous figure, so each update redraws
                // the head rather than adding another.
                using (StreamGeometryContext context = arrowGeometry.Open())
                {
                    //point, isFilled, isClosed
                    context.BeginFigure(screenPoint2, true, true);
                    // Each side point is the tip plus the rotated back vector, and the closed,
                    // filled figure forms the triangle.
                    context.LineTo(screenPoint2 + v * leftMatrix, true, true);
                    context.LineTo(screenPoint2 + v * rightMatrix, true, true);
                    context.LineTo(screenPoint2, true, true);
                }
            }
            else
            {
                Vector smallV = 0.2 * v;
                // Same rotation as in the long-segment branch, written with Matrix.Transform.
                Vector smallVLeft = leftMatrix.Transform(smallV);
                Vector smallVRight = rightMatrix.Transform(smallV);

                using (StreamGeometryContext context = arrowGeometry.Open())
                {
                    context.BeginFigure(screenPoint2, true, true);
                    context.LineTo(screenPoint2 + smallVLeft, true, true);
                    context.LineTo(screenPoint2 + smallVRight, true, true);
                    context.LineTo(screenPoint2, true, true);
                }
            }
        }
        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get { return geometryGroup; }
        }
    }
}
