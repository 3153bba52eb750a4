// Stand-in for the OA file web service that 007's WinOAWebService client calls; the real service is a
// server that can't be had here. It answers the client's SOAP 1.1 operations on an address on this
// machine and does the real file work under its root folder: CreateBlankFile makes <root>/<svrTag>/<file>
// of the given length (CreatePhysicalPathBlankFile makes <root>/<file>) and remembers it for the caller's
// session cookie, UploadFileBytes writes the whole file, UploadFileChunkBytes writes a chunk at its
// offset, DownloadFileBytes returns a file under the root, SaveUploadFilesInfo appends the upload record
// to <root>/UploadFilesInfo.txt. It refuses a blank file longer than its limit. Success is "SUC".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace OAFileService
{
    public class FileService : Stubs.SoapService
    {
        private readonly string root;
        private readonly long maxLength;
        private readonly Dictionary<string, string> sessionFiles = new Dictionary<string, string>();

        /// <param name="prefix">for example http://127.0.0.1:8732/WinOAWebService.asmx/</param>
        public FileService(string prefix, string root, long maxLength) : base(prefix)
        {
            this.root = Path.GetFullPath(root);
            this.maxLength = maxLength;
            Directory.CreateDirectory(this.root);
            Start();
        }

        /// <summary>
        /// A path under the root
        /// </summary>
        private string UnderRoot(string relative)
        {
            return Path.Combine(root, relative.Replace('\\', '/'));
        }

        protected override string Run(XmlElement op, HttpListenerContext context)
        {
            string session = context.Request.Cookies["OASession"]?.Value;
            if (session == null)
            {
                session = Guid.NewGuid().ToString("N");
                context.Response.SetCookie(new Cookie("OASession", session, "/"));
            }
            switch (op.LocalName)
            {
                case "CreateBlankFile":
                    return CreateBlank(Path.Combine(Arg(op, "svrTag"), Arg(op, "fileName")), long.Parse(Arg(op, "length")), session);
                case "CreatePhysicalPathBlankFile":
                    return CreateBlank(Arg(op, "fileName"), long.Parse(Arg(op, "length")), session);
                case "UploadFileBytes":
                    return Write(session, Convert.FromBase64String(Arg(op, "data")), 0);
                case "UploadFileChunkBytes":
                    return Write(session, Convert.FromBase64String(Arg(op, "data")), long.Parse(Arg(op, "offset")));
                case "DownloadFileBytes":
                    return Convert.ToBase64String(File.ReadAllBytes(UnderRoot(Arg(op, "serverFileName"))));
                case "SaveUploadFilesInfo":
                    File.AppendAllText(Path.Combine(root, "UploadFilesInfo.txt"), Arg(op, "srvTag") + "\t" + Arg(op, "fileTitle") + "\t" + Arg(op, "fileSize") + "\t" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
                    return "SUC";
            }
            return "unknown operation " + op.LocalName;
        }

        private string CreateBlank(string relative, long length, string session)
        {
            if (length > maxLength)
            {
                return "file too large: " + length + " > " + maxLength;
            }
            string path = UnderRoot(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                file.SetLength(length);
            }
            lock (sessionFiles)
            {
                sessionFiles[session] = path;
            }
            return "SUC";
        }

        private string Write(string session, byte[] data, long offset)
        {
            string path;
            lock (sessionFiles)
            {
                if (!sessionFiles.TryGetValue(session, out path))
                {
                    return "no blank file created";
                }
            }
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Write))
            {
                file.Seek(offset, SeekOrigin.Begin);
                file.Write(data, 0, data.Length);
            }
            return "SUC";
        }
    }

    public static class Program
    {
        /// <summary>
        /// mono OAFileService.exe [prefix] [root folder] [max file length]; runs until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            using (new FileService(args.Length > 0 ? args[0] : "http://127.0.0.1:8732/WinOAWebService.asmx/", args.Length > 1 ? args[1] : "OAFiles", args.Length > 2 ? long.Parse(args[2]) : int.MaxValue))
            {
                Console.WriteLine("OA file service stand-in listening");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
