/*
 * Tests the panel-template helpers on one XML template that has one session panel and two study
 * panels. One study panel carries bad Height and ZIndex values; the other stores a selection of
 * its own. ApplyTemplateToPanels is checked through a delegate that records each placement as
 * text, under both values of TemplateAppliesToAllStudies. Header reading, element lookup and
 * UpdateLocation are checked on a temp file and on the template string itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.QPanelManager;
using Xunit;

namespace MIREVEX.Tests
{
    public class PanelManagerTests
    {
        /// <summary>
        /// {0} becomes the save time and {1} the stored study's ID. The chart's Height and ZIndex
        /// do not parse, and the table carries its own Afternoon selection.
        /// </summary>
        const string Template =
            "<ALLELINPanelTemplate UtcSaved=\"{0}\" DeviceModel=\"NoisePro\">" +
            "<Session><Panel Name=\"General Data Panel\" Top=\"5\" Left=\"212\" Width=\"200\" Height=\"150\" ZIndex=\"3\" /></Session>" +
            "<Study>" +
            "<Panel Name=\"Logged Data Chart\" Top=\"162\" Left=\"5\" Width=\"400\" Height=\"bad\" ZIndex=\"x\" />" +
            "<Panel Name=\"Logged Data Table\" Top=\"162\" Left=\"412\" Width=\"300\" Height=\"120\" ZIndex=\"2\">" +
            "<Selection ID=\"{1}\" StudyIndex=\"2\" Name=\"Afternoon\" NodeType=\"Study\" /></Panel>" +
            "</Study></ALLELINPanelTemplate>";

        static readonly DateTime Saved = new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        static readonly Guid StoredStudy = Guid.NewGuid();

        static string MakeTemplate()
        {
            // The save time is formatted with the current culture, and the header reader has to
            // parse it back to Saved.
            return string.Format(Template, Saved, StoredStudy);
        }

        [Fact]
        public void TemplatePlacesSessionPanelsAndStudyPanelsOnTheChosenStudies()
        {
            var morning = new Selection(1, Guid.NewGuid(), "Morning", Selection.StoredNodeType.Study, "s.ndx");
            var evening = new Selection(3, Guid.NewGuid(), "Evening", Selection.StoredNodeType.Study, "s.ndx");
            // A session with two studies, at indices 1 and 3, is the selection the template is
            // applied to.
            var session = new Selection(0, Guid.NewGuid(), "Shift", Selection.StoredNodeType.Session, "s.ndx", new List<Selection> { morning, evening });

            bool appliesToAll = Settings.Default.TemplateAppliesToAllStudies;
            try
            {
                var placed = new List<string>();
                // Each placement is recorded as name|isSession|selection name (or -)|useXY|Left,
                // so whole placements can be compared at once.
                TemplateHelper.UpdatePanelTemplateDelegate record = (name, isSession, ele, isLocal, sel, useXY) =>
                    placed.Add(string.Format("{0}|{1}|{2}|{3}|{4}", name, isSession, sel == null ? "-" : sel.Name, useXY, ele.GetAttribute("Left")));

                // Study panels go on every study, where the template stored none, at the next free places.
                Settings.Default.TemplateAppliesToAllStudies = true;
                TemplateHelper.ApplyTemplateToPanels(session, MakeTemplate(), record, false);
                Assert.Equal(new[]
                {
                    "General Data Panel|True|-|True|212",
                    "Logged Data Chart|False|Morning|False|5",
                    "Logged Data Table|False|Afternoon|False|412",
                    "Logged Data Chart|False|Evening|False|5",
                    "Logged Data Table|False|Afternoon|False|412",
                }, placed);

                // Otherwise each study panel is placed once, where the template puts it.
                placed.Clear();
                Settings.Default.TemplateAppliesToAllStudies = false;
                TemplateHelper.ApplyTemplateToPanels(session, MakeTemplate(), record, true);
                Assert.Equal(new[]
                {
                    "General Data Panel|True|-|True|212",
                    "Logged Data Chart|False|-|True|5",
                    "Logged Data Table|False|Afternoon|True|412",
                }, placed);
            }
            finally
            {
                // The setting is user-wide, so its earlier value is put back even if an assertion
                // fails.
                Settings.Default.TemplateAppliesToAllStudies = appliesToAll;
            }
        }

        [Fact]
        public void TemplateFilesAndEntriesAreReadBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "PanelManagerTests_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                File.WriteAllText(file, MakeTemplate());
                TemplateHeaderInfo header = TemplateHelper.FindTemplateHeaderInfo(file);
                Assert.Equal(DeviceModelTypes.NoisePro, header.ModelType);
                // UtcSaved is read as UTC and returned in local time.
                Assert.Equal(Saved.ToLocalTime(), header.LastSavedTime);

                File.WriteAllText(file, "not a template");
                header = TemplateHelper.FindTemplateHeaderInfo(file);
                // A file that is not XML gives a zero model type and DateTime.MinValue, not an
                // exception.
                Assert.Equal((DeviceModelTypes)0, header.ModelType);
                Assert.Equal(DateTime.MinValue, header.LastSavedTime);
            }
            finally
            {
                File.Delete(file);
            }

            // True searches only the session panels, and the table is a study panel.
            Assert.Null(TemplateHelper.FindTemplateElement(true, MakeTemplate(), "Logged Data Table"));
            XmlElement table = TemplateHelper.FindTemplateElement(false, MakeTemplate(), "Logged Data Table");
            var point = new Point();
            var size = new Size(10, 10);
            int zIndex = -1;
            // Point, size and zIndex are passed by ref, so each keeps its old value unless the
            // element supplies one that parses.
            TemplateHelper.UpdateLocation(table, ref point, ref size, ref zIndex);
            Assert.Equal(new Point(162, 412), point);   // top in X, left in Y
            Assert.Equal(new Size(300, 120), size);
            Assert.Equal(2, zIndex);

            // Values that don't parse leave what the panel had.
            XmlElement chart = TemplateHelper.FindTemplateElement(false, MakeTemplate(), "Logged Data Chart");
            TemplateHelper.UpdateLocation(chart, ref point, ref size, ref zIndex);
            Assert.Equal(new Point(162, 5), point);
            // Width 400 parses, but Height "bad" leaves the 120 from the table. Likewise ZIndex
            // "x" leaves 2.
            Assert.Equal(new Size(400, 120), size);
            Assert.Equal(2, zIndex);
        }
    }
}
