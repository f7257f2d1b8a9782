/*
 * Supplies the component resource key, scoped to this type, under which the split-button style is
 * looked up.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.Controls
{
    public class SplitButtonResources
    {
        public static ComponentResourceKey VistaSplitButtonStyleKey
        {
            get
            {
                return new ComponentResourceKey(typeof(SplitButtonResources), "vistaSplitButtonStyle");
            }
        }
    }
}
