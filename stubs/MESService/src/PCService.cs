// Stand-in for the MES SOAP service (PCService) that 004's PCServiceSoapClient calls; the real service
// is a server that can't be had here. It answers the two SOAP 1.1 operations the client has,
// CreateWorkOrderIssue and CreateFQCPrint, on an address on this machine, and answers "OK" with the
// received values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;

namespace MESService
{
    public class PCService : Stubs.SoapService
    {
        /// <param name="prefix">for example http://127.0.0.1:8731/PCService.asmx/</param>
        public PCService(string prefix) : base(prefix)
        {
            Start();
        }

        protected override string Run(XmlElement operation, HttpListenerContext context)
        {
            return "OK:" + string.Join(",", operation.ChildNodes.Cast<XmlNode>().Select(p => p.InnerText));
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
