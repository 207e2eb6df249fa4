/*
 * Builds the IWebProxy for web requests, either from stored settings or from explicit arguments.
 * Both GetProxy overloads choose among the system default proxy, a host/port proxy without
 * credentials and the same proxy with a NetworkCredential, and both rely on CreateProxy for the
 * last two.
 */
namespace DocumentationMaintenance
{
  using System;
  using System.Net;
  using TalreLio.Core.Services;
  using TalreLio.CodeObjectModel.Reflection;

  internal class ProxyHelper2
  {
    private ProxyHelper2() {}

    public static IWebProxy GetProxy()
    {
      try
      {
        IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

        // DetectProxy defaults to true, so when no setting is stored the default proxy is returned
        // and host and port are never read.
        if (ps.GetUnifiedProperty("DetectProxy", true))
          return GetDefaultProxy();

        string proxyHost = ps.GetUnifiedProperty("ProxyHost", string.Empty);
        string proxyPort = ps.GetUnifiedProperty("ProxyPort", string.Empty);

        if (!ps.GetUnifiedProperty("ProxyRequiresAuthentication", false))
          return CreateProxy(proxyHost, proxyPort, null);
      
        string login = ps.GetUnifiedProperty("ProxyUserName", string.Empty);
        string password = ps.GetUnifiedProperty("ProxyPassword", string.Empty, true);
        
        ICredentials creds = new NetworkCredential(login, password);
        return CreateProxy(proxyHost, proxyPort, creds);
      }
      catch (Exception e)
      {
        // Any failure, including a non-numeric port in CreateProxy, is logged and yields a null
        // proxy.
        TalreLio.GhostDoc.Logging.WriteError("GetProxy", e);
      }

      return null;
    }

    public static IWebProxy GetProxy(bool detect, string proxyHost,
      string proxyPort, bool requiresAmp, string login, string password)
    {
      if (detect) return GetDefaultProxy();
      if (!requiresAmp) return CreateProxy(proxyHost, proxyPort, null);

      ICredentials creds = new NetworkCredential(login, password);
      return CreateProxy(proxyHost, proxyPort, creds);
    }

    private static IWebProxy GetDefaultProxy()
    {
      return WebRequest.DefaultWebProxy;
    }

    private static IWebProxy CreateProxy(string host, string port, ICredentials creds)
    {
      IWebProxy proxy = null;

      // A non-empty port is parsed with Convert.ToInt32, so "8080" gives port 8080. A null or
      // empty port uses the single-argument WebProxy constructor.
      if (port != null && (port.Length > 0))
        proxy = new WebProxy(host, Convert.ToInt32(port));
      else
        proxy = new WebProxy(host);

      // creds is null when authentication is not required.
      proxy.Credentials = creds;

      return proxy;
    }
  }
}
