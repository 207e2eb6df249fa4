using System.Drawing;
using System.IO;
using System.Linq;
using Analysis;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // Commands run through Exec with the analysis window open (8758, after the solution's run): Instant Review's switch,
    // the grid's layout reset, the update check and the options' StyleCop page.
    public partial class PackageCommandTests
    {
        [Fact]
        public void EnableInstantReviewTogglesInstantReviewWithTheWindowOpen()
        {
            // 8791 flips the setting, then stops at the licence check (ConfigurationCache: its check names are hidden strings
            // that decode to nothing, so its type initializer adds the same empty key twice); the refresh of the open
            // documents behind it is not reached.
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            properties.SetProperty("InstantReview", "True");
            AnalyseInTheWindow();
            InUserFolder(() =>
            {
                long before = ProPackageTests.LogLength();
                Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_LATCHED, Status(8791));
                Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8791));
                Assert.False(properties.GetProperty("InstantReview", true));
                Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8791));
                // And on again.
                Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8791));
                Assert.True(properties.GetProperty("InstantReview", false));
                Assert.Contains("Exception Message: An item with the same key has already been added. Key: \nException Target Site: ThrowAddingDuplicateWithKeyArgumentException", ProPackageTests.LoggedAfter(before));
                Assert.Contains("Exception Message: The type initializer for 'Analysis.ConfigurationCache' threw an exception.", ProPackageTests.LoggedAfter(before));
            });
        }

        [Fact]
        public void ClearRulesResetsTheGridsLayoutInTheIdesEditorColours()
        {
            // 8803 forgets the grid's saved layout and lays it out anew; its rows take the IDE's Plain Text colours from the
            // text editor's Fonts and Colors (black on white in a new IDE). The new layout's rows set their Correct buttons,
            // which starts no correction (and shows no message).
            var grid = AnalyseInTheWindow();
            var layout = grid.DisplayLayout;
            Assert.Empty(Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8803))));
            Assert.NotSame(layout, grid.DisplayLayout);
            Assert.Equal(Color.White.ToArgb(), grid.DisplayLayout.Bands[0].Override.RowAppearance.BackColor.ToArgb());
            Assert.Equal(Color.Black.ToArgb(), grid.DisplayLayout.Bands[0].Override.RowAppearance.ForeColor.ToArgb());
            Assert.Equal(string.Empty, ((PropertyService)ServiceManager.Services.GetService(typeof(PropertyService))).GetProperty(((RuleGridBase)grid).GetCaption(), "saved"));
            Assert.Contains(grid.Rows.GetAllNonGroupByRows(), row => row.ListObject.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
        }

        [Fact]
        public void CheckForUpdatesEndsAtTheLicenceCheckWithoutStartingTheChecker()
        {
            // 8741 stops at its licence check (ConfigurationCache.CanConnect, whose type initializer fails on its hidden
            // names); the command's catch-all logs it under its ShowHelp message, and the update checker is not started.
            AnalyseInTheWindow();
            InUserFolder(() =>
            {
                long before = ProPackageTests.LogLength();
                Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8741));
                string logged = ProPackageTests.LoggedAfter(before);
                Assert.Contains("Start CheckLatestVersionCommand...", logged);
                Assert.Contains("Finish CheckLatestVersionCommand without updating, because the error during ShowHelp.", logged);
                Assert.Contains("Exception Message: The type initializer for 'Analysis.ConfigurationCache' threw an exception.", logged);
                Assert.DoesNotContain("Finish CheckLatestVersionCommand successfully.", logged);
            });
        }

        [Fact]
        public void OptionsStyleCopPageShowsTheInstalledStyleCopExtensionsFolder()
        {
            // The StyleCop page shows the folder the IDE's extension manager gives for the StyleCop extension, installed
            // here in the IDE's folder (the stand-in shell's install directory) with the served StyleCop assemblies. The user
            // looks at it and cancels.
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
            string extension = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Extensions", "StyleCop");
            Directory.CreateDirectory(extension);
            try
            {
                File.WriteAllText(Path.Combine(extension, "extension.vsixmanifest"), "<PackageManifest Version=\"2.0.0\" xmlns=\"http://schemas.microsoft.com/developer/vsx-schema/2011\"><Metadata><Identity Id=\"StyleCop.629EB7CC-69C2-43AC-9BC9-482B0F810C4E\" Version=\"6.0.0\" Language=\"en-US\" Publisher=\"StyleCop\" /><DisplayName>StyleCop</DisplayName></Metadata></PackageManifest>");
                foreach (string assembly in Directory.GetFiles(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "StyleCop"), "StyleCop*.dll"))
                {
                    File.Copy(assembly, Path.Combine(extension, Path.GetFileName(assembly)), true);
                }
                string shown = null;
                Assert.Equal(new[] { "OptionsDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8757)), form =>
                {
                    var page = ((System.Collections.IEnumerable)Field(form, "controls")).Cast<object>().Single(c => c.GetType().Name == "StyleCopPanel");
                    shown = ((TalreLio.CodeItRight.Gui.FlatTextBox)Field(page, "StyleCopFolderTextBox")).TextBox.Text;
                    form.AcceptButton = form.CancelButton; // looked at, then cancelled
                }));
                Assert.Equal(extension, shown);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(extension), true);
            }
        }
    }
}
