/*
 * Defines the shared contract for a kind of analysis panel: each subclass supplies its title text,
 * description, add, refresh and cleanup behaviour, and template save and load, while this base
 * class offers helpers for those implementations. Template handling is symmetric:
 * BaseExtractTemplate writes a Title attribute that BaseApplyTemplate later reads back into the
 * panel storage. Report support defaults to no section and no export entry. Subclasses that
 * override it can use CreateImageFileForReporting, which resizes a chart for a moment, saves a
 * screenshot under a name from MakeExternalFileName and restores the size. ExportData drives a
 * save dialog and reports the outcome through message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIREVEX.ExportManager;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.ReportDefinition;
using System.IO;
using MIREVEX.Config.Properties;
using Microsoft.Win32;
using MIREVEX.Localizer;
using System.Windows;
using MIREVEX.Controls;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// 面板生成器
    /// </summary>
    public abstract class BasePanelCreator
    {
        public const double DefaultAxisFontSize = 15.0;
        /// <summary>
        /// Target pixel width for chart images in reports; CreateImageFileForReporting scales each
        /// chart so its width becomes this value before clamping to the caller's limits.
        /// </summary>
        public const double ReportChartImageMaxWidthSize = 640;
        protected const String ImagePath = "Images/";
        /// <summary>
        /// Attribute names read by BaseApplyTemplate; only the Title attribute is written here, by
        /// BaseExtractTemplate.
        /// </summary>
        private const String NameAttributeName = "Name";
        private const String TitleAttributeName = "Title";
        /// <summary>
        /// Assembly name and file name inside its Images folder, which IconLocation combines into a
        /// resource URI.
        /// </summary>
        protected abstract string IconModuleName { get; }
        protected abstract string IconName { get; }
        /// <summary>
        /// 获取文本
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        public abstract string GetText(BaseModuleDAL dal, Selection sel);
        /// <summary>
        /// 获取面板的描述内容
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        public abstract string GetPanelDescription(BaseModuleDAL dal, Selection sel);
        /// <summary>
        /// 检查是否可以增加面板
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        public abstract bool CanAddPanel(BaseModuleDAL dal, Selection sel);
        /// <summary>
        /// 增加面板
        /// </summary>
        /// <param name="panelInfo"></param>
        public abstract void AddPanel(PanelInformation panelInfo);
        /// <summary>
        /// 清除内存
        /// </summary>
        /// <param name="panelInfo"></param>
        public abstract void CleanupPanel(PanelInformation panelInfo);
        /// <summary>
        /// 刷新面板
        /// </summary>
        /// <param name="panelInfo"></param>
        /// <param name="refreshMode"></param>
        /// <returns></returns>
        public abstract bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode);
        /// <summary>
        /// 创建模板
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="panelInfo"></param>
        /// <param name="isLocalTemplate"></param>
        public abstract void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate);
        /// <summary>
        /// 应用模板
        /// </summary>
        /// <param name="node"></param>
        /// <param name="panelInfo"></param>
        /// <param name="isLocalTemplate"></param>
        /// <returns></returns>
        public abstract bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate);
        /// <summary>
        /// 创建报告节点
        /// </summary>
        /// <param name="panelInfo"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <returns></returns>
        public virtual BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            // Default for creators without report output: no section is produced.
            return null;
        }
        /// <summary>
        /// 填充报告节点
        /// </summary>
        /// <param name="brs"></param>
        /// <param name="dal"></param>
        /// <param name="sel"></param>
        public virtual void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
        }
        /// <summary>
        /// 创建导出入口
        /// </summary>
        /// <param name="panelInfo"></param>
        /// <returns></returns>
        public virtual ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            // Default is no export entry; creators that support export override this.
            return null;
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public String IconLocation
        {
            get
            {
                string assemStr = this.IconModuleName;
                string imagePath = string.Format("pack://application:,,,/{0};component/{1}", assemStr, ImagePath + IconName);

                return imagePath;
            }
        }
        /// <summary>
        /// 构建头标题文本
        /// </summary>
        /// <param name="sessionName"></param>
        /// <param name="title"></param>
        /// <param name="otherText"></param>
        /// <returns></returns>
        protected String MakeHeaderText(String sessionName, String title, String otherText)
        {
            // Example: "Run1", "Chart" and " (2)" give "Run1: Chart (2)"; otherText is appended
            // with no separator, so callers include their own spacing. The ": " separator is the
            // one MakeExternalFileName turns into a single underscore.
            return sessionName + ": " + title + otherText;
        }
        /// <summary>
        /// 提供文本
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="title"></param>
        protected void BaseExtractTemplate(XmlWriter writer, string title)
        {
            // A null writer makes this a no-op instead of throwing.
            if (writer == null)
                return;

            // The writer must be positioned on an open element start, since this adds an attribute
            // to that element.
            writer.WriteAttributeString(TitleAttributeName, title);
        }
        /// <summary>
        /// 使用模板
        /// </summary>
        /// <param name="element"></param>
        /// <param name="stor"></param>
        protected void BaseApplyTemplate(XmlNode element, PanelStorageCollection stor)
        {
            if (element == null)
                return;

            // Example of processing attributes
            XmlAttribute nameAtt = element.Attributes[NameAttributeName];
            // A missing attribute comes back as null. The stored title is replaced only when both
            // Name and Title exist and differ, so a title equal to the name leaves the storage
            // title as it is.
            XmlAttribute titleAtt = element.Attributes[TitleAttributeName];

            // Example of using Common Attribute
            if (titleAtt != null && nameAtt != null && titleAtt.Value != nameAtt.Value)
                stor.Title = titleAtt.Value;
        }
        /// <summary>
        /// 清理
        /// </summary>
        /// <param name="panelInfo"></param>
        protected void BaseCleanup(PanelInformation panelInfo)
        {
            // Releases the data layer and the panel entries before dropping the references, so
            // their own cleanup runs; panelInfo itself must not be null.
            if (panelInfo.ModuleDAL != null)
                panelInfo.ModuleDAL.Cleanup();
            panelInfo.ModuleDAL = null;

            if (panelInfo.Storage != null)
                panelInfo.Storage.ClearPanelEntries();
            panelInfo.Storage = null;

            panelInfo.WorkingPanel = null;
        }
        /// <summary>
        /// 显示字体设置对话框
        /// </summary>
        /// <param name="dop"></param>
        /// <param name="sampleText"></param>
        protected void ShowChooseFontDialog(System.Windows.DependencyObject dop, string sampleText)
        {
            // Wraps the single object in a list so both overloads share one dialog path.
            ShowChooseFontDialog(new List<System.Windows.DependencyObject>(new System.Windows.DependencyObject[] { dop }), sampleText);
        }
        /// <summary>
        /// 显示字体设置对话框
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="sampleText"></param>
        protected void ShowChooseFontDialog(List<System.Windows.DependencyObject> objects, string sampleText)
        {
            FontChooser fc = new FontChooser();
            // The first object seeds the dialog's starting font; with an empty list the dialog
            // opens with its own defaults and nothing is changed afterwards.
            if (objects.Count > 0)
            {
                fc.SetPropertiesFromObject(objects[0]);
            }
            fc.PreviewSampleText = sampleText;
            // ShowDialog returns a nullable bool, so only an explicit true (confirmed) applies the
            // chosen font to every object; a cancel or null leaves them untouched.
            if (fc.ShowDialog() == true)
            {
                foreach (System.Windows.DependencyObject dop in objects)
                {
                    fc.ApplyPropertiesToObject(dop);
                }
            }
        }
        public static readonly string DefaultLabelText = MIREVEXLocalizer.TranslateString("Add your label\ninformation here");
        /// <summary>
        /// 生成一个外部文件名
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="extension"></param>
        public static String MakeExternalFileName(string headerText, String extension)
        {
            // ": " is replaced before ":" so "Session: Chart" becomes "Session_Chart" rather than
            // getting two underscores; the other characters are ones Windows does not allow in
            // file names, plus the apostrophe.
            String newFileName = headerText.Replace(": ", "_");
            newFileName = newFileName.Replace(":", "_");
            newFileName = newFileName.Replace("\"", "_");
            newFileName = newFileName.Replace("/", "_");
            newFileName = newFileName.Replace("\\", "_");
            newFileName = newFileName.Replace("|", "_");
            newFileName = newFileName.Replace("<", "_");
            newFileName = newFileName.Replace(">", "_");
            newFileName = newFileName.Replace("?", "_");
            newFileName = newFileName.Replace("*", "_");
            newFileName = newFileName.Replace("'", "_");
            // The time prefix keeps repeated exports of one header from colliding. Its parts are
            // not zero-padded, so "S1: Chart" with "jpg" at 9:05:07.042 gives "95742S1_Chart.jpg"
            // in the report templates temp folder.
            DateTime dt = DateTime.Now;
            newFileName = Path.Combine(MIREVEX.Config.Properties.Settings.Default.GetReportTemplatesTempFileFolder(), string.Format("{0}{1}{2}{3}{4}.{5}",
                dt.Hour, dt.Minute, dt.Second, dt.Millisecond, newFileName, extension));

            return newFileName;
        }
        /// <summary>
        /// 创建报告用的图片文件
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="cprs"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        protected static void CreateImageFileForReporting(MIREVEX.BaseModule.Interfaces.ICaptureScreenshot chart,
            ChartPanelReportSection cprs, double maxWidth, double maxHeight)
        {
            double origWidth = chart.Width;
            double origHeight = chart.Height;
            string FinalFileName = MakeExternalFileName(chart.HeaderText, "jpg");

            // Scale that brings the width to 640 px, applied to both sides before each is clamped
            // on its own; for example an 800x600 chart with limits 500x1000 gets scale 0.8 and is
            // resized to 500x480.
            double scale = ReportChartImageMaxWidthSize / origWidth;

            double newWidth = Math.Min(origWidth * scale, maxWidth);
            double newHeight = Math.Min(origHeight * scale, maxHeight);

            // Resizes the live chart so the screenshot is taken at report size.
            chart.ResetSize(newWidth, newHeight);
            chart.SaveScreenShotToFile(FinalFileName);

            cprs.Title = chart.HeaderText;
            cprs.ImagePath = FinalFileName;
            // Reads the size back from the chart after resizing rather than using the computed
            // values, so the section records the size the chart actually took.
            cprs.ImageWidth = chart.Width;
            cprs.ImageHeight = chart.Height;

            // Restores the on-screen size after capture so the panel looks unchanged.
            chart.ResetSize(origWidth, origHeight);
        }
        /// <summary>
        /// 导出数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        protected bool ExportData(DataMatrix dataTable, string title)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Title = title;
            saveDialog.FileName = title;
            saveDialog.FilterIndex = 1;
            saveDialog.AddExtension = true;
            // The filter list comes from the export manager; the chosen file name, with its
            // extension, is passed on to ExportToFile.
            saveDialog.Filter = QExportManager.GetExportFilter(true);

            string FinalExportFileName;
            bool isSuccessExport;
            string errorMessage;

            // A cancelled dialog returns true, so callers treat a cancel as no error rather than
            // as a failed export.
            if (saveDialog.ShowDialog(Application.Current.MainWindow) != true)
                return true;

            FinalExportFileName = saveDialog.FileName;

            isSuccessExport = false;
            // Any exception from the export is traced and shown as a warning, and the method
            // returns false; success shows an information box and returns true.
            try
            {
                QExportManager.ExportToFile(dataTable, title, FinalExportFileName);
                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Successful export to: {0}"), FinalExportFileName),
                    MIREVEXLocalizer.TranslateString("Export file"), QMessageBoxButton.OK, QMessageBoxImage.Information);
                isSuccessExport = true;
            }
            catch (Exception ex)
            {
                errorMessage = "Failed to export to file '{0} because {1}.";
                BralaNex.Diagnostics.ExTrace.WriteLineIf(true,
                    String.Format(errorMessage, FinalExportFileName, ex.Message));
                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString(errorMessage),
                    FinalExportFileName, ex.Message),
                    MIREVEXLocalizer.TranslateString("Export file"), QMessageBoxButton.OK, QMessageBoxImage.Warning);
            }

            return isSuccessExport;
        }
    }
}
