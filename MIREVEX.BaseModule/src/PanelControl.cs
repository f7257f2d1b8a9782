/*
 * A panel with a header, drawn from a theme style, that turns the Close and Properties application
 * commands into ClosePanel and ShowPanelEditor events. Both events are raised with the panel's
 * logical Parent as sender, not the panel itself. IsPointInHeader hit-tests the panel's visuals
 * and reports whether a TextBlock named TitleHeader lies under the point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MIREVEX.BaseModule
{
    public class PanelControl : HeaderedContentControl
    {
        private const string HeaderTitleName = "TitleHeader";
        private FrameworkElement _header;
        /// <summary>
        /// Written only by the hit-test callback and read by IsPointInHeader, which resets it
        /// before each test.
        /// </summary>
        private bool _isInTitle;

        public delegate void SelectedPanelDelegate(object sender);
        public delegate void ClosePanelDelegate(object sender, ExecutedRoutedEventArgs args);
        public delegate void ShowPanelEditorDelegate(object sender, ExecutedRoutedEventArgs args);

        public event ClosePanelDelegate ClosePanel;
        public event ShowPanelEditorDelegate ShowPanelEditor;

        static PanelControl()
        {
            // Makes the control look for a style keyed on PanelControl instead of inheriting the
            // HeaderedContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PanelControl), new FrameworkPropertyMetadata(typeof(PanelControl)));
        }

        public PanelControl()
        {
            // Close commands routed from inside the panel's visual tree, such as a button in its
            // template, reach this binding and are handled here.
            CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Close,
                    (sender, args) => CloseShop(sender, args)));

            CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Properties,
                    (sender, args) => ShowPanelEditorRequested(sender, args)));
        }

        #region Properties

        public string FamilyType { get; set; }

        #endregion

        #region Public functions

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Null if the template has no element with this name or that element is not a
            // FrameworkElement.
            _header = Template.FindName("Panel_Header", this) as FrameworkElement;
        }

        public bool IsPointInHeader(Point pt)
        {
            _isInTitle = false;
            // The callback sees every visual under pt and always continues, so a title TextBlock
            // anywhere in the hit stack sets the flag, even if other elements lie above it.
            VisualTreeHelper.HitTest(this, null, MyHitTestResult, new PointHitTestParameters(pt));
            return _isInTitle;
        }

        #endregion

        #region Event Handlers

        private void ShowPanelEditorRequested(object sender, ExecutedRoutedEventArgs args)
        {
            if (ShowPanelEditor != null)
                ShowPanelEditor(Parent, args);
        }

        private void CloseShop(object sender, ExecutedRoutedEventArgs args)
        {
            if (ClosePanel != null)
                ClosePanel(Parent, args);
        }

        #endregion

        #region Private functions

        private HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            var tb = result.VisualHit as TextBlock;

            if ((null != tb) && (tb.Name == HeaderTitleName))
                _isInTitle = true;
            // Continue keeps the test going past this hit, so lower visuals are still checked for
            // the title.
            return HitTestResultBehavior.Continue;
        }
        #endregion
    }
}
