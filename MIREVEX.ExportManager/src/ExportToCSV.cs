/*
 * Writes export entries to a comma-separated text file, and can split such a line back into
 * fields. For each entry, WriteData writes a header line of column names and then one line per
 * data row. Each cell is formatted with its column's format string and quoted by FixText when
 * needed. With more than one entry, each block is preceded by a dashed banner holding the entry's
 * title. The row counter in _progress is reset on each call and reported after every row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MIREVEX.CommonClasses;
using DynamicListView = MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.ExportManager
{
    class ExportToCSV
    {
        private static readonly char SepChar = ',';
        private static readonly string sepCharString = SepChar.ToString();
        /// <summary>
        /// Matches a comma only when an even number of quote characters follows it, so commas
        /// inside quoted fields don't split: a,"b,c",d splits into a, "b,c" and d.
        /// </summary>
        private static readonly Regex RegExPattern = new Regex("," + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
        private static int _progress = 0;

        internal static void WriteData( List<ExportEntry> exportEntries, string filename)
        {
            var info = new System.Globalization.NumberFormatInfo();
            info.NumberDecimalSeparator = ".";
            _progress = 0;
            // A single entry is written as plain CSV with no banner lines.
            bool writeExtraInfo = exportEntries.Count > 1;
            // StreamWriter with a path creates or overwrites the file.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                foreach (ExportEntry entry in exportEntries)
                {
                    if (writeExtraInfo)
                    {
                        var lines = new string('-', 40);
                        writer.WriteLine(lines);
                        writer.WriteLine(entry.Title);
                        writer.WriteLine(lines);
                    }
                    DynamicListView.DataMatrix dataTable = entry.DataTable;

                    var headerData = new List<string>();
                    foreach (DynamicListView.MatrixColumn col in dataTable.Columns)
                    {
                        headerData.Add(FixText(col.Name));
                    }
                    writer.WriteLine(string.Join(sepCharString, headerData.ToArray()));

                    var rowData = new List<string>();
                    foreach (List<object> data in dataTable.Rows)
                    {
                        QExportManager.UpdateProgress(++_progress);

                        rowData.Clear();
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            DynamicListView.MatrixColumn col = dataTable.Columns[i];
                            // A null cell value formats as an empty string; each row must hold at
                            // least as many values as there are columns.
                            string t = string.Format(col.StringFormat, data[i]);
                            rowData.Add(FixText(t));
                        }
                        writer.WriteLine(string.Join(sepCharString, rowData.ToArray()));
                    }
 
                }
            }
        }


        internal static string[] ExtractLine(String line)
        {
            //  split, but don't split trim out the quotes
            string[] r = RegExPattern.Split(line);
            for (int x = 0; x < r.Length; x++)
            {
                // Strips the surrounding quotes and turns doubled quotes back into single ones, so
                // "b,c" becomes b,c.
                r[x] = r[x].Trim(new char[] { '"' }).Replace("\"\"", "\"");
            }
            return r;
        }

        private static string FixText(string text)
        {
            // A field holding a comma, a quote or a line break is wrapped in quotes, with its
            // inner quotes doubled: 5" pipe, steel becomes "5"" pipe, steel".
            if (text.IndexOf(SepChar) > -1 || text.IndexOf('"') > -1 || text.IndexOf('\n') > -1 || text.IndexOf('\r') > -1)
            {
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }
    }
}
