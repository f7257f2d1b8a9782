// Stand-in for the RTF builder source library (not served by any registry): builds a Rich Text Format document
// through fluent calls; ToString() gives the whole document. Only the members that MIREVEX calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace RTF
{
    public abstract class RTFBuilderbase
    {
        #region Private Variables

        // A letter page with one-inch margins leaves 6.5 inches of text width.
        const int TextWidthInTwips = 9360;
        const int DefaultFontSizeInPoints = 10;

        readonly StringBuilder _body = new StringBuilder();
        readonly List<Color> _colors = new List<Color>();

        #endregion

        #region Public Methods

        /// <summary>Sets the size of the text that follows, in points.</summary>
        public RTFBuilderbase FontSize(int points)
        {
            _body.Append(@"\fs").Append(points * 2).Append(' ');
            return this;
        }

        /// <summary>Sets the font of the text that follows.</summary>
        public RTFBuilderbase Font(RTFFont font)
        {
            _body.Append(@"\f").Append((int)font).Append(' ');
            return this;
        }

        public RTFBuilderbase Append(string text)
        {
            AppendText(text);
            return this;
        }

        /// <summary>Appends the text and a line break.</summary>
        public RTFBuilderbase AppendLine(string text)
        {
            AppendText(text);
            _body.Append(@"\line ");
            return this;
        }

        /// <summary>Ends the current paragraph.</summary>
        public RTFBuilderbase AppendPara()
        {
            _body.Append(@"\par ");
            return this;
        }

        /// <summary>Returns paragraph and character formatting to the defaults.</summary>
        public RTFBuilderbase Reset()
        {
            _body.Append(@"\pard\plain\f0\fs").Append(DefaultFontSizeInPoints * 2).Append(' ');
            return this;
        }

        /// <summary>
        /// Writes a table row with the given cells: yields once per cell, and what the caller appends then is the
        /// cell's text.
        /// </summary>
        public IEnumerable<RTFBuilderbase> EnumerateCells(RTFRowDefinition row, RTFCellDefinition[] cells)
        {
            _body.Append(@"\trowd").Append(HorizontalAlignment(row.Alignment).Replace(@"\q", @"\trq"));
            _body.Append(@"\trftsWidth2\trwWidth").Append(row.Width * 50);
            AppendPadding(@"\trpadd", @"\trpaddf", row.Padding);
            if (row.BorderSide == RTFBorderSide.All)
            {
                AppendBorders(@"\trbrdr", row.BorderWidth, row.BorderColor);
            }

            int rightEdge = 0;
            foreach (RTFCellDefinition cell in cells)
            {
                _body.Append(cell.Alignment == RTFAlignment.TopLeft ? @"\clvertalt" : @"\clvertalc");
                AppendPadding(@"\clpad", @"\clpadf", cell.Padding);
                if (cell.BorderSide == RTFBorderSide.All)
                {
                    AppendBorders(@"\clbrdr", cell.BorderWidth, cell.BorderColor);
                }
                rightEdge += cell.Width * TextWidthInTwips / 100;
                _body.Append(@"\cellx").Append(rightEdge);
            }
            _body.Append(' ');

            foreach (RTFCellDefinition cell in cells)
            {
                _body.Append(@"\pard\intbl").Append(HorizontalAlignment(cell.Alignment)).Append(' ');
                yield return this;
                _body.Append(@"\cell ");
            }
            _body.Append(@"\row\pard ");
        }

        /// <summary>The whole RTF document.</summary>
        public override string ToString()
        {
            StringBuilder document = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl");
            foreach (RTFFont font in Enum.GetValues(typeof(RTFFont)))
            {
                document.Append(@"{\f").Append((int)font).Append(@"\fnil ").Append(font).Append(";}");
            }
            document.Append(@"}{\colortbl;");
            foreach (Color color in _colors)
            {
                document.Append(@"\red").Append(color.R).Append(@"\green").Append(color.G).Append(@"\blue").Append(color.B).Append(';');
            }
            document.Append(@"}\paperw12240\paperh15840\margl1440\margr1440\margt1440\margb1440\f0\fs").Append(DefaultFontSizeInPoints * 2).Append(' ');
            document.Append(_body);
            document.Append('}');
            return document.ToString();
        }

        #endregion

        #region Private Methods

        private void AppendText(string text)
        {
            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '\\': _body.Append(@"\\"); break;
                    case '{': _body.Append(@"\{"); break;
                    case '}': _body.Append(@"\}"); break;
                    case '\t': _body.Append(@"\tab "); break;
                    case '\n': _body.Append(@"\line "); break;
                    case '\r': break;
                    default:
                        if (c > 127)
                            _body.Append(@"\u").Append((short)c).Append('?');
                        else
                            _body.Append(c);
                        break;
                }
            }
        }

        private void AppendPadding(string keyword, string unitKeyword, Padding padding)
        {
            // The unit 3 means twips.
            _body.Append(keyword).Append('l').Append(padding.Left).Append(unitKeyword).Append("l3");
            _body.Append(keyword).Append('t').Append(padding.Top).Append(unitKeyword).Append("t3");
            _body.Append(keyword).Append('r').Append(padding.Right).Append(unitKeyword).Append("r3");
            _body.Append(keyword).Append('b').Append(padding.Bottom).Append(unitKeyword).Append("b3");
        }

        private void AppendBorders(string keyword, int width, Color color)
        {
            int colorIndex = _colors.FindIndex(c => c.ToArgb() == color.ToArgb());
            if (colorIndex < 0)
            {
                _colors.Add(color);
                colorIndex = _colors.Count - 1;
            }
            foreach (char side in "tlbr")
            {
                _body.Append(keyword).Append(side).Append(@"\brdrs\brdrw").Append(width).Append(@"\brdrcf").Append(colorIndex + 1);
            }
        }

        private static string HorizontalAlignment(RTFAlignment alignment)
        {
            switch (alignment)
            {
                case RTFAlignment.MiddleCenter:
                    return @"\qc";
                case RTFAlignment.MiddleRight:
                    return @"\qr";
                default:
                    return @"\ql";
            }
        }

        #endregion
    }
}
