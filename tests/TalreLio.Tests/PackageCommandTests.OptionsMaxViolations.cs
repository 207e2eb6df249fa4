using System.IO;
using System.Windows.Forms;
using Analysis;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // Options (8757), the General page's Max violations to report: the number picked is what OK stores.
    public partial class PackageCommandTests
    {
        [Fact]
        public void OptionsStoreTheMaxViolationsPickedAndReopenOnIt()
        {
            // The user picks 2000 and accepts: the number is stored as the analysis reads it, and Options opens again on
            // it. OK reloads the properties from the user folder (the test's, as in
            // Command8728OpensTheAboutBoxAfterTheOptionsWereAccepted).
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
            var properties = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
            object reopened = null;
            InUserFolder(() =>
            {
                properties.UnloadService();
                properties.ReloadService();
                properties.SetProperty("ShowExceptionToUI", "False");
                Assert.Equal(new[] { "OptionsDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8757)), options => MaxViolations(options).SelectedIndex = 1));
                Assert.Equal(2000, properties.GetProperty("MaxViolationsToReport", -1));
                Assert.Equal(new[] { "OptionsDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8757)), options => reopened = MaxViolations(options).SelectedValue));
                properties.UnloadService();
            });
            properties.ReloadService();
            Assert.Equal(2000, reopened);
        }

        // The options dialog's General page (its first) and its Max violations box.
        private static ComboBox MaxViolations(Form options)
        {
            return Field<ComboBox>(Field<System.Collections.IList>(options, "controls")[0], "MaxViolationsToReportComboBox");
        }
    }
}
