using System;
using System.IO;
using Microsoft.Win32;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The core's service registry and property service, started as the update check program
    // starts them: register, initialize, look up by interface, unload.
    [Collection("ServiceManager")]
    public class ServiceRegistryTests : IDisposable
    {
        private readonly string propertyFile = Path.GetTempFileName();

        public ServiceRegistryTests()
        {
            // A Windows user hive always has SOFTWARE; Mono's file-backed one gets it here.
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            Constants.Version = "17.0";
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            File.Delete(propertyFile);
        }

        private static void Start(string propertyFile)
        {
            ServiceManager.Services.AddService(new PropertyService(propertyFile));
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.InitializeServices();
        }

        [Fact]
        public void RegisteredServicesAreFoundByTheirInterfaces()
        {
            Start(propertyFile);
            Assert.IsType<PropertyService>(ServiceManager.Services.GetService(typeof(IPropertyService)));
            Assert.IsType<HandledExceptionService>(ServiceManager.Services.GetService(typeof(IHandledExceptionService)));
            Assert.Null(ServiceManager.Services.GetService(typeof(IMessageService)));
        }

        [Fact]
        public void PropertySavedOnUnloadIsReadBackFromItsFile()
        {
            Start(propertyFile);
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            properties.SetProperty("TurnOffAutoUpdate", "True");
            ServiceManager.Services.UnloadAllServices();
            Assert.Contains("TurnOffAutoUpdate", File.ReadAllText(propertyFile));

            Start(propertyFile);
            properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            Assert.True(properties.GetProperty("TurnOffAutoUpdate", false));
            Assert.Equal(7, properties.GetProperty("NotStored", 7));
        }

        [Fact]
        public void UnreadablePropertyFileStartsWithDefaults()
        {
            File.WriteAllText(propertyFile, "<not a property file");
            Start(propertyFile);
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            Assert.False(properties.GetProperty("TurnOffAutoUpdate", false));
        }
    }
}
