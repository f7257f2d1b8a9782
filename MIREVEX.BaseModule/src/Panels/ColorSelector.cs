using System.Windows.Controls;
using System.Windows.Media;

namespace MIREVEX.Document
{
    /// <summary>
    /// A list of the named colours to choose from, each shown in its colour.
    /// </summary>
    public class ColorSelector : ComboBox
    {
        public ColorSelector()
        {
            foreach (System.Reflection.PropertyInfo color in typeof(Colors).GetProperties())
            {
                Color value = (Color)color.GetValue(null, null);
                Items.Add(new ComboBoxItem { Content = color.Name, Tag = value, Foreground = new SolidColorBrush(value) });
            }
        }
    }
}
