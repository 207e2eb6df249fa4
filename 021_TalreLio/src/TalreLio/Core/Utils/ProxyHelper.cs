/*
 * Builds the IWebProxy for outgoing web requests, either from stored unified properties or from
 * explicit arguments. Both GetProxy overloads lead to one of two private helpers: the system
 * default proxy, or a WebProxy built from a host, an optional port string and optional
 * credentials. The parameterless overload reads its settings from the property service found
 * through ServiceManager. It returns null when that service is absent, or when anything throws, in
 * which case the exception is first passed to the handled-exception service.
 */
namespace TalreLio.Core.Utils
{
    using System;
    using System.Net;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
 
    public sealed class ProxyHelper
    {
        /// <summary>
        /// Every member is static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private ProxyHelper()
        {
        }
 
        public static IWebProxy GetProxy()
        {
            try
            {
                IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (service != null)
                {
                    // DetectProxy defaults to true, so when nothing has been stored the system
                    // default proxy is used.
                    if (!service.GetUnifiedProperty("DetectProxy", true))
                    {
                        string host = service.GetUnifiedProperty("ProxyHost", string.Empty);
                        string port = service.GetUnifiedProperty("ProxyPort", string.Empty);
                        if (!service.GetUnifiedProperty("ProxyRequiresAuthentication", false))
                        {
                            return GetProxyFromSettings(host, port, null);
                        }
                        else
                        {
                            string userName = service.GetUnifiedProperty("ProxyUserName", string.Empty);
                            string password = service.GetUnifiedProperty("ProxyPassword", string.Empty, true);
                            ICredentials credentials = new NetworkCredential(userName, password);
                            return GetProxyFromSettings(host, port, credentials);
                        }
                    }
                    else
                    {
                        return GetDefaultProxy();
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }
 
            // Reached only when the property service is missing or an exception was logged, so
            // callers must handle null.
            return null;
        }
 
        /// <summary>
        /// Follows the same decision tree as the parameterless overload; userName and password are
        /// read only when authenticationRequired is true.
        /// </summary>
        public static IWebProxy GetProxy(bool useDefault, string host, string portString, bool authenticationRequired, string userName, string password)
        {
            if (!useDefault)
            {
                if (!authenticationRequired)
                {
                    return GetProxyFromSettings(host, portString, null);
                }
                else
                {
                    ICredentials credentials = new NetworkCredential(userName, password);
                    return GetProxyFromSettings(host, portString, credentials);
                }
            }
            else
            {
                return GetDefaultProxy();
            }
        }
 
        private static IWebProxy GetDefaultProxy()
        {
            return WebRequest.DefaultWebProxy;
        }
 
        private static IWebProxy GetProxyFromSettings(string host, string port, ICredentials credentials)
        {
            IWebProxy proxy = null;
            // A null or empty port uses the host-only constructor; otherwise Convert.ToInt32
            // parses it, so "8080" gives port 8080, while text such as "80a" throws
            // FormatException, which GetProxy() catches and logs.
            if (port != null && port.Length > 0)
            {
                proxy = new WebProxy(host, Convert.ToInt32(port));
            }
            else
            {
                proxy = new WebProxy(host);
            }
            // Credentials are null whenever authentication is not required, so no credentials are
            // sent to the proxy.
            proxy.Credentials = credentials;
            return proxy;
        }
    }
}
