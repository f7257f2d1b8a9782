/*
 * Code-behind for a control whose markup holds one ellipse inside a grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ProductViewUserControl
{
    public partial class LoadingAnimation3 : UserControl
    {
        public LoadingAnimation3()
        {
            // Loads that markup; without it the control shows nothing.
            InitializeComponent();
        }
    }
}
