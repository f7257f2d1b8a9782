/*
 * A TraceSwitch with one more level above Verbose: SuperVerbose (5), for output too detailed even
 * for Verbose, such as every record of a transfer. The level comes from the <switches> section of
 * the program's configuration file under the switch's name, as a number 0-5 or a level name
 * (Off, Error, Warning, Info, Verbose, SuperVerbose).
 */
using System;
using System.Diagnostics;

namespace BralaNex.Diagnostics
{
    public class ExTraceSwitch : TraceSwitch
    {
        /// <summary>
        /// The level above TraceLevel.Verbose.
        /// </summary>
        public const int SuperVerbose = (int)TraceLevel.Verbose + 1;

        public ExTraceSwitch(string displayName, string description)
            : base(displayName, description)
        {
        }

        /// <summary>
        /// True when the level is SuperVerbose.
        /// </summary>
        public bool TraceSuperVerbose
        {
            get { return SwitchSetting >= SuperVerbose; }
        }

        protected override void OnValueChanged()
        {
            if (String.Compare(Value, "SuperVerbose", StringComparison.OrdinalIgnoreCase) == 0)
                SwitchSetting = SuperVerbose;
            else
                base.OnValueChanged();
        }

        /// <summary>
        /// Keeps the setting within Off..SuperVerbose (TraceSwitch alone would cut it to Verbose).
        /// </summary>
        protected override void OnSwitchSettingChanged()
        {
            if (SwitchSetting < (int)TraceLevel.Off)
                SwitchSetting = (int)TraceLevel.Off;
            else if (SwitchSetting > SuperVerbose)
                SwitchSetting = SuperVerbose;
        }
    }
}
