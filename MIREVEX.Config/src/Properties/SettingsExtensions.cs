using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using MIREVEX.CommonClasses;

namespace MIREVEX.Config.Properties
{
    /// <summary>
    /// The folders of the user's data, under ApplicationAttributes.UserDataRootPath, and the list of
    /// attached data (browse) folders.
    /// </summary>
    public static class SettingsExtensions
    {
        #region Constants

        private const string SavedSetupsFolderName = "Saved Setups";
        private const string SoundCurvesFolderName = "Sound Curves";
        private const string PanelTemplatesFolderName = "Panel Templates";
        private const string ReportTemplatesFolderName = "Report Templates";
        private const string ReportTemplatesTempFolderName = "Temp";

        #endregion

        #region Folders

        /// <summary>
        /// The folder <paramref name="name"/> under the user's data folder, created when missing.
        /// </summary>
        public static string GetUserDataFolder(this Settings settings, string name)
        {
            string path = Path.Combine(ApplicationAttributes.UserDataRootPath, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetSavedSetupsFolder(this Settings settings)
        {
            return settings.GetUserDataFolder(SavedSetupsFolderName);
        }

        public static string GetSoundCurvesFolder(this Settings settings)
        {
            return settings.GetUserDataFolder(SoundCurvesFolderName);
        }

        public static string GetPanelTemplatesFolder(this Settings settings)
        {
            return settings.GetUserDataFolder(PanelTemplatesFolderName);
        }

        /// <summary>
        /// The folder of the program's report templates (the .xslt files the reports are made with). The templates
        /// that ship with the program (in its own "Report Templates" folder) and that the folder lacks are installed.
        /// </summary>
        public static string GetReportTemplatesFolder(this Settings settings)
        {
            string path = settings.GetUserDataFolder(ReportTemplatesFolderName);
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ReportTemplatesFolderName);
            if (Directory.Exists(shipped))
            {
                foreach (string template in Directory.GetFiles(shipped, "*.xslt"))
                {
                    string installed = Path.Combine(path, Path.GetFileName(template));
                    if (!File.Exists(installed))
                        File.Copy(template, installed);
                }
            }
            return path;
        }

        public static string GetReportTemplatesTempFileFolder(this Settings settings)
        {
            return settings.GetUserDataFolder(Path.Combine(ReportTemplatesFolderName, ReportTemplatesTempFolderName));
        }

        /// <summary>
        /// Deletes the program's report templates folder with what it holds, so that fresh templates are installed.
        /// </summary>
        public static void RemoveReportTemplatesFolder(this Settings settings)
        {
            string path = Path.Combine(ApplicationAttributes.UserDataRootPath, ReportTemplatesFolderName);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public static void SetSavedReportsFolder(this Settings settings, string folder)
        {
            settings.SavedReportsFolderUser = folder;
        }

        public static void SetCustomReportTemplatesFolder(this Settings settings, string folder)
        {
            settings.ReportTemplatesFolderUser = folder;
        }

        #endregion

        #region Data Folders

        /// <summary>
        /// The data folders the session finder browses: the default data folder (when
        /// <paramref name="includeDefault"/>) followed by the attached folders.
        /// </summary>
        public static IEnumerable<string> DataFolders(this Settings settings, bool includeDefault = true)
        {
            var folders = new List<string>();
            if (includeDefault)
                folders.Add(settings.GetUserDataFolder(settings.DataFolderDefault));
            if (settings.DataFolderList != null)
                folders.AddRange(settings.DataFolderList.Cast<string>());
            return folders;
        }

        public static void SetDataFolders(this Settings settings, IEnumerable<string> folders)
        {
            var list = new StringCollection();
            list.AddRange(folders.ToArray());
            settings.DataFolderList = list;
        }

        public static void AddDataFolder(this Settings settings, string folder)
        {
            if (settings.DataFolderList == null)
                settings.DataFolderList = new StringCollection();
            if (!settings.DataFolderList.Contains(folder))
                settings.DataFolderList.Add(folder);
        }

        public static void RemoveDataFolder(this Settings settings, string folder)
        {
            if (settings.DataFolderList != null)
                settings.DataFolderList.Remove(folder);
        }

        #endregion
    }
}
