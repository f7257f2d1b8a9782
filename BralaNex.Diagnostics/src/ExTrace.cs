/*
 * Formats and writes trace output through the static System.Diagnostics.Trace listeners, prefixing
 * most lines with a timestamp and the first calling method outside this class. Every write path
 * takes one shared lock, so lines from different threads come out whole. The lock is reentrant,
 * which lets ShowException and ShowListeners call WriteLineIf while already holding it. The three
 * static flags are the default preamble settings, and the Ex variants override them per call.
 * Critical errors are logged here before the error dialog opens.
 */
using System;
using System.Text;
using System.Windows;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace BralaNex.Diagnostics
{
    public class ExTrace
    {
        /// <summary>
        /// This single lock guards all trace writes, so multi-line output such as a hex dump is not
        /// interleaved with other threads' lines.
        /// </summary>
        private static readonly object CritSec = new object();
        /// <summary>
        /// These defaults are read by WriteMethodIf and WriteLineIf without locking, so a change on
        /// one thread applies to later calls on every thread.
        /// </summary>
        private static bool _showParameters = false;
        private static bool _showType = true;
        private static bool _showThreadId = false;

        public static bool ShowParameters
        {
            get { return _showParameters; }
            set { _showParameters = value; }
        }
        public static bool ShowType
        {
            get { return _showType; }
            set { _showType = value; }
        }
        public static bool ShowThreadId
        {
            get { return _showThreadId; }
            set { _showThreadId = value; }
        }
        
        /// <summary>
        /// AutoFlush and IndentSize are process-wide Trace settings, so they affect every
        /// registered listener, not only the one added here.
        /// </summary>
        public static void AddTextWriterTraceListener(bool autoFlush, int indentSize, string initializeData, TraceOptions traceOutputOptions)
        {
            Trace.AutoFlush = autoFlush;
            Trace.IndentSize = indentSize;

            TextWriterTraceListener textWriter = new TextWriterTraceListener(initializeData)
            {
                TraceOutputOptions = traceOutputOptions,
            };
            Trace.Listeners.Add(textWriter);
        }
        public static void RemoveDefaultTraceListener()
        {
            // "Default" is the name the framework gives its built-in DefaultTraceListener.
            Trace.Listeners.Remove("Default");
        }
        public static void ShowAppStart()
        {
            try
            {
                // The calling assembly is the one whose method invoked ShowAppStart, so the banner
                // names that assembly and its product version, not this library.
                Assembly caller = Assembly.GetCallingAssembly();
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(caller.Location);
                Trace.WriteLine(string.Format("=================={0} ProdVer: {1} Started@{2}==================", caller.FullName, fileVersion.ProductVersion, DateTime.Now));
            }
            catch (Exception err)
            {
                // A failure while reading version info is logged rather than thrown, so the banner
                // never stops startup.
                ShowException(err);
            }
        }
        public static string ShowException(Exception excp)
        {
            lock (CritSec)
            {
                // Only the outer exception and its first inner exception are recorded; deeper
                // inner exceptions are not walked.
                string exceptionInformation = string.Format("!! {0}-{1}", excp.Message, excp.StackTrace);
                if (excp.InnerException != null)
                {
                    exceptionInformation += string.Format("{0} INNER EXCEPTION: {1}-{2}", Environment.NewLine, excp.InnerException.Message, excp.InnerException.StackTrace);
                }
                // This goes through WriteLineIf so the text gets the caller preamble. The same
                // text is returned so callers can reuse it.
                WriteLineIf(true, exceptionInformation);
                return exceptionInformation;
            }
        }
        public static void ShowCriticalError(string title, Exception err, Window owner)
        {
            // Empty version and serial number are passed, so any report sent from the dialog
            // carries empty values for both.
            InternalShowCriticalError(title, err, string.Empty, string.Empty, owner);
        }
        public static void ShowCriticalError(string title, Exception err, string productVersion, string serialNumber, Window owner)
        {
            InternalShowCriticalError(title, err, productVersion, serialNumber, owner);
        }

        public static void WriteMethodIf(bool condition)
        {
            if (condition)
            {
                lock (CritSec)
                {
                    Trace.WriteLineIf(true, GetPreambleMessage(_showThreadId, _showType, _showParameters));
                }
            }
        }
        public static void WriteMethodIfEx(bool condition, bool showThreadId, bool showType, bool showParameters)
        {
            if (condition)
            {
                lock (CritSec)
                {
                    Trace.WriteLineIf(true, GetPreambleMessage(showThreadId, showType, showParameters));
                }
            }
        }
        public static void WriteLineIf(bool condition, string line)
        {
            if (condition)
            {
                lock (CritSec)
                {
                    // With default flags, a call from MyApp.Worker.Run writes "[9:05:03.1234
                    // MyApp.Worker.Run()] text".
                    Trace.WriteLineIf(true, string.Format("{0} {1}", GetPreambleMessage(_showThreadId, _showType, _showParameters), line));
                }
            }
        }
        public static void WriteLineIfEx(bool condition, string line, bool showThreadId, bool showType, bool showParameters)
        {
            if (condition)
            {
                lock (CritSec)
                {
                    Trace.WriteLineIf(true, string.Format("{0} {1}", GetPreambleMessage(showThreadId, showType, showParameters), line));
                }
            }
        }
        public static void WriteLineNoPreambleIf(bool condition, string line)
        {
            if (condition)
            {
                lock (CritSec)
                {
                    Trace.WriteLineIf(true, line);
                }
            }
        }
        /// <summary>
        /// Nothing is written for a false condition or a null or empty buffer, and count is clipped
        /// to the buffer length.
        /// </summary>
        public static void PrintBufferBytes(bool condition, byte[] buff, int count)
        {
            if (condition && buff != null && buff.Length > 0)
            {
                if (buff.Length < count) count = buff.Length;
                lock (CritSec)
                {
                    // Any exception while formatting is swallowed, so a dump never disturbs the
                    // caller.
                    try
                    {
                        Trace.WriteLine("");
                        int i = 0;
                        ASCIIEncoding ASCII = new ASCIIEncoding();
                        char[] c = new char[16];
                        while (i < count)
                        {
                            string theHex = string.Format("HEX DUMP: {0:x4}  ", i);
                            int j;
                            // After this loop, j is the byte count on the row and i points past
                            // those bytes, so i - j is the row start. Example: count 20 gives a
                            // full row at offset 0000, then a row at 0010 with j = 4, read from
                            // index 16.
                            for (j = 0; j < 16 && i < count; j++, i++)
                            {
                                theHex += string.Format("{0:x2} ", buff[i]);
                            }
                            // Each missing byte gets three spaces, the width of "xx ", so the
                            // character column lines up on a short last row; j = 4 gives 12 pads.
                            for (int k = (16 - j); k > 0; k--)
                            {
                                theHex += "   ";
                            }
                            ASCII.GetChars(buff, (i - j), j, c, 0);
                            for (int k = 0; k < j; k++)
                            {
                                if (c[k] < 32 || c[k] > 127) c[k] = '.';
                            }
                            theHex += "  " + new string(c, 0, j);
                            Trace.WriteLine(theHex);
                        }
                        Trace.WriteLine("");
                    }
                    catch { }
                }
            }
        }
        public static void ShowListeners()
        {
            // The whole list is written under one lock hold, so other threads' lines cannot land
            // between the header and the numbered entries.
            lock (CritSec)
            {
                int i = 1;
                WriteLineIf(true, "----------------------");
                WriteLineIf(true, "TRACE LISTENERS:");
                foreach (TraceListener tl in Trace.Listeners)
                {
                    WriteLineIf(true, string.Format("{0}. {1}", i++, tl.Name));
                }
                WriteLineIf(true, "----------------------");
            }
        }
        public static void ShowTraceLevel(ExTraceSwitch exts)
        {
            WriteLineIf(true, string.Format("(SWITCH LEVEL): {0}={1}", exts.DisplayName, exts.Level));
        }

        public static void InternalShowCriticalError(string title, Exception err, string productVersion, string serialNumber, Window owner)
        {
            // The exception is logged first, so it reaches the trace even if the user never sends
            // it. The dialog call then blocks until the window closes.
            ExTrace.ShowException(err);
            CriticalErrorDialog dlg = new CriticalErrorDialog(owner)
            {
                ProductVersion = productVersion,
                SerialNumber = serialNumber,
            };
            dlg.ShowException(title, err);
        }
        private static string GetPreambleMessage(bool showThreadId, bool showType, bool showParameters)
        {
            StringBuilder message = new StringBuilder();
            // Frame 0 is this method itself, so the walk starts at frame 1. It skips types ending
            // in "ExTrace" or starting with "System". Example: Foo.Bar calls WriteLineIf; frame 1
            // is WriteLineIf (skipped) and frame 2 is Foo.Bar. Any type in a namespace starting
            // with "System" is skipped too.
            StackTrace st = new StackTrace();
            int n = 0;
            StackFrame sf;
            MethodBase mb;
            string typeName;
            do
            {
                n++;
                sf = st.GetFrame(n);
                mb = sf.GetMethod();
                typeName = mb.ReflectedType.FullName;
            }
            while (typeName.StartsWith("System") || typeName.EndsWith("ExTrace"));

            message.Append("[");
            message.Append(DateTime.Now.ToString("H:mm:ss.ffff"));
            message.Append(" ");
            if (showThreadId)
            {
                // No space follows the thread part, giving "(T:0x1a)MyApp.Worker.Run(".
                message.Append("(T:0x");
                message.Append(System.Threading.Thread.CurrentThread.ManagedThreadId.ToString("x"));
                message.Append(")");
            }
            if (showType)
            {
                message.Append(typeName);
                message.Append(".");
            }
            // Constructors report as ".ctor", so with ShowType on this yields
            // "MyApp.Worker.MyApp.Worker Constructor(".
            if (mb.Name.Equals(".ctor"))
            {
                message.Append(typeName + " Constructor");
            }
            else
            {
                message.Append(mb.Name);
            }
            message.Append("(");

            if (showParameters)
            {
                // Only declared parameter types and names are listed, never argument values, e.g.
                // "Run(String name, Int32 count)".
                ParameterInfo[] pinfo = mb.GetParameters();
                for (int i = 0; i < pinfo.Length; i++)
                {
                    message.Append(pinfo[i].ParameterType.Name);
                    message.Append(" ");
                    message.Append(pinfo[i].Name);
                    if (i != pinfo.Length - 1) message.Append(", ");
                }
            }
            message.Append(")] ");

            return message.ToString();
        }
    }
}
