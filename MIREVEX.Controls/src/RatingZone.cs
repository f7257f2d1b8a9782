/*
 * Holds one band of a rating scale: its name, two gradient colours and its range in score units,
 * all fixed at construction. X1 and X2 are pixel positions that RatingControl recomputes on each
 * render. Until the first render they, and the Width derived from them, read 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MIREVEX.Controls
{
    public class RatingZone
    {
        public string Name { get; private set; }
        public Color Color1 { get; private set; }
        public Color Color2 { get; private set; }
        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double X1 { get; set; }
        public double X2 { get; set; }
        public RatingZone()
        {
            Name = string.Empty;
            Color1 = Colors.White;
            Color2 = Colors.White;
            Minimum = 0;
            Maximum = 0;
            X1 = 0;
            X2 = 0;
        }
        public RatingZone(string name, Color color1, Color color2, double minimum, double maximum)
        {
            Name = name;
            Color1 = color1;
            Color2 = color2;
            Minimum = minimum;
            Maximum = maximum;
            X1 = 0;
            X2 = 0;            
        }

        public double Width
        {
            get
            {
                return (X2 - X1);
            }
        }
    }
}
