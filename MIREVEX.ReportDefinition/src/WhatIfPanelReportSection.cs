/*
 * Adds a parameters table to a what-if calculator section. Its ExtractAsXML overrides the hook
 * declared by CalculatorDataPanelReportSection, so it runs from
 * LoggedDataTablePanelReportSection.ExtractAsXML after the main table and the Item attributes are
 * written. It builds the parameters table with a smaller style map and adds a Table2 attribute to
 * that open Item element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.Common;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Xsl;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using System.Resources;

namespace MIREVEX.ReportDefinition
{
    public class WhatIfPanelReportSection : CalculatorDataPanelReportSection
    {
        public CommonClasses.DynamicListView.DataMatrix Parameters { get; set; }

        public String ParametersTablePath { get; set; }

 
        public override void ExtractAsXML(XmlWriter writer)
        {
            Dictionary<PrintState, PrintStateStyle> printStateStyleMap = new Dictionary<PrintState, PrintStateStyle>();

            string TableRowHeaderStyle = "{StaticResource TableRowHeaderStyle}";
            string TableRowHeader2Style = "{StaticResource TableRowHeader2Style}";
            string CellBlueStyle = "{StaticResource CellBlueStyle}";
            // The same style name as in the base class switches three keys to family-specific
            // ones.
            if (StyleResourceName == "Quest")
            {
                TableRowHeaderStyle = String.Format("{0}{1}{2}", "{StaticResource TableRowHeader", Family, "Style}");
                TableRowHeader2Style = String.Format("{0}{1}{2}", "{StaticResource TableRowHeader2", Family, "Style}");
                CellBlueStyle = String.Format("{0}{1}{2}", "{StaticResource Cell", Family, "Style}");
            }

            // Only left and right header and row states are mapped; the numbered, rotated and
            // date-marker states of the main table have no entry.
            printStateStyleMap.Add(PrintState.headerLeftStyle, new PrintStateStyle(TableRowHeaderStyle, "2", "Left"));
            printStateStyleMap.Add(PrintState.headerRightStyle, new PrintStateStyle(TableRowHeader2Style, "2", "Right"));

            printStateStyleMap.Add(PrintState.evenRowLeftStyle, new PrintStateStyle("{StaticResource CellWhiteStyle}", "2", "Left"));
            printStateStyleMap.Add(PrintState.evenRowRightStyle, new PrintStateStyle("{StaticResource CellWhiteStyle}", "2", "Right"));

            printStateStyleMap.Add(PrintState.oddRowLeftStyle, new PrintStateStyle(CellBlueStyle, "2", "Left"));
            printStateStyleMap.Add(PrintState.oddRowRightStyle, new PrintStateStyle(CellBlueStyle, "2", "Right"));

            // The last argument is false whatever the Name.
            Parameters.CreateFlowDocumentTable(printStateStyleMap, ParametersTablePath, false);
            // Writes no element of its own, so the writer must still be inside a start tag; after
            // element content, WriteAttributeString throws InvalidOperationException.
            writer.WriteAttributeString("Table2", ParametersTablePath);
        }
    }
}
