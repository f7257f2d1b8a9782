/*
 * Declares the meter setup panel as a user control that also implements ISetupInfo, along with one
 * trace switch shared by every panel and a nested helper that is tied to a single group box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Config;
using MIREVEX.Localizer;
using BralaNex.Diagnostics;

namespace MIREVEX.SoundProModule {
    /// <summary>
    /// Interaction logic for SLMSetupPanel.xaml
    /// </summary>
    public partial class SLMSetupPanel : UserControl, ISetupInfo
    {
        /// <summary>
        /// Static, so every panel instance writes through this one switch.
        /// </summary>
        public static readonly ExTraceSwitch trace = new ExTraceSwitch("SoundProCommTraceSwitch",
            "MIREVEX.Edge.SLMSetupPanel Traces.");
        private partial class TriggerLevelPicker
        {
            private Control ctrl;
            private GroupBox gb;
            private Type type;

            /// <summary>
            /// Keeps the given group box as the parent, and starts with no control held.
            /// </summary>
            public TriggerLevelPicker(GroupBox parent)
            {
                gb = parent;
                ctrl = null;
            }
            
        }
    }
}
