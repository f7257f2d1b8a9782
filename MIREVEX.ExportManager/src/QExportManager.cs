using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MIREVEX.CommonClasses.DynamicListView;
using BralaNex.Diagnostics;
using MIREVEX.Localizer;
using PdfSharp.Xps;
using System.IO;

namespace MIREVEX.ExportManager
{
    public static class QExportManager
    {
        #region Setters

        //The windows filter used when prompting for export file path in C# applications.
        static readonly string ExportFileFilterWithExcel = "Excel files (*.xls)|*.xls|PDF Document (*.pdf)|*.pdf|XML files (*.xml)|*.xml|Comma Separated Value (*.csv)|*.csv|Rich Text Format (*.rtf)|*.rtf";
        static readonly string ExportFileFilterNoExcel = "PDF Document (*.pdf)|*.pdf|XML files (*.xml)|*.xml|Comma Separated Value (*.csv)|*.csv|Rich Text Format (*.rtf)|*.rtf";
        static readonly string ExportFileFilterWithExcelNoPDF = "Excel files (*.xls)|*.xls|XML files (*.xml)|*.xml|Comma Separated Value (*.csv)|*.csv|Rich Text Format (*.rtf)|*.rtf";
        static readonly string ExportFileFilterNoExcelNoPDF = "XML files (*.xml)|*.xml|Comma Separated Value (*.csv)|*.csv|Rich Text Format (*.rtf)|*.rtf";
        #endregion

        #region Private Variables



        //Trace switch for tracing in this file.
        static readonly ExTraceSwitch trace = new ExTraceSwitch("AllelinDbTraceSwitch", "MIREVEX.ExportManager.QExportManager Traces.");

        static dynamic _exportWindow = null; // an ExportProgressWindow; dynamic so that the writers, which report progress to it, also load where WPF does not

        /// <summary>
        /// Gets a value indicating whether or not the Excel export is available.
        /// </summary>
        public static bool IsExcelAvailable
        {
            get
            {
                

                return ExportToExcel.IsExcelAvailable;
            }
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// This method attempts to export the data table to the filename provided.
        /// </summary>
        /// <param name="dataTable">Contains the row / column data to export.</param>
        /// <param name="title">Contains the title to print on exports which support titles.</param>
        /// <param name="filename">Contains the filename we are exporting to. The extension should specify the type of export just like merge data file.</param>
        public static void ExportToFile(DataMatrix dataTable, string title, String filename)
        {
            ExportEntry entry = new ExportEntry(title, String.Empty, dataTable);

            List<ExportEntry> exEntries = new List<ExportEntry> {entry};

            ExportToFile(exEntries, filename);
        }

        /// <summary>
        /// This method attempts to export a list of entries to the filename provided.
        /// </summary>
        /// <param name="exportEntries">Contains the entries which we are exporting.</param>
        /// <param name="filename">Contains the filename we are exporting to. The extension should specify the type of export just like merge data file.</param>
        public static void ExportToFile(List<ExportEntry> exportEntries, String filename)
        {
            int totalRowsToProcess = 0;

            foreach (ExportEntry entry in exportEntries)
            {
                totalRowsToProcess += entry.DataTable.Rows.Count;
            }

            string extension = Path.GetExtension(filename);

            try
            {
            switch (extension.ToUpper())
            {
                case ".XLS":
                    {
                        _exportWindow = ExportProgressWindow.SetupProgress(totalRowsToProcess);
                        ExportToExcel.WriteData(exportEntries, filename);
                        break;
                    }
                case ".XML":
                    {
                        _exportWindow = ExportProgressWindow.SetupProgress(totalRowsToProcess);
                        ExportToXML.WriteData(exportEntries, filename);
                        break;
                    }
                case ".CSV":
                    {
                        _exportWindow = ExportProgressWindow.SetupProgress(totalRowsToProcess);
                        ExportToCSV.WriteData(exportEntries, filename);
                        break;
                    }
                case ".PDF":
                    {
                        _exportWindow = ExportProgressWindow.SetupProgress(totalRowsToProcess);
                        ExportToPDF.WriteData(exportEntries, filename);
                        break;
                    }
                case ".RTF":
                    {
                        _exportWindow = ExportProgressWindow.SetupProgress(totalRowsToProcess);
                        ExportToRTF.WriteData(exportEntries, filename);
                        break;
                    }
                default:
                    {
                        throw new InvalidOperationException(MIREVEXLocalizer.TranslateString("Unknown conversion file type") +
                                                                               ": " +
                                                                               extension.Replace(".", string.Empty).
                                                                                   ToUpper());
                    }
            }

            }
            finally
            {
                if (_exportWindow != null)
                {
                    _exportWindow.CloseDownProgress();
                    _exportWindow = null;
                }
            }

        }

        /// <summary>
        /// Generates a standard export filter.
        /// </summary>
        /// <param name="includePDF">Indicates whether the filter should include PDF export option.</param>
        /// <returns>The expected @filter.</returns>
        public static string GetExportFilter(bool includePDF)
        {
            string filter = IsExcelAvailable ? includePDF ? ExportFileFilterWithExcel : ExportFileFilterWithExcelNoPDF :
                                                     includePDF ? ExportFileFilterNoExcel : ExportFileFilterNoExcelNoPDF;
            return filter;
        }


        #endregion

        /// <summary>
        /// Converts XPS file to Pdf automatically
        /// </summary>
        /// <param name="xpsFileName">The XPS file to convert; the PDF is written beside it with a .pdf extension.</param>
        public static bool ConvertXpsToPDF(String xpsFileName)
        {
            String pdfFileName = Path.ChangeExtension(xpsFileName, ".pdf");

            return ConvertXpsToPDF(xpsFileName, pdfFileName);
        }


        /// <summary>
        /// Converts XPS file to Pdf automatically
        /// </summary>
        /// <param name="xpsFileName">The XPS file to convert.</param>
        /// <param name="pdfFileName">The PDF file to write.</param>
        public static bool ConvertXpsToPDF(String xpsFileName, string pdfFileName)
        {
            bool success = false;
            try
            {
                //Write the output file
                XpsConverter.Convert(xpsFileName, pdfFileName, 0);
                success = true;
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(true,  string.Format("Failed to convert file to xps: '{0}' to '{1}' because: {2}", xpsFileName, pdfFileName, ex.Message ));
            }

            return success;
        }

        internal static void UpdateProgress(int progress)
        {
            if (_exportWindow != null)
            {
                _exportWindow.UpdateProgress(progress);
            }
        }
    }
}
