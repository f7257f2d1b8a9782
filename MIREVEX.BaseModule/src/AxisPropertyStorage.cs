using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Class to hold the property information of a given GeneralAxis.
    /// </summary>
    public class AxisPropertyStorage
    {
        /// <summary>
        /// The name of the xml element that contains the axis settings information.
        /// </summary>
        public static readonly string AxisInfoElementName = "AxisInfo";
        /// <summary>
        /// The name of the xml attribute that contains the axis' name.
        /// </summary>
        public static readonly string AxisNameAttributeName = "Name";
        /// <summary>
        /// The name of the xml attribute that contains the axis' title.
        /// </summary>
        public static readonly string TitleAttributeName = "Title";
        /// <summary>
        /// The name of the xml attribute that contains the axis' FontFamily.
        /// </summary>
        public static readonly string FontFamilyAttributeName = "FontFamily";
        /// <summary>
        /// The name of the xml attribute that contains the axis' FontStyle.
        /// </summary>
        public static readonly string FontStyleAttributeName = "FontStyle";
        /// <summary>
        /// The name of the xml attribute that contains the axis' FontWeight.
        /// </summary>
        public static readonly string FontWeightAttributeName = "FontWeight";
        /// <summary>
        /// The name of the xml attribute that contains the axis' FontSize.
        /// </summary>
        public static readonly string FontSizeAttributeName = "FontSize";
        /// <summary>
        /// The name of the xml attribute that contains the axis' background color.
        /// </summary>
        public static readonly string BackgroundAttributeName = "Background";
        /// <summary>
        /// The name of the xml attribute that contains the axis' foreground color.
        /// </summary>
        public static readonly string ForegroundAttributeName = "Foreground";
        /// <summary>
        /// The axis name.
        /// </summary>
        public string AxisName;
        /// <summary>
        /// The axis title.
        /// </summary>
        public string Title;
        /// <summary>
        /// The font family.
        /// </summary>
        public FontFamily FontFamily;
        /// <summary>
        /// The font style.
        /// </summary>
        public FontStyle FontStyle;
        /// <summary>
        /// The font weight.
        /// </summary>
        public FontWeight FontWeight;
        /// <summary>
        /// The font size.
        /// </summary>
        public double FontSize;
        /// <summary>
        /// The background.
        /// </summary>
        public Brush Background;
        /// <summary>
        /// The foreground.
        /// </summary>
        public Brush Foreground;
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisPropertyStorage"/> class.
        /// </summary>
        public AxisPropertyStorage(DependencyObject dop) : this(dop, string.Empty) {}
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisPropertyStorage"/> class.
        /// </summary>
        public AxisPropertyStorage(DependencyObject dop, string name)
        {
            AxisName = name;
            if (dop == null) { return; }
            if (dop is TextBox)
            {
                TextBox t   = (TextBox)dop;
                Background  = t.Background;
                Foreground  = t.Foreground;
                FontFamily  = t.FontFamily;
                FontStyle   = t.FontStyle;
                FontWeight  = t.FontWeight;
                FontSize    = t.FontSize;
                Title       = t.Text;
            }
            else if (dop is TextBlock)
            {
                TextBlock t = (TextBlock)dop;
                Background  = t.Background;
                Foreground  = t.Foreground;
                FontFamily  = t.FontFamily;
                FontStyle   = t.FontStyle;
                FontWeight  = t.FontWeight;
                FontSize    = t.FontSize;
                Title       = t.Text;
            }
            else if (dop is Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis)
            {
                Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis a = (Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis)dop;
                Background = a.Background;
                Foreground = a.Foreground;
                FontFamily = a.FontFamily;
                FontStyle  = a.FontStyle;
                FontWeight = a.FontWeight;
                FontSize   = a.FontSize;
            }
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// Populates the DependencyObject with the object's properties. This method overwrites
        /// the DependencyObject's property with this object's value.
        /// </summary>
        /// <param name="dop">The <see cref="DependencyObject"/>.</param>
        public void PopulateObject(DependencyObject dop)
        {
            if(dop == null) { return; }
            if(dop is TextBox)
            {
                TextBox t                   = (TextBox)dop;
                t.Background                = Background;
                t.Foreground                = Foreground;
                t.FontFamily                = FontFamily;
                t.FontStyle                 = FontStyle;
                t.FontWeight                = FontWeight;
                t.FontSize                  = FontSize;
                t.Text                      = Title;
            }
            else if(dop is TextBlock)
            {
                TextBlock t                 = (TextBlock)dop;
                t.Background                = Background;
                t.Foreground                = Foreground;
                t.FontFamily                = FontFamily;
                t.FontStyle                 = FontStyle;
                t.FontWeight                = FontWeight;
                t.FontSize                  = FontSize;
                t.Text                      = Title;
            }
            else if (dop is Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis)
            {
                Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis a                = (Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis)dop;
                a.Background = Background;
                a.Foreground = Foreground;
                a.FontFamily = FontFamily;
                a.FontStyle  = FontStyle;
                a.FontWeight = FontWeight;
                a.FontSize   = FontSize;
            }
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// Serializes the values in this instance into the xml file specified in the writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Serialize(XmlWriter writer)
        {
            if (writer == null) { return; }
            writer.WriteStartElement(AxisInfoElementName);
            writer.WriteAttributeString(AxisNameAttributeName, this.AxisName);
            writer.WriteAttributeString(TitleAttributeName, this.Title);
            if(this.FontFamily != null)
            {
                writer.WriteAttributeString(FontFamilyAttributeName, this.FontFamily.ToString());
            }
            writer.WriteAttributeString(FontStyleAttributeName, this.FontStyle.ToString());
            writer.WriteAttributeString(FontWeightAttributeName, this.FontWeight.ToString());
            writer.WriteAttributeString(FontSizeAttributeName, this.FontSize.ToString());
            if(this.Background != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(this.Background);
                writer.WriteAttributeString(BackgroundAttributeName, converter.ConvertToString(this.Background));
            }
            if(this.Foreground != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(this.Foreground);
                writer.WriteAttributeString(ForegroundAttributeName, converter.ConvertToString(this.Foreground));
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Deserializes the xml file into a Dictionary of AxisPropertyStorage.
        /// </summary>
        /// <param name="node">The root node of the xml file.</param>
        /// <returns>Dictionary&lt;System.String, AxisPropertyStorage&gt;</returns>
        public static Dictionary<string, AxisPropertyStorage> Deserialize(XmlNode node)
        {
            if (node == null) { return null; }
            Dictionary<string, AxisPropertyStorage> output = new Dictionary<string, AxisPropertyStorage>();
            XmlNodeList nodes           = node.SelectNodes(AxisInfoElementName);
			foreach(XmlElement e in nodes)
			{
				AxisPropertyStorage temp = new AxisPropertyStorage(null);
				XmlAttribute axisAttribute         = e.Attributes[AxisNameAttributeName];
				if(axisAttribute != null)
				{
					temp.AxisName           = axisAttribute.Value;
				}
				XmlAttribute titleAttribute        = e.Attributes[TitleAttributeName];
				if(titleAttribute != null)
				{
					temp.Title              = titleAttribute.Value;
				}
				XmlAttribute fontFamilyAttribute   = e.Attributes[FontFamilyAttributeName];
				if(fontFamilyAttribute != null)
				{
					temp.FontFamily         = new FontFamily(fontFamilyAttribute.Value);
				}
				XmlAttribute fontStyleAttribute    = e.Attributes[FontStyleAttributeName];
				if(fontStyleAttribute != null)
				{
					FontStyleConverter fsc  = new FontStyleConverter();
					temp.FontStyle          = (FontStyle)fsc.ConvertFromString(fontStyleAttribute.Value);
				}
				XmlAttribute fontWeightAttribute   = e.Attributes[FontWeightAttributeName];
				if(fontWeightAttribute != null)
				{
					FontWeightConverter fwc = new FontWeightConverter();
					temp.FontWeight         = (FontWeight)fwc.ConvertFromString(fontWeightAttribute.Value);
				}
				XmlAttribute fontSizeAttribute     = e.Attributes[FontSizeAttributeName];
				if(fontSizeAttribute != null)
				{
					double size             = 15;
					if(!double.TryParse(fontSizeAttribute.Value, out size))
					{
						size                = 15;
					}
					temp.FontSize           = size;
				}
				XmlAttribute backgroundAttribute   = e.Attributes[BackgroundAttributeName];
				if(backgroundAttribute != null)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(Brush));
					temp.Background         = (Brush)converter.ConvertFromString(backgroundAttribute.Value);
				}
				XmlAttribute foregroundAttribute   = e.Attributes[ForegroundAttributeName];
				if(foregroundAttribute != null)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(Brush));
					temp.Foreground         = (Brush)converter.ConvertFromString(foregroundAttribute.Value);
				}
				output.Add(temp.AxisName, temp);
			}
            return output;
        }
    }
}
