/*
 * Tests the diagnostics layer: trace switches whose levels come from their settings, ExTrace lines
 * and hex dumps written to trace listeners, and the exception-service client reporting incidents
 * and questions. The trace test attaches a listener to the global Trace listeners only for its
 * duration. The service tests point the client's URL setting at a local ExceptionServiceHost on a
 * free port and restore the setting afterward.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BralaNex.Diagnostics;
using BralaNex.Diagnostics.Quest;
using ExceptionService;
using MIREVEX.Config.Properties;
using Xunit;
using ExceptionServiceClient = BralaNex.Diagnostics.Quest.ExceptionService;

namespace MIREVEX.Tests
{
    public class DiagnosticsTests
    {
        [Fact]
        public void ExTraceSwitchLevelsComeFromTheSwitchSettings()
        {
            // Each switch takes its level from the switch setting of the same name; this one
            // enables errors but not warnings.
            var error = new ExTraceSwitch("ErrorTestSwitch", "test");
            Assert.True(error.TraceError);
            Assert.False(error.TraceWarning);
            Assert.False(error.TraceSuperVerbose);

            var verbose = new ExTraceSwitch("VerboseTestSwitch", "test");
            Assert.True(verbose.TraceVerbose);
            Assert.False(verbose.TraceSuperVerbose);

            // Both names reach the super-verbose level.
            foreach (string name in new[] { "SuperVerboseTestSwitch", "NamedSuperVerboseTestSwitch" })
            {
                var superVerbose = new ExTraceSwitch(name, "test");
                Assert.True(superVerbose.TraceSuperVerbose, name);
            }

            // A name with no setting traces nothing, not even errors.
            Assert.False(new ExTraceSwitch("UndeclaredTestSwitch", "test").TraceError);
        }

        [Fact]
        public void ExTraceWritesLinesWithTheCallerAndHexDumpsThroughTheListeners()
        {
            var output = new StringWriter();
            var listener = new TextWriterTraceListener(output, "DiagnosticsTests");
            // Trace.Listeners is global, so the listener is removed in finally to keep its output
            // out of other tests.
            Trace.Listeners.Add(listener);
            try
            {
                ExTrace.WriteLineIf(true, "download started");
                ExTrace.WriteLineIf(false, "not written");
                byte[] buffer = new byte[20];
                // The first 16 bytes are the letters A to P, the last four 0x10 to 0x13, which are
                // not printable.
                for (int i = 0; i < buffer.Length; i++)
                    buffer[i] = (byte)(i < 16 ? 'A' + i : i);
                ExTrace.PrintBufferBytes(true, buffer, 64);
                // Flushed before removal so the StringWriter holds every line.
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // A written line has a bracketed prefix ending in the caller's full method name, then
            // two spaces and the message.
            Assert.Contains(lines, l => l.StartsWith("[") && l.EndsWith(" MIREVEX.Tests.DiagnosticsTests.ExTraceWritesLinesWithTheCallerAndHexDumpsThroughTheListeners()]  download started"));
            Assert.DoesNotContain(lines, l => l.Contains("not written"));
            // Each dump line gives a four-digit hex offset, up to 16 hex bytes, then their ASCII.
            Assert.Contains("HEX DUMP: 0000  41 42 43 44 45 46 47 48 49 4a 4b 4c 4d 4e 4f 50   ABCDEFGHIJKLMNOP", lines);
            // The 4-byte last line pads the 12 missing byte columns with three spaces each, plus
            // one, so its ASCII column lines up; unprintable bytes show as dots.
            Assert.Contains("HEX DUMP: 0010  10 11 12 13" + new string(' ', 1 + 12 * 3) + "  ....", lines);
        }

        [Fact]
        public void ExceptionServiceReportsToTheServiceAndFailsWhenItIsUnreachable()
        {
            string url = Settings.Default.ExceptionServiceURL;
            string prefix = String.Format("http://localhost:{0}/", FreePort());
            try
            {
                // The client takes its URL from this setting, so the setting is changed before the
                // client is created.
                Settings.Default.ExceptionServiceURL = prefix + "ExceptionService.asmx";
                using (var service = new ExceptionServiceHost(prefix))
                {
                    service.Start();
                    var client = new ExceptionServiceClient();

                    // Each report returns its incident number, and the two numbers differ.
                    int first = client.ReportExceptionEx("SN1", "1.0", "MIREVEX", "Unix", "Boom", "at A.B()", "", "", "KEY-1");
                    int second = client.ReportExceptionEx("SN1", "1.0", "MIREVEX", "Unix", "Bang", "at C.D()", "inner", "at E.F()", "KEY-1");
                    client.SubmitCustomerInformation(second, "clicked Download", "Ann", "Lee", "ACME", "Engineer", "555", "ann@example.com");

                    Assert.NotEqual(first, second);
                    ExceptionServiceHost.Incident incident = service.Incidents.Single(i => i.Number == second);
                    // The host records the fields in the order they were passed.
                    Assert.Equal(new[] { "SN1", "1.0", "MIREVEX", "Unix", "Bang", "at C.D()", "inner", "at E.F()", "KEY-1" }, incident.Fields.Values.ToArray());
                    Assert.Equal("clicked Download", incident.CustomerInformation.Values.First());
                    Assert.Contains("ann@example.com", incident.CustomerInformation.Values);
                }

                // Once the host is disposed nothing listens at the URL, and the client throws
                // WebException instead of returning a number.
                Assert.Throws<WebException>(() => new ExceptionServiceClient().ReportExceptionEx("SN1", "1.0", "", "", "", "", "", "", ""));
            }
            finally
            {
                Settings.Default.ExceptionServiceURL = url;
            }
        }

        /// <summary>
        /// The question dialog (MIREVEX.Dialogs) files its question through the same client.
        /// </summary>
        [Fact]
        public void ExceptionServiceFilesAQuestionWithTheCustomersDetails()
        {
            string url = Settings.Default.ExceptionServiceURL;
            string prefix = String.Format("http://localhost:{0}/", FreePort());
            try
            {
                Settings.Default.ExceptionServiceURL = prefix + "ExceptionService.asmx";
                using (var service = new ExceptionServiceHost(prefix))
                {
                    service.Start();
                    var client = new ExceptionServiceClient();

                    // The incidence type is recorded by name, last among the fields, under the
                    // operation ReportQuestion.
                    int number = client.ReportQuestion("0", "1.0", "Submit a Question", "Unix", "KEY-1", IncidenceType.Question);
                    client.SubmitCustomerInformation(number, "How do I export?", "Ann", "Lee", "ACME", "", "555", "ann@example.com");

                    ExceptionServiceHost.Incident incident = service.Incidents.Single(i => i.Number == number);
                    Assert.Equal("ReportQuestion", incident.Operation);
                    Assert.Equal(new[] { "0", "1.0", "Submit a Question", "Unix", "KEY-1", "Question" }, incident.Fields.Values.ToArray());
                    Assert.Equal("How do I export?", incident.CustomerInformation.Values.First());
                }
            }
            finally
            {
                Settings.Default.ExceptionServiceURL = url;
            }
        }

        /// <summary>
        /// Binding port 0 on loopback lets the system choose an unused port; the listener is
        /// stopped again so the host can take that port.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
