using System;
using System.IO;
using System.Reflection;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Attributes of the running application: its name, version and the root folder of the user's data.
    /// </summary>
    public static class ApplicationAttributes
    {
        #region Public Members

        public const string ProductName = "MIREVEX";

        /// <summary>
        /// The version of the program (the entry assembly), e.g. "1.0.0.0".
        /// </summary>
        public static string Version
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(ApplicationAttributes).Assembly;
                return assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// The folder that holds the user's data (sessions, setups, templates, lists), created when missing.
        /// </summary>
        public static string UserDataRootPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ProductName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        #endregion
    }
}
