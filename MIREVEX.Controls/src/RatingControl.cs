/*
 * Draws a horizontal rating bar split into coloured zones, fills it up to the current score and
 * labels the zone boundaries beneath it. Zones carry ranges in score units. On each render,
 * AdjustZoneWidths converts those ranges into pixel positions stored on the zones, and
 * DrawRatingBar and DrawRatingValue then read those positions, so the conversion must come first.
 * The Score, Minimum, Maximum and UseLog setters invalidate the visual to force a new render.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using System.Threading;

namespace MIREVEX.Controls
{
    public class RatingControl : UIElement
    {
        
        

        /// <summary>
        /// Height in pixels of the bar strip at the top of the control; the value labels go below
        /// it.
        /// </summary>
        private const int DefaultBarHeight = 26;
        private const string FontName = "Tahoma";
        /// <summary>
        /// A public field, so changing it does not trigger a redraw on its own.
        /// </summary>
        public int BarHeight = DefaultBarHeight;
        private RatingZoneList _zoneList = new RatingZoneList();
        private Boolean _useLog;
        private double _score;
        private double _minimum;
        private double _maximum = 1.0;

        /// <summary>
        /// Defaults to five adjacent zones spanning 0 to 1, matching the default Minimum and
        /// Maximum, with a score of 0.68 that ends inside the Good zone.
        /// </summary>
        public RatingControl()
        {
            RatingZones.Add(new RatingZone("Bad", Colors.Red, Colors.Tomato, 0, 0.3));
            RatingZones.Add(new RatingZone("Poor", Colors.DarkOrange, Colors.Orange, 0.3, 0.45));
            RatingZones.Add(new RatingZone("Fair", Colors.Gold, Colors.Yellow, 0.45, 0.6));
            RatingZones.Add(new RatingZone("Good", Colors.LawnGreen, Colors.GreenYellow, 0.6, 0.75));
            RatingZones.Add(new RatingZone("Best", Colors.Green, Colors.ForestGreen, 0.75, 1.0));
            _score = 0.68;
        }
        /// <summary>
        /// Adding zones to or removing them from this list does not by itself trigger a redraw.
        /// </summary>
        public RatingZoneList RatingZones
        {
            get { return _zoneList; }
        }
        public Boolean UseLog
        {
            get { return _useLog; }
            set
            {
                _useLog = value;
                InvalidateVisual();
            }
        }
        public double Score
        {
            get { return _score; }
            set
            {
                _score = value;
                InvalidateVisual();
            }
        }
        public double Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                InvalidateVisual();
            }
        }
        public double Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                InvalidateVisual();
            }
        }
        /// <summary>
        /// Maps each zone's score range linearly onto the bar: with width 200, range 0 to 1 and a
        /// zone of 0.3 to 0.45, X1 = 0.3 * 200 / 1 = 60 and X2 = 90. UseLog plays no part here, so
        /// zone geometry is always linear.
        /// </summary>
        private void AdjustZoneWidths(double width, double xOffset)
        {
            // Calculate span that equates pixel width
            // pixel width / our min/max range.

            double range = _maximum - _minimum;
            double widthRange = width;

            foreach (RatingZone zone in _zoneList)
            {
                double i = zone.Minimum - _minimum;
                zone.X1 = i * widthRange / range + xOffset;

                double j = zone.Maximum - _minimum;
                zone.X2 = j * widthRange / range + xOffset;
            }
        }
        private void DrawRatingBar(DrawingContext drawingContext, Rect barRectangle)
        {
            // Calculate span that equates pixel width
            // pixel width / our min/max range.

            double range = _maximum - _minimum;
            double widthRange = barRectangle.Width;
            // A NaN score is treated as an offset of zero, so no zone is filled.
            double score = Double.IsNaN(Score) ? 0 : _score - _minimum;
            double scoreX = 0;

            // With a zero range, scoreX stays 0 and no zone gets filled.
            if (range != 0.0)
            {
                // Example: a score of 0.68 with range 1 and width 200 gives scoreX = 136.
                scoreX = (score * widthRange) / range;
            }
            foreach (RatingZone zone in _zoneList)
            {
                // Get zone's left (x1)
                double x1 = zone.X1;
                // Get zone's width
                double w = zone.Width;

                // Clip zone length when it goes past our score.
                // If x1 + w, that is the right side of the bar
                // goes past the score then make the width
                // equal the score.
                if (scoreX < x1 + w)
                {
                    w = scoreX - x1;
                }
                if (w > 0)
                {
                    // Vertical gradient with Color1 at the top and bottom and Color2 in the
                    // middle.
                    LinearGradientBrush brush = new LinearGradientBrush();
                    brush.StartPoint = new Point(.5, 0);
                    brush.EndPoint = new Point(.5, 1);
                    brush.GradientStops.Add(new GradientStop(zone.Color1, 0.0));
                    brush.GradientStops.Add(new GradientStop(zone.Color2, 0.5));
                    brush.GradientStops.Add(new GradientStop(zone.Color1, 1.0));
                    Rect r = new Rect(x1, barRectangle.Top, w, barRectangle.Height);
                    drawingContext.DrawRectangle(brush, new Pen(Brushes.Transparent, 0.0), r);
                }

                // Zone names are drawn for every zone, filled or not, centred horizontally in the
                // zone's full width and vertically in the bar.
                FormattedText text = CreateFormattedText(zone.Name, 12, "Verdana", FontWeights.Bold);

                double textHeight = text.Height;
                double textWidth = text.Width;
                Rect textRect = new Rect(x1 + ((zone.Width - textWidth) / 2), barRectangle.Top + ((barRectangle.Height - textHeight) / 2), zone.Width, barRectangle.Height);

                drawingContext.DrawText(text, textRect.TopLeft);

                Pen p = new Pen(Brushes.Black, 1);
                p.DashStyle = DashStyles.Dot;

                Rect zoneRect = new Rect(x1, barRectangle.Top, zone.Width, barRectangle.Height);
                // A dotted divider marks each zone's left edge, except where a zone starts at the
                // bar's left edge.
                if (zoneRect.Left != barRectangle.Left)
                {
                    drawingContext.DrawLine(p, new Point(zoneRect.Left, zoneRect.Top),
                        new Point(zoneRect.Left, zoneRect.Bottom));
                }
            }
        }
        /// <summary>
        /// Measures and shapes text with the current thread's culture, left-to-right flow and a
        /// black brush.
        /// </summary>
        static FormattedText CreateFormattedText(string text, double fontSize, string fontFamilyName, FontWeight weight)
        {
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            Typeface fontFace = new Typeface(new FontFamily(fontFamilyName), FontStyles.Normal, weight, FontStretches.Normal);

            FormattedText ft = new FormattedText(text, ci, FlowDirection.LeftToRight, fontFace, fontSize, Brushes.Black);

            return (ft);
        }
        /// <summary>
        /// Writes each zone's upper bound below the bar, centred on its X2; the zone that starts at
        /// Minimum also gets its lower bound.
        /// </summary>
        private void DrawRatingValue(DrawingContext drawingContext, Rect barRectangle)
        {
            foreach (RatingZone zone in _zoneList)
            {
                string max = FormatValue(zone.Maximum);
                FormattedText ft = CreateFormattedText(max, 10, "Verdana", FontWeights.Normal);
                double height = this.RenderSize.Height;
                double width = this.RenderSize.Width;
                double minWidth = ft.Width;
                Rect valueRect = new Rect(zone.X2 - (minWidth / 2), barRectangle.Bottom, minWidth, this.RenderSize.Height - barRectangle.Height);
                // A label that would run past the control's right edge is instead right-aligned to
                // X2, as happens for a last zone ending at the bar's end.
                if (valueRect.Right > width)
                {
                    valueRect = new Rect(zone.X2 - minWidth, barRectangle.Bottom, minWidth, height - barRectangle.Height);
                }

                drawingContext.DrawText(ft, valueRect.TopLeft);


                // Only a zone whose Minimum exactly equals the control's Minimum gets its lower
                // bound printed, left-aligned at X1.
                if (zone.Minimum == this.Minimum)
                {
                    max = FormatValue(zone.Minimum);
                    ft = CreateFormattedText(max, 10, "Verdana", FontWeights.Normal);
                    minWidth = ft.Width;
                    valueRect = new Rect(zone.X1 , barRectangle.Bottom, minWidth, height - barRectangle.Height);
                    drawingContext.DrawText(ft, valueRect.TopLeft);
                }

            }

        }

        /// <summary>
        /// With UseLog the label shows 1 + log10(val) to two decimals in the current culture's
        /// format, so 0.1 gives 0.00, 0.3 gives 0.48 and 1.0 gives 1.00. Values of zero or below
        /// print as 0.00. Without UseLog the value itself is printed, so 0.45 shows as 0.45.
        /// </summary>
        private string FormatValue(double val)
        {
            string output = string.Empty;
            if (UseLog && val > 0)
            {
                output = string.Format("{0:0.00}", 1.0 + Math.Log(val, 10.0));
            }
            else if (UseLog)
            {
                output = string.Format("{0:0.00}", 0.0);
            }
            else
            {
                output = string.Format("{0:0.00}", val);
            }
            return output;

        }
        /// <summary>
        /// Paints a white background with a 2-pixel black border over the whole render size, then
        /// draws the bar and labels on top of it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = new Pen(Brushes.Black, 2);
            Rect rect = new Rect(new Point(0, 0), RenderSize);

            drawingContext.DrawRectangle(System.Windows.Media.Brushes.White, pen, rect);

            Rect barRect = new Rect(0, 0, rect.Width, BarHeight);
            // Zones must be positioned here before either drawing pass reads X1 and X2.
            AdjustZoneWidths(barRect.Width, 0.0);
            DrawRatingBar(drawingContext, barRect);
            DrawRatingValue(drawingContext, barRect);
        }
    }
}
