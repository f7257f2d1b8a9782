// Stand-in for the error-report web service that MIREVEX's clients call (BralaNex.Diagnostics.Quest.ExceptionService
// and the question dialog's client), a server that can't be had here. It answers their SOAP 1.1 calls on this machine:
// ReportExceptionEx and ReportQuestion file a new incident and return its number, SubmitCustomerInformation adds the
// customer's details to an incident; anything else gets a SOAP fault. Incidents are kept in memory.
// Run it alone (ExceptionService.exe [prefix], default http://localhost:8731/) and point the ExceptionServiceURL setting
// at it, or start it from a test on a free port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ExceptionService
{
    public class ExceptionServiceHost : IDisposable
    {
        public const string ServiceNamespace = "http://tempuri.org/";

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Tns = ServiceNamespace;

        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Incident> _incidents = new List<Incident>();
        private Thread _thread;

        /// <param name="prefix">The address the service answers at, ending in "/", e.g. "http://localhost:8731/".</param>
        public ExceptionServiceHost(string prefix)
        {
            _listener.Prefixes.Add(prefix);
        }

        /// <summary>A filed report or question: its operation, its fields by parameter name, and the customer's details.</summary>
        public class Incident
        {
            public int Number;
            public string Operation;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public Dictionary<string, string> CustomerInformation;
        }

        /// <summary>A copy of the incidents filed so far.</summary>
        public List<Incident> Incidents
        {
            get { lock (_incidents) return _incidents.ToList(); }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "ExceptionService" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8731/";
            using (var host = new ExceptionServiceHost(prefix))
            {
                host.Start();
                Console.WriteLine("Error-report service stand-in at {0}; press Enter to stop.", prefix);
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;     // stopped
                }
                string response;
                try
                {
                    context.Response.StatusCode = 200;
                    response = Answer(XDocument.Load(context.Request.InputStream));
                }
                catch (Exception err)
                {
                    context.Response.StatusCode = 500;
                    response = Envelope(new XElement(Soap + "Fault",
                        new XElement("faultcode", "soap:Server"),
                        new XElement("faultstring", err.Message)));
                }
                byte[] bytes = Encoding.UTF8.GetBytes(response);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(XDocument request)
        {
            XElement call = request.Root.Element(Soap + "Body").Elements().First();
            string operation = call.Name.LocalName;
            List<XElement> parameters = call.Elements().ToList();
            switch (operation)
            {
                case "ReportExceptionEx":
                case "ReportQuestion":
                    var incident = new Incident { Operation = operation };
                    foreach (XElement parameter in parameters)
                        incident.Fields[parameter.Name.LocalName] = parameter.Value;
                    lock (_incidents)
                    {
                        incident.Number = _incidents.Count + 1;
                        _incidents.Add(incident);
                    }
                    Console.WriteLine("Incident {0} filed ({1}).", incident.Number, operation);
                    return Envelope(new XElement(Tns + (operation + "Response"), new XElement(Tns + (operation + "Result"), incident.Number)));

                case "SubmitCustomerInformation":
                    // The first parameter is the incident number, the others are the customer's details.
                    int number = Int32.Parse(parameters[0].Value);
                    lock (_incidents)
                    {
                        Incident filed = _incidents.FirstOrDefault(i => i.Number == number);
                        if (filed == null)
                            throw new InvalidDataException(String.Format("No incident {0}.", number));
                        filed.CustomerInformation = parameters.Skip(1).ToDictionary(p => p.Name.LocalName, p => p.Value);
                    }
                    Console.WriteLine("Customer information added to incident {0}.", number);
                    return Envelope(new XElement(Tns + "SubmitCustomerInformationResponse"));

                default:
                    throw new InvalidOperationException(String.Format("Unknown operation {0}.", operation));
            }
        }

        private static string Envelope(XElement content)
        {
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", content));
            return new XDeclaration("1.0", "utf-8", null) + envelope.ToString(SaveOptions.DisableFormatting);
        }
    }
}
