using System.IO;
using System.Linq;
using System.Windows.Forms;
using Analysis;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The about box (8728) and the commands that read Solution Explorer's selection through DTE2.Windows (8771, 8804).
    public partial class PackageCommandTests
    {
        [Fact]
        public void Command8728OpensTheAboutBoxWithTheProductName()
        {
            // 8728 opens AboutForm2 while unit testing is off (the default); it reads the SDK's version from the IDE's
            // folder, the shell's install directory. Its product name is read while it is open.
            string productName = null;
            Assert.Equal(new[] { "AboutForm2" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8728)), form => productName = Field<Label>(form, "lbl_product_name").Text));
            Assert.Equal("Shared Code It Right Package (Analysis Module)", productName);
        }

        [Fact]
        public void AnalyseProjectFromItsContextMenuRunsTheSelectedProject()
        {
            // With project A selected in Solution Explorer, 8771 hands its place in the solution to the project run (8708),
            // which stops at its licence check (its dialog shows); behind it, AnalyseProjectReportsTheViolationsOfTheProject.
            ((StandInUIHierarchy)dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).Select(dte.Solution.Projects.Item(1));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8771));
            Assert.Equal(new[] { "LicenseDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8771))));
        }

        [Fact]
        public void AnalyseSelectionResetsTheFileFiltersAndRunsTheSelectedFile()
        {
            // 8804 turns the opened-files and date filters off and checked-out files on, then runs the selection as 8768
            // does: up to its licence check (its dialog shows); behind it, AnalyseSelectedFilesReportsTheViolationsOfTheFileSelectedInSolutionExplorer.
            var options = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));
            options.SetProperty("OpenedFiles", true);
            ((StandInUIHierarchy)dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).Select(dte.Solution.FindProjectItem(Path.Combine(folder, "A", "Bad.cs")));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8804));
            Assert.Equal(new[] { "LicenseDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8804))));
            Assert.False(options.GetProperty("OpenedFiles", true));
            Assert.True(options.GetProperty("CheckedOutFiles", false));
        }
    }
}
