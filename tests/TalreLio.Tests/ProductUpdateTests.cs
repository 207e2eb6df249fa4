using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Xml;
using TalreLio.Update;
using TalreLio.Update.StandIn;
using Xunit;

namespace TalreLio.Tests
{
    // The product update's service call (044) against the stand-in of the update service, serving this
    // build's folder (its TalreLio.dll is the offered version); the proxy's vendor address is sent there by
    // LocalRequestCreator. ProductUpdate.Run goes on to FileUtilityService.GetContentFromFile, whose
    // MemoryFailPoint Mono does not implement, so the run itself stops there under Mono.
    public class ProductUpdateTests
    {
        [Fact]
        public void TheServiceOffersTheServedVersionAsNewerThanTheInstalledOne()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            using (var server = new UpdateServicesServer(folder, port))
            {
                WebRequest.RegisterPrefix("https://ws.productupdates.example/", new LocalRequestCreator(server.Url));
                var ws = new TalreLio.Update.WebReferences.ProductUpdate().CheckVersion(Encoding.Unicode.GetBytes("3.3.18000|4.0"));
                var doc = new XmlDocument();
                doc.LoadXml(ws.UpdateXml);
                var update = new NewVersionUpdate(doc.SelectSingleNode("/ProductUpdate"));
                Assert.Equal(AssemblyName.GetAssemblyName(System.IO.Path.Combine(folder, "TalreLio.dll")).Version.ToString(), update.VersionNumber);
                Assert.Equal(1, update.CompareVersions("3.3.18000"));
                Assert.Equal(DateTime.Today, ws.CurrentDate.Date);
            }
        }
    }
}
