using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Analysis;
using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop;
using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests.StyleCop
{
    // The engine with the plug-in in its Plugins folder, over a one-file solution.
    [Collection("ServiceManager")]
    public partial class StyleCopPluginTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "stylecop-" + Guid.NewGuid().ToString("N"));

        // The checker's violations as its ViolationEncountered event gives them to the provider.
        private sealed class Found : IViolationSource
        {
            public List<ViolationEventArgsAdapter> Violations = new List<ViolationEventArgsAdapter>();
            public bool IsEnabled { get { return true; } }
            public IEnumerable<ViolationEventArgsAdapter> GetViolations(string sourceFile, string settingsFile, string projectFolder) { return Violations; }
            public void Execute() { }
        }

        // The user folder (GhostDoc/Configuration.gdc, which the documentation service writes) in the test's folder.
        private string userFolder, userFolderName;
        private static readonly string ProductKey = @"SOFTWARE\" + TalreLio.Core.Constants.CompanyShortName + @"\" + TalreLio.Core.Constants.ApplicationRegistryKey;

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            if (userFolderName == null) return;
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ProductKey))
            {
                if (userFolder == null) key.DeleteValue(userFolderName, false);
                else key.SetValue(userFolderName, userFolder);
            }
        }

        private IProjectFile Open(string source)
        {
            // The program's folder: a rule assembly, the SDK file and the plug-in in Plugins.
            foreach (string file in new[] { "TalreLio.CodeItRight.Rules.General.dll", "TalreLio.CodeItRight.Sdk.dll", "Plugins/TalreLio.CodeItRight.Plugins.StyleCop.dll" })
            {
                string target = Path.Combine(FileUtilityService.InstalledAppPath, file.StartsWith("TalreLio.CodeItRight.Rules") ? "Rules/" + file : file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(RemoteLoaderTests.Out(file), target, true);
            }
            Directory.CreateDirectory(Path.Combine(folder, "A"));
            File.WriteAllText(Path.Combine(folder, "A", "Sample.cs"), source);
            File.WriteAllText(Path.Combine(folder, "A", "A.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType></PropertyGroup><ItemGroup><Compile Include=\"Sample.cs\" /></ItemGroup></Project>");
            string solution = Path.Combine(folder, "Sample.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A/A.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A01}\"\nEndProject\n");

            new ServiceRegistrar(true).Initialize(null);
            var projects = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            projects.OpenSolutionFromFileName(solution, null);
            ProjectEntryRegistrar.RegisterSolution(projects.CurrentOpenSolution);
            ((IProfileService)ServiceManager.Services.GetService(typeof(IProfileService))).SetCurrentProfile(0);
            return projects.CurrentOpenSolution.Projects[0].ProjectFiles[0];
        }

        // A violation the checker reports on a member (its element a StyleCop.CSharp.Method), at the
        // given line and columns (the end column the token's last).
        private static ViolationEventArgsAdapter Violation(string id, int line, int column, int endColumn)
        {
            StyleCopViolationProvider.StyleCopTypeLoader.GetInstance();
            Type method = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "StyleCop.CSharp").GetType("StyleCop.CSharp.Method");
            IRegion region = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).CreateRegion(line, column, -1, line, endColumn, -1);
            return (ViolationEventArgsAdapter)typeof(ViolationEventArgsAdapter).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0]
                .Invoke(new object[] { "SpacingRules", id, "Message of " + id, "Description", true, true, 0, line, region, null, null, method });
        }

        // The StyleCop rules an analysis of the open solution gives, the plug-in on.
        private List<IRule> Analyze()
        {
            ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).SetProperty("RunStyleCopPlugin", true.ToString());
            var plugins = (TalreLio.CodeItRight.Services.PluginService)ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.Services.PluginService));
            plugins.BeforeAnalyze();
            Assert.True(plugins.IsStyleCopAvailable);

            var analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            return analysis.RunAnalysis(((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution, true, new AnalyzeService.AnalysisOptions())
                .Cast<IRule>().Where(r => r.IsStyleCopRule).ToList();
        }

        [Fact]
        public void ACheckedFileGivesSpacingDocumentationAndOrderingRulesOnTheirElementsAndLines()
        {
            // The checker's rules come from the stand-in for its rules add-in (StyleCop.Analyzers under it).
            Open(File.ReadAllText(Path.Combine("Data", "StyleCop", "Violations.cs.txt")));
            var rules = Analyze().Select(r => r.ID + " " + r.LineNumber + " " + r.ItemType + " " + r.ItemName).ToList();
            Assert.Contains("SA1210 1 File Sample.cs", rules);
            Assert.Contains("SA1606 10 Field Count", rules);
            Assert.Contains("SA1001 12 Method Run", rules);
            Assert.Contains("SA1003 14 Method Run", rules);
            Assert.Contains("SA1201 17 Field hidden", rules);
        }

        [Fact]
        public void AFileInThePluginsFolderThatIsNoAssemblyLeavesThePlugInRunning()
        {
            // A native library beside the plug-in (here a file that is no managed assembly): logged, the plug-in still loads.
            string native = Path.Combine(FileUtilityService.InstalledAppPath, "Plugins", "Native.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(native));
            File.WriteAllBytes(native, new byte[] { 0x4D, 0x5A, 0x90, 0x00 });
            try
            {
                Open(File.ReadAllText(Path.Combine("Data", "StyleCop", "Violations.cs.txt")));
                Assert.Contains(Analyze(), r => r.ID == "SA1210");
            }
            finally
            {
                File.Delete(native);
            }
        }

        // The rules the plug-in gives for the violations on the token's line of the lines put in at line 7 of a
        // class, corrected in the IDE's open document (its DTE over the solution on disk); the saved file's lines.
        private string[] Correct(string line, string token, params string[] ids)
        {
            IProjectFile file = Open("namespace A\n{\n    public class B\n    {\n        public int F;\n\n" + line + "\n\n        public void M()\n        {\n        }\n    }\n}\n");
            int number = 7 + line.Substring(0, line.IndexOf(token)).Count(c => c == '\n');
            line = line.Split('\n')[number - 7];
            var found = new Found();
            foreach (string id in ids)
                found.Violations.Add(Violation(id, number, line.IndexOf(token) + 1, line.IndexOf(token) + token.Length));
            var rules = new Analyzer(found, null, null).Run(file, -1, -1).Cast<IRule>().ToList();
            var dte = OpenInIde(file);

            Assert.Equal(ids, rules.Select(r => r.ID));
            foreach (IRule rule in rules)
            {
                Assert.EndsWith("Sample.cs", rule.File);
                Assert.Equal(number.ToString(), rule.LineNumber);
                Assert.True(rule.Correct(0));
            }
            dte.Documents.SaveAll();
            return File.ReadAllLines(file.FullName);
        }

        // The file open in the IDE (its DTE over the solution on disk), with the services the corrections ask for.
        private VisualStudio.StandIn.StandInDte OpenInIde(IProjectFile file)
        {
            var dte = new VisualStudio.StandIn.StandInDte();
            dte.Solution.Open(Path.Combine(folder, "Sample.sln"));
            dte.Documents.Open(file.FullName, "Text", false);
            ServiceManager.Services.AddService(new AmbienceAddInService(dte, null));
            ServiceManager.Services.AddService(new UndoContextService());
            var package = new Moq.Mock<IPackageService>();
            package.Setup(p => p.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable))).Returns(new Moq.Mock<Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable>().Object);
            ServiceManager.Services.AddService(package.As<IService>().Object);
            // The package's documentation service, which the documentation corrections ask for the comment, with the
            // documentation rules as shipped in the user folder.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ProductKey))
            {
                userFolderName = TalreLio.Core.Constants.UserFolderPath;
                userFolder = (string)key.GetValue(userFolderName);
                key.SetValue(userFolderName, folder);
            }
            Directory.CreateDirectory(Path.Combine(folder, "GhostDoc"));
            File.Copy(RemoteLoaderTests.Out("Configuration.gdc"), Path.Combine(folder, "GhostDoc", "Configuration.gdc"));
            ServiceManager.Services.AddService((IService)Activator.CreateInstance(typeof(IGhostDocService).Assembly.GetType("Analysis.DocCommentService", true), true));
            return dte;
        }

        // The line after the corrections.
        private string CorrectLine7(string line, string token, params string[] ids)
        {
            return Correct(line, token, ids)[6];
        }

        [Theory]
        [InlineData("SA1005", "        //missing space", "//missing space", "        // missing space")]
        [InlineData("SA1122", "        string s = \"\";", "\"\"", "        string s = string.Empty;")]
        [InlineData("SA1206", "        static public int G;", "static public int G;", "        public static int G;")]
        [InlineData("SA1002", "        int G ;", ";", "        int G;")]
        [InlineData("SA1012", "        int[] G = new int[] {1 };", "{", "        int[] G = new int[] { 1 };")]
        // A space before or after a bracket or sign, or an empty statement after a closing bracket, corrected at the
        // column the violation gives: only that space or semicolon goes.
        [InlineData("SA1010", "        int G = H [0];", "[", "        int G = H[0];")]
        [InlineData("SA1016", "        [ Obsolete]", "[", "        [Obsolete]")]
        [InlineData("SA1017", "        [Obsolete ]", "]", "        [Obsolete]")]
        [InlineData("SA1021", "        int G = Math.Abs( -1);", "-", "        int G = Math.Abs(-1);")]
        [InlineData("SA1022", "        int G = Math.Abs( +1);", "+", "        int G = Math.Abs(+1);")]
        [InlineData("SA1106", "        public void N() { int[] a = new int[] { 1 }; ; }", "; }", "        public void N() { int[] a = new int[] { 1 };  }")]
        public void AViolationBecomesARuleOnItsFileAndLineWhoseCorrectionFixesTheText(string id, string line, string token, string corrected)
        {
            Assert.Equal(corrected, CorrectLine7(line, token, id));
        }

        [Fact]
        public void AnIdWithoutACorrectionLeavesATodoComment()
        {
            Assert.Equal("        public int G; // TODO: Fix - Message of SA1200", CorrectLine7("        public int G;", "public int G;", "SA1200"));
        }

        [Fact]
        public void AnUndocumentedParameterGetsItsParamTagAboveTheMethod()
        {
            string[] lines = Correct("        public int Twice(int count) { return count * 2; }", "Twice", "SA1611");
            Assert.Equal(new[] { "        /// <summary>Twices the specified count.</summary>", "        /// <param name=\"count\">The count.</param>", "        /// <returns></returns>", "        public int Twice(int count) { return count * 2; }" }, lines.Skip(6).Take(4));
        }

        // Comments after the documented members: a violation on a comment is given on that comment, not on the
        // method holding it.
        [Fact]
        public void ViolationsOnCommentsAfterDocumentedMembersAreGivenOnTheComments()
        {
            Open("namespace A\n{\n    public class B\n    {\n        /// <summary>One.</summary>\n        public int F1;\n\n        /// <summary>Two.</summary>\n        public int F2;\n\n        /// <summary>Three.</summary>\n        public int F3;\n\n        public void M()\n        {\n            //first\n            //second\n        }\n    }\n}\n");
            var rules = Analyze().Where(r => r.ID == "SA1005").Select(r => r.LineNumber + " " + r.ItemType + " " + r.ItemName);
            Assert.Equal(new[] { "16 Comment Comment", "17 Comment Comment" }, rules);
        }
    }
}
