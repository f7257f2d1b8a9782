/*
 * A button with a drop-down arrow: a click on the button raises Click as usual, a click on the
 * arrow (the template part PART_DropDown) opens the button's ContextMenu below it instead. Its look
 * is the style SplitButtonResources.VistaSplitButtonStyleKey in Themes/Generic.xaml.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MIREVEX.Controls
{
    public class SplitButton : Button
    {
        private ButtonBase _dropDown;

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public override void OnApplyTemplate()
        {
            if (_dropDown != null)
                _dropDown.Click -= DropDown_Click;
            base.OnApplyTemplate();
            _dropDown = GetTemplateChild("PART_DropDown") as ButtonBase;
            if (_dropDown != null)
                _dropDown.Click += DropDown_Click;
        }

        private void DropDown_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (ContextMenu == null)
                return;
            ContextMenu.PlacementTarget = this;
            ContextMenu.Placement = PlacementMode.Bottom;
            ContextMenu.IsOpen = true;
        }
    }
}
