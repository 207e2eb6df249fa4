using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Update;
using TalreLio.Update.Gui;
using TalreLio.Update.StandIn;
using Xunit;

namespace TalreLio.Tests
{
    // The product update (044) against the stand-in of the update service, serving this build's folder (its
    // TalreLio.dll is the offered version); the proxy's vendor address is sent there by LocalRequestCreator.
    // The skipped version is the user's registry value SkipVersion, which the test puts back.
    [Collection("ServiceManager")]
    public class ProductUpdateTests : IDisposable
    {
        private readonly string skipped = RegistryAccess.GetStringRegistryValue("SkipVersion", null);

        public void Dispose()
        {
            RegistryAccess.SetStringRegistryValue("SkipVersion", skipped ?? string.Empty);
            ServiceManager.Services.UnloadAllServices();
        }

        // One port for every test's stand-in: the address the vendor's prefix is sent to can be registered once a process.
        internal static readonly int Port = FreePort();

        private static int FreePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        [Fact]
        public void SilentRunShowsTheNewerVersionAndAfterSkipStaysQuiet()
        {
            int port = Port;
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.InitializeServices();
            RegistryAccess.SetStringRegistryValue("SkipVersion", string.Empty);
            int shown = 0;
            // The update window, once up, is answered with Skip This Version. That button is enabled when the
            // notes are shown in the window's web browser, which Mono has no engine for: its handler is called.
            EventHandler skip = (sender, e) =>
            {
                ProductUpdateForm form = Application.OpenForms.OfType<ProductUpdateForm>().FirstOrDefault();
                if (form != null && form.Visible)
                {
                    shown++;
                    typeof(ProductUpdateForm).GetMethod("SkipThisVersionButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
                }
            };
            Application.Idle += skip;
            try
            {
                using (var server = new UpdateServicesServer(folder, port))
                {
                    WebRequest.RegisterPrefix("https://ws.productupdates.example/", new LocalRequestCreator(server.Url));
                    bool dontCheck = false;
                    ProductUpdate.Run("3.3.18000|4.0", null, null, true, ref dontCheck);
                    string offered = AssemblyName.GetAssemblyName(System.IO.Path.Combine(folder, "TalreLio.dll")).Version.ToString();
                    Assert.Equal(1, shown);
                    Assert.Equal(offered, RegistryAccess.GetStringRegistryValue("SkipVersion", null));
                    ProductUpdate.Run("3.3.18000|4.0", null, null, true, ref dontCheck);
                    Assert.Equal(1, shown);
                }
            }
            finally
            {
                Application.Idle -= skip;
            }
        }

        // The window's own check (the menu's, not silent) when the service cannot be reached: nothing listens on the
        // stand-in's port, the call ends in an error, and the window leaves its wait to say there are no updates. A timer
        // closes it then, or cancels it after half a minute.
        [Fact]
        public void ACheckThatCannotReachTheServiceEndsItsWait()
        {
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.InitializeServices();
            WebRequest.RegisterPrefix("https://ws.productupdates.example/", new LocalRequestCreator("http://127.0.0.1:" + Port + "/"));
            string answer = null;
            DateTime limit = DateTime.Now.AddSeconds(30);
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    ProductUpdateForm form = Application.OpenForms.OfType<ProductUpdateForm>().FirstOrDefault();
                    if (form == null)
                    {
                        return;
                    }
                    Label label = (Label)typeof(ProductUpdateForm).GetField("newVersionInfoLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    if (label.Visible && label.Text.Length > 0)
                    {
                        answer = label.Text;
                        form.Close();
                    }
                    else if (DateTime.Now > limit)
                    {
                        form.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                bool dontCheck = false;
                ProductUpdate.Run("3.3.18000|4.0", null, null, false, ref dontCheck);
            }
            Assert.Equal("There are no updates available.", answer);
        }
    }
}
