// Stand-in for the vendor's update web services (the ProductUpdate and Subscriptions SOAP services; no registry or
// host serves them). A small server on 127.0.0.1 that answers the calls the product's proxies make from the folder
// it serves: the product version is the version of TalreLio.dll there, the download and the rule-update archive is
// the first .zip there (also served), the rule updates are the rule assemblies (TalreLio.CodeItRight.Rules.*.dll)
// there. It knows no subscription: the expiration date it gives is none (DateTime.MinValue).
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
    /// Answers ProductUpdate.CheckVersion, Subscriptions.CheckNewVersionUpdate and CheckRuleSubscriptionUpdate, and
    /// serves the update archive.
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

                string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"').Replace("http://tempuri.org/", string.Empty);
                string result = action == "CheckVersion" ? CheckVersion()
                    : action == "CheckNewVersionUpdate" ? Update(ProductXml("CirUpdate", "Version", "url"), true)
                    : action == "CheckRuleSubscriptionUpdate" ? Update(RuleUpdateXml(), true)
                    : null;
                byte[] body = null;
                if (result != null)
                {
                    body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                        + "<" + action + "Response xmlns=\"http://tempuri.org/\"><" + action + "Result>" + result + "</" + action + "Result></" + action + "Response></soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                }
                else if (context.Request.HttpMethod == "GET" && Archive() != null && context.Request.Url.AbsolutePath == "/" + Path.GetFileName(Archive()))
                {
                    body = File.ReadAllBytes(Archive());
                    context.Response.ContentType = "application/zip";
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        private string CheckVersion()
        {
            return Update(ProductXml("ProductUpdate", "version", "downloadUrl"), false);
        }

        private static string Update(string updateXml, bool withExpiration)
        {
            return "<UpdateXml>" + SecurityElement.Escape(updateXml) + "</UpdateXml>"
                + (withExpiration ? "<ExpirationDate>" + DateTime.MinValue.ToString("s") + "</ExpirationDate>" : string.Empty)
                + "<CurrentDate>" + DateTime.Now.ToString("s") + "</CurrentDate>";
        }

        private string Archive()
        {
            string[] archives = Directory.GetFiles(folder, "*.zip");
            return archives.Length > 0 ? archives[0] : null;
        }

        /// <summary>The offered product version, as element root with the version and download address attributes named.</summary>
        private string ProductXml(string root, string version, string download)
        {
            string product = Path.Combine(folder, "TalreLio.dll");
            if (!File.Exists(product))
            {
                return string.Empty;
            }

            return "<" + root + " " + version + "=\"" + AssemblyName.GetAssemblyName(product).Version + "\" " + download + "=\""
                + (Archive() != null ? Url + Path.GetFileName(Archive()) : Url)
                + "\" updateDetails=\"&lt;p&gt;Served from " + SecurityElement.Escape(folder) + "&lt;/p&gt;\" />";
        }

        /// <summary>The rule assemblies of the folder, each in the archive under its file name.</summary>
        private string RuleUpdateXml()
        {
            string archive = Archive();
            if (archive == null)
            {
                return string.Empty;
            }

            StringBuilder xml = new StringBuilder("<CirRuleUpdate url=\"" + Url + "\" cache=\"" + Url + Path.GetFileName(archive) + "\" size=\"" + new FileInfo(archive).Length
                + "\" date=\"" + File.GetLastWriteTime(archive).ToString("yyyyMMdd") + "\" description=\"Rule update\"><Assemblies>");
            foreach (string rules in Directory.GetFiles(folder, "TalreLio.CodeItRight.Rules.*.dll"))
            {
                xml.Append("<Assembly File=\"" + Path.GetFileName(rules) + "\" Name=\"" + SecurityElement.Escape(AssemblyName.GetAssemblyName(rules).FullName)
                    + "\" CacheName=\"" + Path.GetFileName(rules) + "\" Size=\"" + new FileInfo(rules).Length + "\" />");
            }
            return xml.Append("</Assemblies></CirRuleUpdate>").ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
