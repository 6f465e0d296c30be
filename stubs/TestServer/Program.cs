// Stand-in for the test server (the SOAP web service behind TestWebService.TestService), which can't be had.
// A console program: it answers every ITestService operation over SOAP 1.1 on http://127.0.0.1:<port>/ with
// HttpListener, and does the work on its own data folder (see TestServiceStandIn). On an empty data folder it
// first writes its small sample school (DataGenerator).
//   mono TestServer.exe <port> <dataFolder>
//   mono TestServer.exe generate <port> <dataFolder>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.TestServer
{
    public static class Program
    {
        public const string ServiceNamespace = "http://pilot.test.example/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        public static int Main(string[] args)
        {
            bool generateOnly = args.Length == 3 && args[0] == "generate";
            if (args.Length != 2 && !generateOnly)
            {
                Console.Error.WriteLine("usage: TestServer.exe [generate] <port> <dataFolder>");
                return 2;
            }
            int port = int.Parse(args[args.Length - 2], CultureInfo.InvariantCulture);
            string dataFolder = Path.GetFullPath(args[args.Length - 1]);
            string serviceUrl = string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/TestService.asmx", port);

            if (generateOnly || !File.Exists(Path.Combine(dataFolder, TestServiceStandIn.UsersFile)))
            {
                DataGenerator.Write(dataFolder, serviceUrl);
                Console.WriteLine("Data written to {0}", dataFolder);
                if (generateOnly)
                {
                    return 0;
                }
            }

            var service = new TestServiceStandIn(dataFolder);
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("Test server stand-in listening on {0}", serviceUrl);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(service, context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        // Reads one SOAP request, calls the ITestService method named by its body and writes the SOAP answer or fault.
        private static void Answer(ITestService service, HttpListenerContext context)
        {
            string operation = null;
            byte[] answer;
            try
            {
                var request = new XmlDocument();
                request.Load(context.Request.InputStream);
                var body = (XmlElement)request.DocumentElement["Body", SoapNamespace];
                XmlElement call = body.ChildNodes.OfType<XmlElement>().First();
                operation = call.LocalName;
                MethodInfo method = typeof(ITestService).GetMethod(operation);
                string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
                if (method == null || call.NamespaceURI != ServiceNamespace || action != ServiceNamespace + operation)
                {
                    throw new InvalidOperationException("Unknown operation: " + action);
                }
                object[] arguments = method.GetParameters().Select(p => ReadArgument(call, p)).ToArray();
                object result;
                try
                {
                    result = method.Invoke(service, arguments);
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
                answer = Envelope(writer =>
                {
                    writer.WriteStartElement(operation + "Response", ServiceNamespace);
                    if (method.ReturnType != typeof(void))
                    {
                        WriteValue(writer, operation + "Result", result);
                    }
                    writer.WriteEndElement();
                });
                context.Response.StatusCode = 200;
                Console.WriteLine("{0:s} {1}", DateTime.Now, operation);
            }
            catch (Exception ex)
            {
                answer = Envelope(writer =>
                {
                    writer.WriteStartElement("Fault", SoapNamespace);
                    writer.WriteElementString("faultcode", "soap:Server");
                    writer.WriteElementString("faultstring", ex.Message);
                    writer.WriteElementString("detail", string.Empty);
                    writer.WriteEndElement();
                });
                context.Response.StatusCode = 500;
                Console.WriteLine("{0:s} {1} fault: {2}", DateTime.Now, operation, ex.Message);
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        private static object ReadArgument(XmlElement call, ParameterInfo parameter)
        {
            XmlElement element = call[parameter.Name, ServiceNamespace];
            if (element == null || element.GetAttribute("nil", XsiNamespace) == "true")
            {
                return null;
            }
            Type type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
            string text = element.InnerText;
            if (type == typeof(Guid))
            {
                return new Guid(text);
            }
            if (type == typeof(long))
            {
                return XmlConvert.ToInt64(text);
            }
            return text;
        }

        private static byte[] Envelope(Action<XmlWriter> writeBody)
        {
            using (var stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                    writer.WriteAttributeString("xmlns", "xsi", null, XsiNamespace);
                    writer.WriteStartElement("Body", SoapNamespace);
                    writeBody(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return stream.ToArray();
            }
        }

        // Writes a result the way the proxy's XmlSerializer reads it: simple values as text, a BatchStream through its
        // own WriteXml, an array as one element per item, another object as one element per public property.
        private static void WriteValue(XmlWriter writer, string name, object value)
        {
            if (value == null)
            {
                return;
            }
            writer.WriteStartElement(name, ServiceNamespace);
            if (value is IXmlSerializable)
            {
                ((IXmlSerializable)value).WriteXml(writer);
            }
            else if (value is Array)
            {
                foreach (object item in (Array)value)
                {
                    WriteValue(writer, item.GetType().Name, item);
                }
            }
            else if (value is string || value.GetType().IsValueType)
            {
                writer.WriteString(ToXmlString(value));
            }
            else
            {
                foreach (PropertyInfo property in value.GetType().GetProperties())
                {
                    WriteValue(writer, property.Name, property.GetValue(value, null));
                }
            }
            writer.WriteEndElement();
        }

        private static string ToXmlString(object value)
        {
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (value is bool)
            {
                return XmlConvert.ToString((bool)value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
