/*
 * Turns a list of spectral results into a colour-mapped waterfall image and draws the matching
 * legend strip, and it also keeps the measurement's display range. A colour table maps integer
 * keys to RGB triples: key 0 is the colour for the loudest values and the last key is for the
 * quietest. SetColorMap builds a fresh table for each scheme from linear bands that MakeGradient
 * writes. The table is built lazily: the ColorScheme getter, GetValueColor and the legend all call
 * EnsureColorTableSetup first, which picks rainbow when no scheme was set.
 */
using System;
using System.Windows.Media.Imaging;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using System.Linq;
using System.Collections.Generic;
using MIREVEX.Localizer;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.SoundProModule
{
    public class SpectralChartEntry : MutExclusiveStorageData
    {
         #region Properties

        public MeasurementIDs MeasurementID
        {
            get;
            set;
        }
        
        /// <summary>
        /// Defaults to 100, with LowRange at 50; BuildSpectralBitmap takes its own range arguments
        /// and does not read these properties.
        /// </summary>
        public double HighRange
        {
            get;
            set;
        }

        public double LowRange
        {
            get;
            set;
        }

        /// <summary>
        /// Used as the number of colour slots the value range is scaled onto and as full channel
        /// intensity in the gradient endpoints; the legend is also this many pixels wide.
        /// </summary>
        private const int NUM_WATERFALL_COLORS = 255;
        /// <summary>
        /// 96 dpi makes one image pixel equal one WPF device-independent unit.
        /// </summary>
        private const double dpi = 96;

        private const double DefaultHighRange = 100.0;
        private const double DefaultLowRange = 50.0;

        public struct ColorStore
        {
            public byte Red;
            public byte Green;
            public byte Blue;

            public static ColorStore Empty = new ColorStore(0, 0, 0);

            public ColorStore(byte red, byte green, byte blue)
            {
                this.Red = red;
                this.Green = green;
                this.Blue = blue;
            }
        }
        /// <summary>
        /// Null until a scheme is set. Keys run contiguously from 0, but how many there are depends
        /// on the scheme (rainbow 252, colour peaks 250, grayscale and black body 255, UV 256), so
        /// lookups clamp against Count rather than NUM_WATERFALL_COLORS.
        /// </summary>
        private Dictionary<int, ColorStore> _colorTable = null;
        private COLOR_SCHEME _currentGradient;

        /// <summary>
        /// Setting the scheme rebuilds the whole table through SetColorMap, so the change affects
        /// every bitmap drawn afterwards.
        /// </summary>
        public COLOR_SCHEME ColorScheme
	    {
		    get 
		    { 
                EnsureColorTableSetup();
                return _currentGradient; 
            }
		    set 
		    { 
                _currentGradient = value; 
                _colorTable = SetColorMap(_currentGradient); 
            }
	    }

        private void EnsureColorTableSetup()
        {
            if (_colorTable == null)
            {
                // Assigning through the property rather than the field is what builds the table.
                ColorScheme = COLOR_SCHEME.RAINBOW;
            }
        }

        #endregion Properties

        #region constructor

        /// <summary>
        /// Starts with a display range of 50 to 100; the colour table is left for the first lookup
        /// to create.
        /// </summary>
        public SpectralChartEntry(MeasurementIDs measurementID, string name, bool enabled)
            : base((int)measurementID, name, false, MIREVEXLocalizer.TranslateString("Measurements"))
        {
            MeasurementID = measurementID;
            HighRange = DefaultHighRange;
            LowRange = DefaultLowRange;
        }

        #endregion constructor

        /// <summary>
        /// Results are read in list order, filterCount per image row from the top, and each one is
        /// drawn as a block filterPixelWidth pixels wide and one pixel tall. No sorting is done
        /// here, so the caller's order decides which row is on top; for example, sorting with
        /// SpectralResults.CompareTo puts the newest row first. Results.Count must be a whole
        /// multiple of filterCount, because the buffer holds only Count/filterCount rows.
        /// </summary>
        public BitmapSource BuildSpectralBitmap(List<SpectralResults> results, int filterPixelWidth, int filterCount, 
            double highRange, double lowRange)
        {
            int groupIndex = 0; // bitmap only uses first in each group
            int lines = results.Count/filterCount;
            int pixelWidth = (filterPixelWidth * filterCount);
            // Each Rgb24 row takes three bytes per pixel plus pixelWidth*3 mod 4 extra bytes; for
            // a width of 10 pixels that is 30 + 2 = 32 bytes.
            int stride = pixelWidth * 3 + (pixelWidth * 3) % 4;
            byte[] rawImage = new byte[stride * lines];
            ColorStore color;

            int x = groupIndex * filterPixelWidth;
            int y = 0;

            // build and fill pixel data one line at a time
            int internalIndex = 0;
            for (int i = 0; i < results.Count; i++)
            {
                SpectralResults _intSpectralResults = results[i];
                color = GetValueColor(_intSpectralResults.LogValue, lowRange, highRange);

                //Fill in each pixel for each filter.
                for (int innerX = 0; innerX < filterPixelWidth; innerX++)
                {
                    // This is the byte offset of the pixel's red byte: three bytes per pixel
                    // across and stride bytes per row down.
                    int pixIndex = x * 3 + (y * stride);

                    rawImage[pixIndex] = color.Red;
                    rawImage[(pixIndex) + 1] = color.Green;
                    rawImage[(pixIndex) + 2] = color.Blue;

                    x++;
                }

                //Increment the line # in the waterfall bitmap after 
                //meeting the # of filters required to complete that line.
                if (internalIndex++ >= (filterCount - 1))
                {
                    // internalIndex is tested before it is incremented, so with filterCount 3 the
                    // third result of a row (index 2) ends it; x then returns to column 0 and y
                    // moves down one row.
                    internalIndex = 0;
                    x = groupIndex * filterPixelWidth;
                    y++;
                }
            }


            // The raw buffer holds red, green and blue bytes for each pixel, which matches Rgb24,
            // so no palette is needed.
            BitmapSource source = BitmapSource.Create(pixelWidth, lines, dpi, dpi, System.Windows.Media.PixelFormats.Rgb24, null, rawImage, stride);
            return source;
        }

        public BitmapSource MakeLegendBitmapSource()
        {
            EnsureColorTableSetup();
            return MakeLegendBitmapSource(_colorTable);
        }

        /// <summary>
        /// Draws a 255 by 1 strip whose rightmost pixel shows key 0, so the legend runs from
        /// quietest on the left to loudest on the right, in the same direction GetValueColor uses.
        /// The stride is 255*3 + 1 = 766 bytes.
        /// </summary>
        public static BitmapSource MakeLegendBitmapSource(
            Dictionary<int, ColorStore> colorTable)
        {
            int lines = 1;
            int pixelWidth = NUM_WATERFALL_COLORS;
            int stride = pixelWidth * 3 + (pixelWidth * 3) % 4;
            byte[] rawImage = new byte[stride * lines];
            ColorStore color;

            for (int x = 0; x < NUM_WATERFALL_COLORS; x++)
            {
                color = ColorStore.Empty;
                // Tables with fewer than 255 entries repeat their last colour; with rainbow's 252
                // keys, x values 252 to 254 reuse key 251 in the three leftmost pixels.
                if (x > colorTable.Count - 1)
                {
                    color = colorTable[colorTable.Count - 1];
                }
                else
                {
                    color = colorTable[(int)x];
                }

                for (int y = 0; y < lines; y++)
                {
                    int pixIndex = (NUM_WATERFALL_COLORS - x - 1) * 3 + (y * stride);
                    rawImage[pixIndex] = color.Red;
                    rawImage[(pixIndex) + 1] = color.Green;
                    rawImage[(pixIndex) + 2] = color.Blue;
                }
            }

            BitmapSource source = BitmapSource.Create(pixelWidth, lines, dpi, dpi, System.Windows.Media.PixelFormats.Rgb24, null, rawImage, stride);
            return source;
        }

        /// <summary>
        /// Values at or above highRange take key 0, and values at or below lowRange take the last
        /// key. Between them, the distance above lowRange is scaled by 255/(highRange-lowRange),
        /// rounded, clamped to the table and counted back from the end, so higher values land on
        /// lower keys.
        /// </summary>
        private ColorStore GetValueColor(double value, double lowRange, double highRange)
        {
            EnsureColorTableSetup();
            double factor = (double)(NUM_WATERFALL_COLORS) / (highRange - lowRange);
            if (factor == 0)
            {
                factor = 1;
            }
            ColorStore colorIndex = ColorStore.Empty;
            if (value >= highRange)
            {
                colorIndex = _colorTable[0];
            }
            else if (value <= lowRange)
            {
                colorIndex = _colorTable[_colorTable.Count-1];
            }
            else
            {
                // Example with a range of 50 to 100 and the 252-key rainbow: factor is 5.1, so
                // value 80 gives 30*5.1 = 153 and key 251-153 = 98; value 99.9 rounds to 254,
                // which is clamped to 251, giving key 0.
                int index = Convert.ToInt32((value - lowRange) * factor);
                if (index >= _colorTable.Count)
                {
                    index = _colorTable.Count - 1;
                }
                if (index < 0)
                {
                    index = 0;
                }
                colorIndex = _colorTable[_colorTable.Count - 1 - index];
            }
            return colorIndex;
        }
        

        /// <summary>
        /// Returns a new table on every call; COLOR_SCHEME.UV and any unlisted scheme both get the
        /// UV table.
        /// </summary>
        public static Dictionary<int, ColorStore> SetColorMap(COLOR_SCHEME colorScheme)
        {
            Dictionary<int, ColorStore> colorTable = new Dictionary<int,ColorStore>();
            switch (colorScheme)
            {
                case COLOR_SCHEME.RAINBOW:
                    InitColorsRainbow(colorTable);
                    break;
                case COLOR_SCHEME.COLOR_PEAKS:
                    InitGrayscaleColorPeaks(colorTable);
                    break;
                case COLOR_SCHEME.GRAYSCALE:
                    InitGrayscale(colorTable);
                    break;
                case COLOR_SCHEME.BLACK_BODY:
                    InitColorsBlackBody(colorTable);
                    break;
                case COLOR_SCHEME.UV:
                default:
                    InitColorsUV(colorTable);
                    break;
            }
            return colorTable; 
        }


         /// <summary>
        /// Creates a classic "rainbow" spectrum to use for the waterfall chart.
        /// </summary>
        private static void InitColorsRainbow(Dictionary<int, ColorStore> colorTable)
        {
            // Six bands of 255/6 = 42 entries fill keys 0 to 251: red to orange, orange to yellow,
            // yellow to green, green to blue, blue to magenta, and magenta to purple, so red marks
            // the loudest values and purple the quietest.
            int stepwidth = (int)(NUM_WATERFALL_COLORS / 6);
            int start = 0;
            MakeGradient(NUM_WATERFALL_COLORS, 0, 0, NUM_WATERFALL_COLORS, 127, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, 127, 0, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, 0, NUM_WATERFALL_COLORS, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(0, NUM_WATERFALL_COLORS, 0, 0, 0, NUM_WATERFALL_COLORS, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(0, 0, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, NUM_WATERFALL_COLORS, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, 0, NUM_WATERFALL_COLORS, 102, 0, 153, stepwidth, start, colorTable);

        }

        /// <summary>
        /// Generates a grayscale gradient waterfall spectrum.
        /// </summary>
        private static void InitGrayscale(Dictionary<int, ColorStore> colorTable)
        {
            // One 255-entry band runs from white at key 0 to black at key 254, so louder values
            // are lighter.
            MakeGradient(NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, 0, 0, NUM_WATERFALL_COLORS, 0, colorTable);
        }


        private static void InitColorsBlackBody(Dictionary<int, ColorStore> colorTable)
        {
            // Three bands of 85 entries, white to yellow, yellow to red and red to black, fill
            // keys 0 to 254.
            int stepwidth = (int)(NUM_WATERFALL_COLORS / 3);

            int start = 0;
            MakeGradient(NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, NUM_WATERFALL_COLORS, 0, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, 0, 0, 0, 0, 0, stepwidth, start, colorTable);

        }

        private static void InitColorsUV(Dictionary<int, ColorStore> colorTable)
        {
                    // Two 128-entry bands fill keys 0 to 255, running from (200,0,255) to blue and
                    // then from blue to black.
                    int stepwidth = 128;

            int start = 0;
            MakeGradient(200, 0, NUM_WATERFALL_COLORS, 0, 0, NUM_WATERFALL_COLORS, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(0, 0, NUM_WATERFALL_COLORS, 0, 0, 0, stepwidth, start, colorTable);

        }


        private static void InitGrayscaleColorPeaks(Dictionary<int, ColorStore> colorTable)
        {
            // The rainbow bands shrink to (255-64)/6 = 31 entries at keys 0 to 185, which leaves a
            // 64-entry gray band at keys 186 to 249, so the quietest values show in gray and only
            // louder ones in colour.
            int grayStepWidth = 64;
            int stepwidth = (int)((NUM_WATERFALL_COLORS - grayStepWidth) / 6);
            int start = 0;
            MakeGradient(NUM_WATERFALL_COLORS, 0, 0, NUM_WATERFALL_COLORS, 127, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, 127, 0, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, 0, NUM_WATERFALL_COLORS, 0, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(0, NUM_WATERFALL_COLORS, 0, 0, 0, NUM_WATERFALL_COLORS, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(0, 0, NUM_WATERFALL_COLORS, NUM_WATERFALL_COLORS, 0, NUM_WATERFALL_COLORS, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(NUM_WATERFALL_COLORS, 0, NUM_WATERFALL_COLORS, 102, 0, 153, stepwidth, start, colorTable);
            start += stepwidth;
            MakeGradient(128, 128, 128, 0, 0, 0, grayStepWidth, start, colorTable);
        }

        /// <summary>
        /// Fills keys start to start+steps-1 with a linear run between the two colours. Each
        /// channel's step is an integer division that truncates toward zero, so the run never
        /// passes the end colour and the byte casts stay in range, but it may stop short of the
        /// end; the last key is therefore set to the exact end colour. Example: white to black over
        /// 255 steps moves by -1 per key, reaching 2 at key 253, and key 254 is then set to 0.
        /// steps must be at least 1.
        /// </summary>
        private static void MakeGradient(int r1, int g1, int b1, int r2, int g2, int b2, int steps, int start, Dictionary<int, ColorStore> colorTable)
        {

            int rdiff = (r2 - r1) / steps;
            int gdiff = (g2 - g1) / steps;
            int bdiff = (b2 - b1) / steps;

            int r = r1;
            int g = g1;
            int b = b1;

            for (int i = 0; i < steps - 1; i++)
            {
                colorTable[start + i] = new ColorStore((byte)r, (byte)g, (byte)b);
                r += rdiff;
                g += gdiff;
                b += bdiff;
            }
            colorTable[start + steps - 1] = new ColorStore((byte)r2, (byte)g2, (byte)b2);
        }
    }
}
