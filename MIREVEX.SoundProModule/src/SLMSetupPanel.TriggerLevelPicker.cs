/*
 * The rest of the setup panel: the handler its download pane hands each downloaded session file
 * to (HandleDownloadedFile, passed on to the host through OnCreateModule), and the rest of its trigger level picker
 * (the constructor stands in SLMSetupPanel.Declaration.cs): the editor it shows in its group box for
 * the chosen kind of trigger source, a level in dB for a meter or band, the curve for a curve
 * trigger, the logic level for the external input, or the seconds of a delay or timed run. The
 * values are kept while the kind changes, so a value set before SetType shows once its editor
 * does.
 */
using System.Windows.Controls;
using MIREVEX.BaseModule;
using MIREVEX.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.SoundProModule
{
    public partial class SLMSetupPanel
    {
        /// <summary>
        /// Hands a session file the download pane saved to the host, which imports it.
        /// </summary>
        private void HandleDownloadedFile(string fileName, StudyMapping studyMapping)
        {
            if (OnCreateModule != null)
            {
                OnCreateModule(fileName, studyMapping);
            }
        }

        private partial class TriggerLevelPicker
        {
            public enum Type
            {
                Curve,
                DB,
                EXT,
                Time
            }

            private decimal db;
            private int seconds;
            private int selectedIndex;
            private bool enabled = true;

            public decimal DB
            {
                get { return db; }
                set
                {
                    db = value;
                    if (type == Type.DB && ctrl != null)
                    {
                        ((NumericUpDown)ctrl).Value = value;
                    }
                }
            }

            public int Seconds
            {
                get { return seconds; }
                set
                {
                    seconds = value;
                    if (type == Type.Time && ctrl != null)
                    {
                        ((NumericUpDown)ctrl).Value = value;
                    }
                }
            }

            /// <summary>
            /// The curve (0 NR challenge, 1 SIL, 2 custom) or the logic level (1 high, 0 low).
            /// </summary>
            public int SelectedIndex
            {
                get { return selectedIndex; }
                set
                {
                    selectedIndex = value;
                    if ((type == Type.Curve || type == Type.EXT) && ctrl != null)
                    {
                        ((ComboBox)ctrl).SelectedIndex = value;
                    }
                }
            }

            public bool Enabled
            {
                get { return enabled; }
                set
                {
                    enabled = value;
                    if (ctrl != null)
                    {
                        ctrl.IsEnabled = value;
                    }
                }
            }

            /// <summary>
            /// Shows the editor for the kind of trigger source in the group box.
            /// </summary>
            public void SetType(Type newType)
            {
                if (ctrl != null && newType == type)
                {
                    return;
                }
                type = newType;
                switch (newType)
                {
                    case Type.DB:
                        NumericUpDown level = new NumericUpDown { Minimum = 0, Maximum = 140, Increment = 0.1m, Value = db };
                        level.ValueChanged += (sender, e) => db = level.Value;
                        ctrl = level;
                        break;
                    case Type.Time:
                        NumericUpDown time = new NumericUpDown { Minimum = 0, Maximum = 86399, Increment = 1, Value = seconds };
                        time.ValueChanged += (sender, e) => seconds = (int)time.Value;
                        ctrl = time;
                        break;
                    default:
                        ComboBox choice = new ComboBox();
                        if (newType == Type.Curve)
                        {
                            choice.Items.Add(MIREVEXLocalizer.TranslateString("NR Challenge"));
                            choice.Items.Add(MIREVEXLocalizer.TranslateString("SIL"));
                            choice.Items.Add(MIREVEXLocalizer.TranslateString("Custom"));
                        }
                        else
                        {
                            choice.Items.Add(MIREVEXLocalizer.TranslateString("Logic Low"));
                            choice.Items.Add(MIREVEXLocalizer.TranslateString("Logic High"));
                        }
                        choice.SelectedIndex = selectedIndex < choice.Items.Count ? selectedIndex : 0;
                        choice.SelectionChanged += (sender, e) => selectedIndex = choice.SelectedIndex;
                        ctrl = choice;
                        break;
                }
                ctrl.IsEnabled = enabled;
                gb.Content = ctrl;
            }
        }
    }
}
