/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.TaltaTiaIIModule
{
    /// <summary>
    /// Interaction logic for TaltaTiaIIQuickSetup.xaml
    /// </summary>
    public partial class TaltaTiaIIQuickSetup : UserControl
    {
        #region Constructors
        public TaltaTiaIIQuickSetup()
        {
            // Loads the control's markup; elements named in XAML stay null before this call.
            InitializeComponent();
        }
        #endregion
    }
}
