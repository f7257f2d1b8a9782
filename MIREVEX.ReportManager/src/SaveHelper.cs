using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using MIREVEX.ExportManager;
using MIREVEX.Localizer;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// Saves a report: its pages as an XPS document, or as a PDF document (the XPS pages converted by the export
    /// manager), or its text as plain text or RTF. A page save may run in the background; OnAsyncSaveChange tells
    /// its progress and, once it has ended, its outcome. A path that isn't rooted is taken in the content folder.
    /// </summary>
    public class SaveHelper
    {
        #region Declarations

        public delegate void AsyncSaveChangeHandler(object sender, AsyncSaveEventArgs e);

        public event AsyncSaveChangeHandler OnAsyncSaveChange;

        private readonly string _contentDir;
        private XpsDocumentWriter _writer;

        #endregion

        public SaveHelper(string contentDir)
        {
            _contentDir = contentDir;
        }

        #region Public Methods

        /// <summary>
        /// Writes the pages into the XPS document <paramref name="path"/>.
        /// </summary>
        public bool SaveFlowDocument(DocumentPaginator paginator, string path, bool async)
        {
            path = FullPath(path);
            return WriteXps(paginator, path, async, () => Report(true, 100, MIREVEXLocalizer.TranslateString("Report saved to: ") + path));
        }

        /// <summary>
        /// Writes the pages into a temporary XPS document and converts it into the PDF document <paramref name="path"/>.
        /// </summary>
        public bool SaveAsPDF(DocumentPaginator paginator, string path, bool async)
        {
            path = FullPath(path);
            string xpsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");
            return WriteXps(paginator, xpsPath, async, () =>
            {
                bool converted = QExportManager.ConvertXpsToPDF(xpsPath, path);
                File.Delete(xpsPath);
                Report(true, 100, converted ? MIREVEXLocalizer.TranslateString("Report saved to: ") + path
                                            : MIREVEXLocalizer.TranslateString("Failed to save the report to: ") + path);
            });
        }

        /// <summary>
        /// Writes the text of the report (a FlowDocument in XAML) as plain text (<paramref name="format"/> "Text") or
        /// as RTF ("Rtf").
        /// </summary>
        public bool SaveAsText(string xaml, string path, string format)
        {
            path = FullPath(path);
            try
            {
                FlowDocument document = (FlowDocument)XamlReader.Parse(xaml);
                TextRange text = new TextRange(document.ContentStart, document.ContentEnd);
                using (FileStream stream = File.Create(path))
                {
                    text.Save(stream, format == "Rtf" ? DataFormats.Rtf : DataFormats.Text);
                }
            }
            catch (Exception ex)
            {
                Report(true, 0, MIREVEXLocalizer.TranslateString("Failed to save the report to: ") + path + "\n" + ex.Message);
                return false;
            }
            Report(true, 100, MIREVEXLocalizer.TranslateString("Report saved to: ") + path);
            return true;
        }

        /// <summary>
        /// Stops a page save that runs in the background; the document written so far is left incomplete.
        /// </summary>
        public void CancelAsync()
        {
            if (_writer != null)
            {
                _writer.CancelAsync();
            }
        }

        #endregion

        #region Private Methods

        private string FullPath(string path)
        {
            return Path.IsPathRooted(path) || String.IsNullOrEmpty(_contentDir) ? path : Path.Combine(_contentDir, path);
        }

        /// <summary>
        /// Writes the pages into a new XPS document, in the background when <paramref name="async"/>; once the document
        /// is written and closed, <paramref name="written"/> runs.
        /// </summary>
        private bool WriteXps(DocumentPaginator paginator, string path, bool async, Action written)
        {
            XpsDocument document = null;
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                document = new XpsDocument(path, FileAccess.ReadWrite);
                _writer = XpsDocument.CreateXpsDocumentWriter(document);
                if (!async)
                {
                    _writer.Write(paginator);
                    document.Close();
                    written();
                    return true;
                }

                _writer.WritingProgressChanged += (sender, e) =>
                    Report(false, Math.Min(99, e.Number * 100.0 / Math.Max(1, paginator.PageCount)), MIREVEXLocalizer.TranslateString("Saving page ") + e.Number);
                _writer.WritingCompleted += (sender, e) =>
                {
                    document.Close();
                    if (e.Cancelled || e.Error != null)
                    {
                        Report(true, 0, e.Cancelled ? MIREVEXLocalizer.TranslateString("Save cancelled.")
                                                    : MIREVEXLocalizer.TranslateString("Failed to save the report to: ") + path + "\n" + e.Error.Message);
                        return;
                    }
                    written();
                };
                _writer.WriteAsync(paginator);
                return true;
            }
            catch (Exception ex)
            {
                if (document != null)
                {
                    document.Close();
                }
                Report(true, 0, MIREVEXLocalizer.TranslateString("Failed to save the report to: ") + path + "\n" + ex.Message);
                return false;
            }
        }

        private void Report(bool completed, double progressValue, string status)
        {
            if (OnAsyncSaveChange != null)
            {
                OnAsyncSaveChange(this, new AsyncSaveEventArgs(completed, progressValue, status));
            }
        }

        #endregion
    }
}
