using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using VisualStudio.StandIn;
using Xunit;

namespace TalreLio.Tests
{
    public partial class DocPackageTests
    {
        // Build help (8226) behind the free edition's disabled language boxes (the test ticks C#): the parse progress window
        // is made with the package's icon and the theme's colours, the solution is parsed, and the help build ends at the
        // reflection file's hidden name (Path.Combine in ShowCommentPreview), which it logs.
        [Fact]
        public void BuildHelpWithALanguageParsesTheSolutionAndEndsAtTheHiddenName()
        {
            string logged = BuildHelpWithCSharp();
            Assert.DoesNotContain("AnalysisProgressForm", logged);
            Assert.Contains("Parameter name: path2\nException Target Site: Combine", logged);
            Assert.Contains(" DocComments.AssemblerService.ShowCommentPreview(", logged);
        }

        // Runs Build help with C# ticked; what it logged.
        private string BuildHelpWithCSharp()
        {
            Action restore = HelpWorkshop(dir);
            try
            {
                var dte = new StandInDte();
                RuleConfigurationFile configuration;
                IOleCommandTarget package = Load(out configuration, dte);
                dte.Solution.Open(Path.Combine(dir, "Demo.sln"));
                ((TalreLio.CodeObjectModel.Reflection.IProjectService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))).OpenSolutionFromDTE(dte);
                long before = ProPackageTests.LogLength();
                RunWithDialog(package, 8226, "HelpConfigurationForm", form =>
                {
                    CheckBox language = Field<CheckBox>(form, "codeLanguageCSharpCheck");
                    language.Enabled = true;
                    language.Checked = true;
                    Field<Button>(form, "loadButton").PerformClick();
                });
                return ProPackageTests.LoggedAfter(before);
            }
            finally
            {
                restore();
            }
        }

        // The XML documentation file that the help build writes for a project's comments is read back as well-formed XML
        // and names the project, whatever characters its name holds.
        [Theory]
        [InlineData("Demo")]
        [InlineData("R&D Tools")]
        public void XmlDocumentationFileIsWellFormedAndNamesTheProject(string project)
        {
            string file = Path.Combine(dir, "Comments.xml");
            MethodInfo generate = typeof(VsPackage).Assembly.GetType("DocComments.XmlDocumentationTools", true).GetMethod("GenerateXmlDocumentation", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.True((bool)generate.Invoke(null, new object[] { file, project, new Dictionary<object, StringBuilder>(), CodeLanguage.CSharp }));
            var written = new XmlDocument();
            written.Load(file);
            Assert.Equal(project, written.SelectSingleNode("/doc/assembly/name").InnerText);
        }
    }
}
