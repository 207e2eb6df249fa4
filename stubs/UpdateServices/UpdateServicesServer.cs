// Stand-in for the vendor's update web services (the ProductUpdate SOAP service; no registry or host serves them).
// A small server on 127.0.0.1 that answers the calls the product's proxies make from the folder it serves:
// the product version is the version of TalreLio.dll there, the download is the first .zip there.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;

namespace TalreLio.Update.StandIn
{
    /// <summary>
    /// Answers ProductUpdate.CheckVersion with the version of the served folder's TalreLio.dll.
    /// </summary>
    public sealed class UpdateServicesServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public UpdateServicesServer(string folder, int port)
        {
            this.folder = folder;
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The address to point the proxies at (see <see cref="LocalRequestCreator"/>).</summary>
        public string Url { get; private set; }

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

                string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
                string result = action == "http://tempuri.org/CheckVersion" ? CheckVersion() : null;
                context.Response.StatusCode = result == null ? 404 : 200;
                if (result != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                        + "<CheckVersionResponse xmlns=\"http://tempuri.org/\"><CheckVersionResult>" + result + "</CheckVersionResult></CheckVersionResponse></soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        private string CheckVersion()
        {
            string product = Path.Combine(folder, "TalreLio.dll");
            string updateXml = string.Empty;
            if (File.Exists(product))
            {
                string[] archives = Directory.GetFiles(folder, "*.zip");
                string download = archives.Length > 0 ? Url + Path.GetFileName(archives[0]) : Url;
                updateXml = "<ProductUpdate version=\"" + AssemblyName.GetAssemblyName(product).Version + "\" downloadUrl=\"" + download
                    + "\" updateDetails=\"&lt;p&gt;Served from " + SecurityElement.Escape(folder) + "&lt;/p&gt;\" />";
            }
            return "<UpdateXml>" + SecurityElement.Escape(updateXml) + "</UpdateXml><CurrentDate>" + DateTime.Now.ToString("s") + "</CurrentDate>";
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
