using System;
using System.Configuration;

namespace MIREVEX.Config.Properties
{
    public sealed partial class Settings
    {
        #region Protected Members

        /// <summary>
        /// Folders left empty by the defaults are set to their places under the user's data folder.
        /// </summary>
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            base.OnSettingsLoaded(sender, e);

            if (String.IsNullOrEmpty(MostRecentDownloadFolder))
                MostRecentDownloadFolder = this.GetUserDataFolder(DataFolderDefault);
            if (String.IsNullOrEmpty(SavedReportsFolderUser))
                SavedReportsFolderUser = this.GetUserDataFolder("Saved Reports");
            if (String.IsNullOrEmpty(ReportTemplatesFolderUser))
                ReportTemplatesFolderUser = this.GetUserDataFolder("Custom Report Templates");
        }

        #endregion
    }
}
