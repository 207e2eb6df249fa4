using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // An <include> in a member's comment, as the XML documentation file for help is written: the nodes its path selects
        // in the included file (the member's remarks and example) take the tag's place, and the comment's summary stays.
        [Fact]
        public void IncludeTagIsReplacedByTheNodesItSelects()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            string included = Path.Combine(dir, "Calc.xml");
            File.WriteAllText(included, "<doc><members><member name=\"Add\"><remarks>Sums.</remarks><example>Add(1, 2)</example></member></members></doc>");
            object[] arguments = { "Calc.Add", null, CodeLanguage.CSharp, null, "<summary>Adds.</summary><include file=\"" + included + "\" path=\"doc/members/member[@name='Add']/*\" />" };
            pro.GetType("DocumentationMaintenance.XmlDocumentationFileHelper", true).GetMethod("UpdateIncludes", All).Invoke(null, arguments);
            Assert.Equal("<summary>Adds.</summary><remarks>Sums.</remarks><example>Add(1, 2)</example>", arguments[4]);
        }

        // The default help configuration of the open solution stores its output folder (the solution's Help) relative to the
        // solution's folder, and the help build resolves it back against that folder, not the working directory.
        [Fact]
        public void HelpOutputPathIsResolvedAgainstTheSolutionFolder()
        {
            Load(7);
            ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            var configurations = TalreLio.Spelling.Services.HelpConfigurations.CreateDefault();
            Assert.Equal(Path.GetDirectoryName(solution.Location) + "\\Help", configurations.GetAbsolutePath(configurations._helpConfigurations[0].OutputPath));
        }

        // The help build's progress form, as the build opens it before parsing the solution's projects: it is on the screen,
        // and opening it does not wait for it to close.
        [Fact]
        public void HelpBuildShowsItsProgressForm()
        {
            Load(7);
            object loader = ServiceManager.Services.GetService(typeof(TalreLio.Parser.Services.ParserService));
            Call(loader, null, "ShowProgressForm", null, true, false);
            var form = (System.Windows.Forms.Form)Field(loader, "progressForm");
            try
            {
                Assert.True(form.Visible);
            }
            finally
            {
                form.Close();
            }
        }

        // Build help to a folder (8225) behind its gate, the solution open, HTML Help Workshop's compiler (its stand-in as
        // HHC.EXE) where the code looks and the .NET 4 policy key in a registry of its own (as DocPackageTests' Build help):
        // the solution parses, the build unpacks the HTML Help template into its temp folder, then stops at the reflection
        // file's hidden name (EncodedBlobs.ResourceBlob123: no name, so Path.Combine fails), which the builder logs.
        [Fact]
        public void GenerateHelpFileToFolderStopsAtTheReflectionFilesHiddenName()
        {
            Action restore = DocPackageTests.HelpWorkshop(dir);
            string[] before = Directory.GetDirectories(Path.GetTempPath(), "TalreLio.GhostDoc`*");
            // The build works in the template it unpacks and stays there (this builder does not go back), as in the IDE.
            string current = Directory.GetCurrentDirectory();
            try
            {
                object selection;
                BehindGate(8225, 7, out selection);
                ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
                Call(ServiceManager.Services.GetService(typeof(TalreLio.Parser.Services.ParserService)), null, "ParseSolution", solution);
                object builder = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.HelpDocumentationBuilder", true));
                object last = pro.GetType("DocumentationMaintenance.ActiveCodeDocument").GetField("LastSelectionResult", All).GetValue(null);
                object source = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ApiTopicWriter+MemberSource", true), All, null, new[] { null, last }, null);
                // The user's choice not to see the error report dialog: the failure is logged.
                ((PropertyService)ServiceManager.Services.GetService(typeof(PropertyService))).SetProperty("ShowExceptionToUI", "False");
                Assert.Null(Call(builder, null, "ShowCommentPreview", dte, null, solution, null, dir, null, null, true, false, source));
                string logged = (string)typeof(TalreLio.Core.ExceptionHandling.UnhandledExceptionManager).GetField("_exceptionDetails", All).GetValue(null);
                Assert.Contains("Exception Type: System.ArgumentNullException\nException Message: Value cannot be null.\nParameter name: path2\nException Target Site: Combine", logged.Replace("\r", ""));
                string help = Directory.GetDirectories(Path.GetTempPath(), "TalreLio.GhostDoc`*").Except(before).Single();
                Assert.True(File.Exists(Path.Combine(help, "Theme", "FlatGray.theme")));
                Directory.Delete(help, true);
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
                restore();
            }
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

        // The comment editor's page without a head section: there is no place for the editor's style block, and the page is
        // shown as it is.
        [Fact]
        public void CommentEditorKeepsAPageWithoutAHead()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            object editor = FormatterServices.GetUninitializedObject(pro.GetType("DocumentationMaintenance.CommentEditorForm", true));
            object[] arguments = { dir, "<html><body><div class=\"summary\">Adds the two numbers.</div></body></html>" };
            Call(editor, null, "InjectStylesheets", arguments);
            Assert.Equal("<html><body><div class=\"summary\">Adds the two numbers.</div></body></html>", arguments[1]);
        }

        // A code block in the comment editor whose line runs on after a highlighted keyword to a tag other than the edit link
        // (a line break): the search for the block's caption ends at once, finding none.
        [Fact]
        public void CommentEditorReadsACodeBlockWithoutACaptionAtOnce()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            object editor = FormatterServices.GetUninitializedObject(pro.GetType("DocumentationMaintenance.CommentEditorForm", true));
            foreach (string box in new[] { "ReplacePCheckBox", "ReplaceHardSpacesCheckBox" }) editor.GetType().GetField(box, All).SetValue(editor, new System.Windows.Forms.CheckBox());
            var block = new mshtml.HTMLGenericElementClass { innerHTML = "<span class=\"highlight-keyword\">int</span> total = first + second; // the sum of the first and the second number<br>" };
            var code = new mshtml.HTMLGenericElementClass { innerText = "int total = first + second;" };
            block.appendChild(code);
            var read = System.Threading.Tasks.Task.Run(() => Call(editor, null, "ReadCodeSnippet", code, false));
            Assert.True(read.Wait(TimeSpan.FromSeconds(30)), "the caption search did not end");
            Assert.Equal("int total = first + second;|", read.Result.GetType().GetProperty("Content").GetValue(read.Result) + "|" + read.Result.GetType().GetProperty("Title").GetValue(read.Result));
        }

        // The comment preview's page (the Pro package's and the free package's) with two code blocks in one editable block:
        // both are wrapped with the block's id and stay in the page, in their order.
        [Theory]
        [InlineData("DocumentationMaintenance.dll", "DocumentationMaintenance.HelpDocumentationBuilder")]
        [InlineData("DocComments.dll", "DocComments.AssemblerService")]
        public void CommentPreviewKeepsEveryCodeBlockOfAnEditableBlock(string assembly, string builderType)
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            object builder = FormatterServices.GetUninitializedObject(Assembly.LoadFrom(RemoteLoaderTests.Out(assembly)).GetType(builderType, true));
            var page = new XmlDocument();
            page.LoadXml("<body><div contenteditable=\"true\" id=\"p1\"><div class=\"code\">int first;</div><div class=\"code\">int second;</div></div></body>");
            Call(builder, null, "WrapCodeBlocks", page);
            Assert.Equal(new[] { "int first;", "int second;" }, page.SelectNodes("//div[@class='code']/div[@name='p1']").Cast<XmlNode>().Select(n => n.InnerText));
        }

        // The help header cleared in the theme's page header transform: the file's other text keeps its line breaks; an
        // output folder without the theme's transforms is left as it is.
        [Fact]
        public void HelpHeaderKeepsTheTransformsLineBreaks()
        {
            Load(7);
            object builder = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.HelpDocumentationBuilder", true));
            Call(builder, null, "ApplyHelpFileHeader", null, dir, true);
            Assert.False(Directory.Exists(Path.Combine(dir, "Theme")));
            // The transform's path as the builder writes it.
            Directory.CreateDirectory(Path.Combine(dir, "Theme", "transforms"));
            string transform = Path.Combine(dir, "Theme\\transforms\\html_body_header.xsl");
            File.WriteAllText(transform, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">\n<xsl:template name=\"bodyHeader\"><div>Old</div></xsl:template>\n<xsl:template name=\"note\"><xsl:text>first line\nsecond line</xsl:text></xsl:template>\n</xsl:stylesheet>\n");
            Call(builder, null, "ApplyHelpFileHeader", null, dir, true);
            string written = File.ReadAllText(transform).Replace("\r", "");
            Assert.DoesNotContain("Old", written);
            Assert.Contains("first line\nsecond line", written);
        }

        // The help topic writer splits a type's argument list at its top-level commas. A nested list whose argument starts
        // with neither a letter nor a digit ("_V") is stepped over, and the split ends.
        [Fact]
        public void HelpTopicWriterSplitsANestedArgumentThatStartsWithAnUnderscore()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            var split = System.Threading.Tasks.Task.Run(() => (string[])Call(null, "HelpTopicWriter", "SplitArguments", "K, List<_V>", CodeLanguage.CSharp));
            Assert.True(split.Wait(TimeSpan.FromSeconds(30)), "the split of the argument list did not end");
            Assert.Equal(new[] { "K", "List<_V>" }, split.Result);
        }

        // Help identifiers: a method's own type parameter is written with two backquotes ("``1"), a type's with one, a
        // generic method keeps its arity without parameters ("M:Demo.Calc.Run``1"), and a property is named once after its
        // declaring type ("P:Demo.Calc.Total").
        [Fact]
        public void HelpTopicWriterWritesTheIdentifiersOfTypeParametersAndProperties()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            var type = new Moq.Mock<IReturnType>();
            type.SetupGet(t => t.Name).Returns("TValue");
            Assert.Equal("``1", Call(null, "HelpTopicWriter", "GetCrefTypeName", type.Object, new[] { "TValue" }, new[] { "TKey", "TValue" }, CodeLanguage.CSharp));
            Assert.Equal("`0", Call(null, "HelpTopicWriter", "GetCrefTypeName", type.Object, new[] { "TValue" }, null, CodeLanguage.CSharp));
            var calc = new Moq.Mock<IType>();
            calc.SetupGet(t => t.FullyQualifiedName).Returns("Demo.Calc");
            var run = new Moq.Mock<EnvDTE.CodeFunction>();
            run.SetupGet(f => f.Name).Returns("Run");
            run.SetupGet(f => f.Parent).Returns(calc.Object);
            run.As<EnvDTE80.CodeFunction2>().SetupGet(f => f.IsGeneric).Returns(true);
            run.As<EnvDTE80.CodeFunction2>().SetupGet(f => f.FullName).Returns("Demo.Calc.Run<T>");
            Assert.Equal("M:Demo.Calc.Run``1", Call(null, "HelpTopicWriter", "BuildMethodName", run.Object, CodeLanguage.CSharp));
            var property = new Moq.Mock<IProperty>();
            property.As<IClassContent>().SetupGet(p => p.FullyQualifiedName).Returns("Demo.Calc.Total");
            property.As<IClassContent>().SetupGet(p => p.Name).Returns("Total");
            Assert.Equal("P:Demo.Calc.Total", Call(null, "HelpTopicWriter", "BuildPropertyBaseName", property.Object, CodeLanguage.CSharp));
        }

        // A type's base named as a framework interface (System.IDisposable, in the parser from the reference cache once the
        // solution is analysed) is written in the type's help topic under implements, not as an ancestor in family.
        [Fact]
        public void HelpTopicWriterWritesAFrameworkInterfaceBaseUnderImplements()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            string properties = Path.Combine(dir, "Properties.xml");
            File.WriteAllText(properties, string.Empty);
            var settings = new PropertyService(properties);
            settings.InitializeService();
            settings.SetProperty("CacheDirectory", dir);
            settings.UnloadService();
            File.WriteAllText(Path.Combine(dir, "Demo.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType><TargetFrameworkVersion>v4.8</TargetFrameworkVersion><AssemblyName>Demo</AssemblyName></PropertyGroup><ItemGroup><Reference Include=\"System\" /><Compile Include=\"Calc.cs\" /></ItemGroup></Project>");
            EngineTests.InstallRules();
            try
            {
                new TalreLio.CodeItRight.VsPackage().Initialize(Path.Combine(dir, "Demo.csproj"), null, null, properties);
                ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
                ((Analysis.AnalyzeService)ServiceManager.Services.GetService(typeof(Analysis.AnalyzeService))).RunAnalysis(solution, true, new Analysis.AnalyzeService.AnalysisOptions());
                var disposable = new Moq.Mock<EnvDTE.CodeElement>();
                disposable.SetupGet(e => e.FullName).Returns("System.IDisposable");
                disposable.SetupGet(e => e.Name).Returns("IDisposable");
                var bases = new Moq.Mock<EnvDTE.CodeElements>();
                bases.Setup(b => b.GetEnumerator()).Returns(() => new[] { disposable.Object }.GetEnumerator());
                var text = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                    Call(null, "HelpTopicWriter", "WriteFamilyAndImplements", bases.Object, writer, null, false);
                Assert.Equal("<implements><type api=\"T:IDisposable\" ref=\"true\" /></implements>", text.ToString());
            }
            finally
            {
                ServiceManager.Services.UnloadAllServices();
            }
        }

        // The comment editor's see and see-also dialogs insert their target and title as text: a generic target "List<T>"
        // and a title "Bob's <list>" keep their brackets and apostrophe, the address its "&".
        [Fact]
        public void CommentEditorInsertsSeeTargetsAndTitlesAsText()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            using (var see = (System.Windows.Forms.Form)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.InsertSeeForm", true), All, null, new object[] { null, "List<T>" }, null))
            {
                Assert.Equal("<a onclick=\"return false;\" href =\"List&lt;T&gt;\" originalTag=\"see\">List&lt;T&gt;</a>", Call(see, null, "BuildSeeTag"));
            }
            using (var seeAlso = (System.Windows.Forms.Form)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.InsertSeeAlsoForm", true), All, null, new object[] { "page.htm?a=1&b=2", "Bob's <list>" }, null))
            {
                Assert.Equal("<a href=\"page.htm?a=1&amp;b=2\" originalTag=\"seealso\">Bob&#39;s &lt;list&gt;</a>", seeAlso.GetType().GetProperty("LinkHtml").GetValue(seeAlso));
                Assert.Equal("<seealso href=\"page.htm?a=1&amp;b=2\">Bob&apos;s &lt;list&gt;</seealso>", seeAlso.GetType().GetProperty("SeeAlsoXml").GetValue(seeAlso));
            }
        }
    }
}
