using System.Configuration;
using System.Windows.Data;
using System.Windows.Markup;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// This markup extension is used for easy binding on settings in a <see cref="System.Configuration.ApplicationSettingsBase"/> instance.
    /// </summary>
    public class SettingBindingExtension : Binding
    {
        private string _scope = "application";

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SettingBindingExtension()
        {
            Initialize();
        }

        /// <summary>
        /// Inits a new instance of the <see cref="SettingBindingExtension"/> class and sets some properties.
        /// </summary>
        /// <param name="path">The property path of the setting.</param>
        /// <param name="scope">The scope of the setting: application or user.
        /// The value 'application' is used when setting OneWay binding. The value 'user' is used for TwoWay binding.</param>
        public SettingBindingExtension(string path, string scope): base(path)
        {
            _scope = scope;
            Initialize();
        }

        private void Initialize()
        {
            Source = MIREVEX.ReportManager.Properties.Settings.Default;
            switch (_scope)
            {
                case "application":
                    Mode = BindingMode.OneWay;
                    break;
                case "user":
                    Mode = BindingMode.TwoWay;
                    break;
                default:
                    Mode = BindingMode.OneWay;
                    break;
            }
        }
    }
}
