using System.IO;

namespace MIREVEX.ReportManager.Properties
{
    /// <summary>
    /// The folders of the report view's own files.
    /// </summary>
    public static class SettingsExtensions
    {
        #region Constants

        private const string ReportTemplatesImagesFolderName = "Images";

        #endregion

        #region Folders

        /// <summary>
        /// The folder of the images that reports show (logo, watermark, header and footer images), in the user's
        /// custom report templates folder; created when missing.
        /// </summary>
        public static string GetReportTemplatesImagesFolder(this Settings settings)
        {
            string path = Path.Combine(MIREVEX.Config.Properties.Settings.Default.ReportTemplatesFolderUser, ReportTemplatesImagesFolderName);
            Directory.CreateDirectory(path);
            return path;
        }

        #endregion
    }
}
