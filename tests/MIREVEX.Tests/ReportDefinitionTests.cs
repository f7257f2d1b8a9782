using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Config.Properties;
using MIREVEX.NoiseFamilyModule;
using MIREVEX.NoiseProModule;
using MIREVEX.ReportDefinition;
using Xunit;

namespace MIREVEX.Tests
{
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class ReportDefinitionTests
    {
        static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        [Fact]
        public void ReportSectionsArriveInTheDefaultTemplatesFlowDocument()
        {
            // Fresh templates: the folder is removed and installed again from those shipped with the program.
            Settings.Default.RemoveReportTemplatesFolder();
            string templates = Settings.Default.GetReportTemplatesFolder();
            string tableFile = Path.Combine(Path.GetTempPath(), "ReportDefinitionTests_" + Guid.NewGuid().ToString("N") + ".xaml");

            var general = new GeneralDataPanelReportSection { Name = "General Data Panel", Display = "General Data", Model = "NoisePro" };
            general.AddRecord(true, 3, "Lavg", 0, "1", 0, "None", 85.2, "85.2 dB");
            general.AddRecord(true, 1, "Dose", 0, "1", 0, "None", 50.0, "50.0 %");

            var log = new DataMatrix();
            log.AddColumn("Time");
            log.AddColumn("Level");
            log.Rows.Add(new List<object> { "3/1/2024 8:00:00 AM", "A & B" });
            log.Rows.Add(new List<object> { "3/1/2024 8:01:00 AM", "<40" });
            log.Rows.Add(new List<object> { "3/2/2024 8:00:00 AM", "72.5" });
            var table = new LoggedDataTablePanelReportSection
            {
                Name = "Logged Data Table", Display = "Logged Data", Model = "NoisePro", Title = "Levels",
                TablePath = tableFile, Data = log, Family = "Noise", StyleResourceName = "Classic"
            };

            var report = new ALLELINReport { StyleName = "Classic", DeviceFamily = "Noise" };
            report.Sections.Add(general);
            report.Sections.Add(table);

            try
            {
                XDocument reportXml = XDocument.Parse(report.ExtractAsXML());
                Assert.Equal("Classic", (string)reportXml.Root.Element("ReportInfo").Attribute("Resource"));
                Assert.Equal(2, reportXml.Root.Elements("Section").Count());

                var transform = new XslCompiledTransform();
                transform.Load(Path.Combine(templates, "SessionReportDefault.xslt"), XsltSettings.TrustedXslt, new XmlUrlResolver());
                var xaml = new StringWriter();
                using (XmlReader input = reportXml.CreateReader())
                using (XmlWriter output = XmlWriter.Create(xaml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    transform.Transform(input, output);
                }
                XElement document = XElement.Parse(xaml.ToString().Replace("xmlns=\"\"", ""));

                Assert.Equal(Xaml + "FlowDocument", document.Name);
                XElement[] sections = document.Elements(Xaml + "Section").ToArray();
                Assert.Equal(new[] { "General Data Panel", "Logged Data Table" }, sections.Select(s => (string)s.Attribute("Tag")));

                string[] generalText = sections[0].Descendants(Xaml + "Paragraph").Select(p => p.Value).ToArray();
                Assert.Contains("General Data", generalText);
                Assert.Contains("Lavg", generalText);
                Assert.Contains("85.2 dB", generalText);
                Assert.Contains("50.0 %", generalText);

                // The logged data table that the section wrote: a header row, then rows in alternating styles, and
                // the change of date marked.
                XElement[] rows = sections[1].Descendants(Xaml + "TableRow").ToArray();
                Assert.Equal(4, rows.Length);
                Assert.Equal(new[] { "Time", "Level" }, rows[0].Elements(Xaml + "TableCell").Select(c => c.Value));
                Assert.Equal("A & B", rows[1].Elements(Xaml + "TableCell").Last().Value);
                Assert.Equal("<40", rows[2].Elements(Xaml + "TableCell").Last().Value);
                Assert.Equal(new[] { "{StaticResource TableRowHeaderStyle}", "{StaticResource CellBlueStyle}", "{StaticResource CellWhiteStyle}", "{StaticResource CellBlueStyle}" },
                             rows.Select(r => (string)r.Element(Xaml + "TableCell").Attribute("Style")));
                Assert.Equal("{StaticResource ParagraphDateChangeMarkerStyle}", (string)rows[3].Descendants(Xaml + "Paragraph").First().Attribute("Style"));
            }
            finally
            {
                File.Delete(tableFile);
            }
        }

        [Fact]
        public void TemplateReportOfANoiseProSessionHoldsItsInformationGeneralDataAndCalibrationHistory()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ReportDefinitionTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            BaseModuleDAL dal = ModuleManagerTests.ConvertImage(folder, Path.Combine(folder, "NoisePro.nfd")).ModuleDAL;
            Guid sessionID = dal.LoadSessionID();
            var session = new Selection(Selection.SessionIndex, sessionID, "Session", Selection.StoredNodeType.Session, dal.FileName);

            try
            {
                // The sections of the shipped templates, built and given their elements as the report view builds them.
                Settings.Default.RemoveReportTemplatesFolder();
                var doc = new XmlDocument();
                doc.Load(Path.Combine(Settings.Default.GetReportTemplatesFolder(), "ReportSections.xslt"));
                var nsMgr = new XmlNamespaceManager(doc.NameTable);
                nsMgr.AddNamespace("allelin", "urn:schemas-quest-com");
                var sections = new List<BaseReportSection>();
                foreach (XmlElement node in doc.SelectNodes("//allelin:Section[not(@QuickReport='False')]", nsMgr))
                {
                    var section = (BaseReportSection)Activator.CreateInstance(typeof(BaseReportSection).Assembly.GetType(node.GetAttribute("Type")));
                    section.Name = node.GetAttribute("Name");
                    section.Display = node.GetAttribute("Display");
                    section.Family = dal.FamilyCategoryName;
                    section.Selection = session;
                    section.AvailableMeters = dal.GetSessionAvailableMeters(sessionID, string.Empty);
                    XmlElement sectionNode = section is LoggedDataChartPanelReportSection
                        ? (XmlElement)doc.SelectSingleNode("//allelin:Section[@Type='MIREVEX.ReportDefinition.LoggedDataTablePanelReportSection']", nsMgr)
                        : node;
                    section.ParseTemplateSectionElements(sectionNode, nsMgr, dal.DeviceModeTypeID.ToString(), true);
                    sections.Add(section);
                }

                // The statistics table's creator (which needs WPF) fills the section's first entry: it has one.
                Assert.Single(((StatisticsTablePanelReportSection)sections.Single(s => s.Name == "Statistics Table")).Storage);
                // NoisePro offers the "What If" panel, whose creator fills nothing here (its section would end the
                // report's XML where it stands): the template report leaves it out.
                Assert.DoesNotContain(sections, s => s is WhatIfPanelReportSection);

                // The sections filled by the panels of their names that the session offers, as the report view fills
                // them, by those of NoisePro's panel creators that need no WPF; the unfilled sections are removed as
                // the view removes them.
                var creators = new BasePanelCreator[] { new NoiseProCalibrationHistoryPanelCreator(), new InformationPanelCreator(), new NoiseGeneralDataPanelCreator() };
                foreach (BasePanelCreator creator in creators.Where(c => c.CanAddPanel(dal, session)))
                {
                    BaseReportSection section = sections.FirstOrDefault(s => s.Name == creator.GetText(dal, session));
                    if (section != null)
                    {
                        section.Model = dal.DeviceModeTypeID.ToString();
                        creator.PopulateReportSection(section, dal, session);
                    }
                }
                sections.RemoveAll(s => s.Model == null);

                // The general data: each meter's setting, levels, dose, TWA and criterion level, a level the meter
                // did not keep shown as "--".
                var general = (GeneralDataPanelReportSection)sections.Single(s => s.Name == "General Data Panel");
                Func<bool, Enum, int, string> shown = (isMeasurement, id, meter) => general.Storage.Single(
                    e => e.IsMeasurement == isMeasurement && e.ID == Convert.ToInt32(id) && Convert.ToInt32(e.Meter) == meter).DisplayedValue;
                Assert.Equal(12, general.Storage.Count);
                Assert.Equal("85.6", shown(true, MeasurementIDs.Lavg, 0));
                Assert.Equal("13.6", shown(true, MeasurementIDs.Dose, 0));
                Assert.Equal("81.6", shown(true, MeasurementIDs.Leq, 1));
                Assert.Equal("--", shown(true, MeasurementIDs.Leq, 0));
                Assert.Equal("ACGIH", shown(false, ParameterIDs.DosimeterSettingName, 1));

                // The information: the session's name and serial number.
                var info = (InformationPanelReportSection)sections.Single(s => s.Name == "Information Panel");
                Assert.Equal(ModuleManagerTests.SerialNumber + "_362024_070000", info.Storage.Single(e => e.Name == "Name").DisplayedValue);
                Assert.Equal(ModuleManagerTests.SerialNumber, info.Storage.Single(e => e.Name == "Serial Number").DisplayedValue);

                // No section cuts the report short: its last one, the calibration history, is in it.
                var report = new ALLELINReport { StyleName = "Classic", DeviceFamily = dal.FamilyCategoryName };
                report.Sections.AddRange(sections);
                Assert.Equal("Calibration History", (string)XDocument.Parse(report.ExtractAsXML()).Root.Elements("Section").Last().Attribute("Name"));
            }
            finally
            {
                dal.Cleanup();
                Directory.Delete(folder, true);
            }
        }
    }
}
