using System;
using System.IO;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Build help to a folder (8225) behind its gate, with the solution open: the command parses the whole solution
        // first, and that parse enables the cancel button of the parse progress window, which this command never opens
        // (nor could: the window's icon, resource 400, did not ship), so the run stops there, before the help build.
        [Fact]
        public void GenerateHelpFileToFolderStopsAtTheParseProgressWindow()
        {
            object selection;
            BehindGate(8225, 7, out selection);
            ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            object loader = ServiceManager.Services.GetService(typeof(TalreLio.Parser.Services.ParserService));
            Exception stop = Assert.Throws<TargetInvocationException>(() => Call(loader, null, "ParseSolution", solution)).InnerException;
            Assert.IsType<NullReferenceException>(stop);
            Assert.Equal("ParseSolution", stop.TargetSite.Name);
        }

        // The WYSIWYG comment editor (8243) behind its gate, the caret in the commented Calc.Add: the member under the caret
        // and the parse of its file are the project's (found by the project file's path), so the unit holds the comment the
        // editor is to show; the page build then stops at the editor's page template, which did not ship (null).
        [Fact]
        public void WysiwygEditorFindsTheCommentAndStopsAtItsPageTemplate()
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), "namespace Demo\n{\n    public class Calc\n    {\n        public int Total { get; set; }\n\n        /// <summary>Adds the two numbers.</summary>\n        public int Add(int first, int second)\n        {\n            return first + second;\n        }\n    }\n}\n");
            object selection, command = BehindGate(8243, 8, out selection);
            Assert.True((bool)Call(command, null, "GetObjectUnderCursor", false, null));
            var unit = (ICompilationUnit)Call(command, null, "ParseActiveDocument", CodeLanguage.CSharp, null);
            Assert.Equal("/// <summary>Adds the two numbers.</summary>", unit.GetXmlComment(UnderCursor()).GetText().Trim());
            object builder = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.HelpDocumentationBuilder", true));
            object last = pro.GetType("DocumentationMaintenance.ActiveCodeDocument").GetField("LastSelectionResult", All).GetValue(null);
            object source = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ApiTopicWriter+MemberSource", true), All, null, new[] { UnderCursor(), last }, null);
            Exception stop = Assert.Throws<TargetInvocationException>(() => Call(builder, null, "BuildDocumentation", dte, UnderCursor(), unit, true, false, false, true, null, source)).InnerException;
            Assert.IsType<ArgumentNullException>(stop);
            Assert.Contains("ApplyWysiwygTheme", stop.StackTrace);
        }
    }
}
