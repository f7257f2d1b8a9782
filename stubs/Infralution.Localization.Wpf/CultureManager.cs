// Stand-in for the third-party Infralution.Localization.Wpf library (see ResxExtension.cs): the UI culture that
// resource lookups use.
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    public static class CultureManager
    {
        private static CultureInfo _uiCulture;

        /// <summary>The culture used for resource lookups; setting it also sets the current thread's UI culture.</summary>
        public static CultureInfo UICulture
        {
            get { return _uiCulture ?? Thread.CurrentThread.CurrentUICulture; }
            set
            {
                _uiCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
            }
        }
    }
}
