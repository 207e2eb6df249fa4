/*
 * Builds the IWebProxy for outgoing web requests, either from stored settings read through
 * IPropertyService or from explicit arguments. Both public paths return the system default proxy
 * when autodetection or default use is requested. Otherwise they build a WebProxy from host and
 * port, adding a NetworkCredential only when authentication is required. The settings path logs
 * any exception and returns null, while the argument path lets exceptions reach the caller.
 */
using System;
using System.Net;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    public sealed class ProxyHelper
    {
        #region Private Constructors

        // All methods are static
        private ProxyHelper()
        {
        }

        #endregion

        #region Public Methods

        public static IWebProxy GetProxy()
        {
            try
            {
                IPropertyService propertyService =
                    (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                // Without the property service no settings can be read, so no proxy is returned.
                if (propertyService == null)
                    return null;

                // The default of true means the system proxy is used when DetectProxy has never
                // been stored.
                bool autodetectProxy =
                    propertyService.GetUnifiedProperty("DetectProxy", true);

                if (!autodetectProxy)
                {
                    string host =
                        propertyService.GetUnifiedProperty("ProxyHost", String.Empty);

                    string port =
                        propertyService.GetUnifiedProperty("ProxyPort", String.Empty);

                    bool proxyRequiresAuthentication =
                        propertyService.GetUnifiedProperty("ProxyRequiresAuthentication", false);

                    if (!proxyRequiresAuthentication)
                    {
                        return CreateWebProxy(host, port, null);
                    }
                    else
                    {
                        string proxyUser =
                            propertyService.GetUnifiedProperty("ProxyUserName", String.Empty);

                        string proxyPassword =
                            propertyService.GetUnifiedProperty("ProxyPassword", String.Empty, true);

                        ICredentials credentials =
                            new NetworkCredential(proxyUser, proxyPassword);

                        return CreateWebProxy(host, port, credentials);
                    }
                }
                else
                {
                    return GetSystemProxy();
                }
            }
            catch (Exception e)
            {
                // Catches failures such as a non-numeric stored port, so callers get null instead
                // of an exception.
                IHandledExceptionService excServ =
                (IHandledExceptionService)
                ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                excServ.LogExceptionHandler(e);
            }

            return null;
        }

        /// <summary>
        /// Same branching as the settings overload. Because nothing here catches, a non-numeric
        /// portString makes Convert.ToInt32 throw to the caller.
        /// </summary>
        public static IWebProxy GetProxy(bool useDefault, string host, string portString,
            bool authenticationRequired, string userName, string password)
        {
            if (!useDefault)
            {
                if (!authenticationRequired)
                {
                    return CreateWebProxy(host, portString, null);
                }
                else
                {
                    ICredentials credentials = new NetworkCredential(userName, password);
                    return CreateWebProxy(host, portString, credentials);
                }
            }
            else
            {
                return GetSystemProxy();
            }
        }

        #endregion

        #region Private Methods

        private static IWebProxy GetSystemProxy()
        {
            // Returns the process-wide default proxy rather than building one.
            return WebRequest.DefaultWebProxy;
        }

        /// <summary>
        /// With a port, host "proxy" and "8080" give WebProxy("proxy", 8080). With a null or empty
        /// port, host alone is parsed as the proxy address. Credentials stay null when no
        /// authentication is requested.
        /// </summary>
        private static IWebProxy CreateWebProxy(string host, string portString, ICredentials credentials)
        {
            IWebProxy retVal = null;

            if ((portString != null) && (portString.Length > 0))
                retVal = new WebProxy(host, Convert.ToInt32(portString));
            else
                retVal = new WebProxy(host);

            retVal.Credentials = credentials;
            return retVal;
        }

        #endregion
    }
}
