using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The package's menu commands (052), run by their ids through the command registry, behind the load gate.
    public class CommandTests : IDisposable
    {
        private readonly string propertyFile = Path.GetTempFileName();

        public CommandTests()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            File.Delete(propertyFile);
        }

        [Fact]
        public void RegistryRunsTheInstantReviewToggleByItsId()
        {
            var properties = new PropertyService(propertyFile);
            var registry = (IService)Activator.CreateInstance(typeof(FlatTextBox).Assembly.GetType("Analysis.CommandRegistryService", true), true);
            ServiceManager.Services.AddService(properties);
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.AddService(registry);
            ServiceManager.Services.InitializeServices();

            // 8791 is "Enable/Disable Instant Review": a run flips the setting (on by default), then the licence
            // check that follows stays in force: with no licence data its cache cannot start, and the run stops there.
            object command = registry.GetType().GetMethod("FindCommand").Invoke(registry, new object[] { 8791u });
            var refused = Assert.Throws<TargetInvocationException>(() => command.GetType().GetMethod("ProcessMessage").Invoke(command, new object[] { IntPtr.Zero, IntPtr.Zero }));

            Assert.Equal("EnableInstantReviewCommand", command.GetType().Name);
            Assert.Equal("Analysis.ConfigurationCache", ((TypeInitializationException)refused.InnerException).TypeName);
            Assert.False(((IPropertyService)properties).GetProperty("InstantReview", true));
        }
    }
}
