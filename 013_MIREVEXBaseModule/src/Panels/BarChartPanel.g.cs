#pragma warning disable 1591

namespace MIREVEX.BaseModule.Panels {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using Microsoft.Research.DynamicDataDisplay;
    using Microsoft.Research.DynamicDataDisplay.Charts;
    using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
    using Microsoft.Research.DynamicDataDisplay.Charts.Axes.DateTime;
    using Microsoft.Research.DynamicDataDisplay.Charts.Axes.Numeric;
    using Microsoft.Research.DynamicDataDisplay.Charts.Markers;
    using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;
    using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
    using Microsoft.Research.DynamicDataDisplay.Common.Auxiliary;
    using Microsoft.Research.DynamicDataDisplay.Controls;
    
    
    /// <summary>
    /// BarChartPanel
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class BarChartPanel : System.Windows.Controls.UserControl, MIREVEX.Controls.IDraggablePanel, MIREVEX.BaseModule.Interfaces.IPanelControl, MIREVEX.BaseModule.Interfaces.ICaptureScreenshot, System.Windows.Markup.IComponentConnector {
        
        
        #line 16 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
        internal MIREVEX.BaseModule.Panels.PanelControl _panel;
        
        #line default
        #line hidden
        
        
        #line 20 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
        internal System.Windows.Controls.DockPanel _controlParent;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
        internal System.Windows.Controls.ToolBarTray _toolbarTray;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
        internal System.Windows.Controls.ToolBar _toolbar;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
        internal Microsoft.Research.DynamicDataDisplay.ChartPlotter _plotter;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
        internal DynamicDataDisplay.Markers.BarChart chart;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MIREVEX.BaseModule;component/panels/barchartpanel.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\Source\MIREVEX.ERP\MIREVEX.BaseModule\Panels\BarChartPanel.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this._panel = ((MIREVEX.BaseModule.Panels.PanelControl)(target));
            return;
            case 2:
            this._controlParent = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 3:
            this._toolbarTray = ((System.Windows.Controls.ToolBarTray)(target));
            return;
            case 4:
            this._toolbar = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 5:
            this._plotter = ((Microsoft.Research.DynamicDataDisplay.ChartPlotter)(target));
            return;
            case 6:
            this.chart = ((DynamicDataDisplay.Markers.BarChart)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
