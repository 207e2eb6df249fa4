// Part of the stand-in for the vendor's update web services: sends the requests the product's proxies make to
// their vendor address to the stand-in server instead. Registered for the vendor address as a setting:
// <system.net><webRequestModules><add prefix="https://ws.productupdates.example/" type="TalreLio.Update.StandIn.LocalRequestCreator, Stubs" /></webRequestModules>
// with <appSettings><add key="UpdateServicesUrl" value="http://127.0.0.1:port/" /></appSettings>.
using System;
using System.Configuration;
using System.Net;

namespace TalreLio.Update.StandIn
{
    /// <summary>
    /// Creates for a vendor address the HTTP request to the same path on the stand-in server.
    /// </summary>
    public sealed class LocalRequestCreator : IWebRequestCreate
    {
        private readonly Uri server;

        public LocalRequestCreator()
            : this(ConfigurationManager.AppSettings["UpdateServicesUrl"])
        {
        }

        public LocalRequestCreator(string serverUrl)
        {
            server = new Uri(serverUrl);
        }

        public WebRequest Create(Uri uri)
        {
            return (HttpWebRequest)WebRequest.CreateDefault(new Uri(server, uri.PathAndQuery));
        }
    }
}
