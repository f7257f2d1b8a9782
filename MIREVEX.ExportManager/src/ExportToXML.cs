/*
 * Writes export entries as nested XML. A root element carries the save time in UTC, and each entry
 * gets an element named from its title. Inside it, each data row gets a Row element holding one
 * element per column, named from the column name and holding the formatted, escaped value. Titles
 * and column names go through FixTextToXmlElement so they form legal element names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MIREVEX.CommonClasses;
using DynamicListView = MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.ExportManager
{
    class ExportToXML
    {
        #region "Class Variables"
        const string ExportHeader = "QSPIIExport";
        const string SaveDateName = "UTCSaved";
        const string RowElementName = "Row";
        const string ValueElementName = "Value";
        private static int _progress = 0;
        #endregion

        #region "Main Export Code"
        internal static void WriteData(List<ExportEntry> exportEntries, string filename)
        {
            _progress = 0;
            using (TextWriter w = new StreamWriter(filename, false))
            {
                w.WriteStartDocument();
                w.WriteStartElementStart(ExportHeader);
                // DateTime.ToString() uses the current culture, so the layout of the saved time
                // follows machine settings.
                w.WriteAttributeString(SaveDateName, DateTime.UtcNow.ToString());
                w.WriteStartElementEnd();
                foreach (ExportEntry entry in exportEntries)
                {
                    string title = FixTextToXmlElement(entry.Title);
                    w.WriteStartElement(title);

                    DynamicListView.DataMatrix dataTable = entry.DataTable;

                    foreach (List<object> rowData in dataTable.Rows)
                    {
                        QExportManager.UpdateProgress(++_progress);
                        w.WriteStartElement(RowElementName);
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            DynamicListView.MatrixColumn col = dataTable.Columns[i];

                            // The same column name is converted again for every row, which gives
                            // the same element name each time.
                            string name = FixTextToXmlElement(col.Name);

                            // SecurityElement.Escape replaces &, <, >, double quote and apostrophe
                            // with entities before the value is written.
                            w.WriteElementString(name, System.Security.SecurityElement.Escape(string.Format(col.StringFormat, rowData[i])));
                        }

                        w.WriteEndElement(RowElementName);
                    }
                    w.WriteEndElement(title);
                }
                w.WriteEndElement(ExportHeader);
                w.WriteEndDocument();
            }
        }

        private static string FixTextToXmlElement(string text)
        {
            // Spaces, colons and slashes become underscores, angle brackets become _GT_ and _LT_,
            // and % becomes a localized word.
            string fixedText = text.Replace(" ", "_").Replace(">", "_GT_").Replace("<", "_LT_").Replace(":", "_").Replace("/", "_")
                .Replace("%", Localizer.MIREVEXLocalizer.TranslateString("_Percent"));
            // Any other character not allowed in an XML name becomes an underscore, e.g. 2 Hz
            // (max) becomes 2_Hz__max_.
            fixedText = new string(Array.ConvertAll(fixedText.ToCharArray(), c => System.Xml.XmlConvert.IsNCNameChar(c) ? c : '_'));

            if (String.IsNullOrEmpty(fixedText))
            {
                // An empty title or column name still yields a usable element name.
                fixedText = "V"; //used for value
            }

            // Names can't start with a digit, so the example above ends as _2_Hz__max_.
            if (Char.IsNumber(fixedText[0]))
            {
                fixedText = "_" + fixedText;
            }
            return fixedText;
        }
        #endregion
    }
}
