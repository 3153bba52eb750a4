// Shared by the SOAP stand-ins in stubs/ (MESService, WinOAWebService): an HTTP listener on an address
// on this machine that takes SOAP 1.1 document/literal requests, hands the body's operation element to
// Run and answers <Operation>Response/<Operation>Result with the text Run returns, or a SOAP fault
// (HTTP 500) whose faultstring is the message of what it threw.
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs
{
    public abstract class SoapService : IDisposable
    {
        private const string Ns = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();

        protected SoapService(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// Starts answering; called by the derived class once it is set up.
        /// </summary>
        protected void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        protected abstract string Run(XmlElement operation, HttpListenerContext context);

        protected static string Arg(XmlElement operation, string name)
        {
            foreach (XmlNode node in operation.ChildNodes)
            {
                if (node.LocalName == name)
                {
                    return node.InnerText;
                }
            }
            throw new ArgumentException("missing " + name);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext());
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            XmlElement operation = (XmlElement)request.SelectSingleNode("/s:Envelope/s:Body/*", ns);
            string name = operation.LocalName;
            string content;
            try
            {
                content = "<" + name + "Response xmlns=\"" + Ns + "\"><" + name + "Result>" + System.Security.SecurityElement.Escape(Run(operation, context))
                    + "</" + name + "Result></" + name + "Response>";
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                content = "<s:Fault><faultcode>s:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(ex.Message) + "</faultstring></s:Fault>";
            }
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + content + "</s:Body></s:Envelope>";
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
}
