// Stand-in for the MES SOAP service (PCService) that 004's PCServiceSoapClient calls; the real service
// is a server that can't be had here. It answers the two SOAP 1.1 operations the client has,
// CreateWorkOrderIssue and CreateFQCPrint, on an address on this machine, keeps what it was sent in
// Requests, and answers "OK" with the received values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace MESService
{
    public class PCService : IDisposable
    {
        private const string Ns = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Each request: the operation name and its parameters in order.
        /// </summary>
        public List<KeyValuePair<string, List<string>>> Requests { get; } = new List<KeyValuePair<string, List<string>>>();

        /// <param name="prefix">for example http://127.0.0.1:8731/PCService.asmx/</param>
        public PCService(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            XmlElement operation = (XmlElement)request.SelectSingleNode("/s:Envelope/s:Body/*", ns);
            List<string> values = new List<string>();
            foreach (XmlNode parameter in operation.ChildNodes)
            {
                values.Add(parameter.InnerText);
            }
            lock (Requests)
            {
                Requests.Add(new KeyValuePair<string, List<string>>(operation.LocalName, values));
            }

            string result = "OK:" + string.Join(",", values);
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + "<" + operation.LocalName + "Response xmlns=\"" + Ns + "\"><" + operation.LocalName + "Result>"
                + System.Security.SecurityElement.Escape(result)
                + "</" + operation.LocalName + "Result></" + operation.LocalName + "Response></s:Body></s:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// mono MESService.exe [prefix]; runs until it is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            using (PCService service = new PCService(args.Length > 0 ? args[0] : "http://127.0.0.1:8731/PCService.asmx/"))
            {
                Console.WriteLine("MES stand-in listening");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
