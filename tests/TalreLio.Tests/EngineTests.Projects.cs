using System.IO;
using System.Linq;
using Analysis;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    public partial class EngineTests
    {
        // A project file as a new user's project lists its items (no Compile items written for the test).
        private void ProjectFile(string name, string items)
        {
            Directory.CreateDirectory(Path.Combine(folder, name));
            File.WriteAllText(Path.Combine(folder, name, name + ".csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType><TargetFrameworkVersion>v4.8</TargetFrameworkVersion><AssemblyName>" + name
                + "</AssemblyName></PropertyGroup><ItemGroup>" + items + "</ItemGroup></Project>");
        }

        // Two projects of a solution that reference each other, neither parsed yet: the file analysis queues the
        // project of its file with the unparsed projects it references (ParserHostLocator), then parses them.
        [Fact]
        public void ProjectsThatReferenceEachOtherAreQueuedAndParsedTogether()
        {
            InstallRules();
            ProjectFile("A", "<Compile Include=\"One.cs\" /><ProjectReference Include=\"..\\B\\B.csproj\"><Project>{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0C01}</Project><Name>B</Name></ProjectReference>");
            File.WriteAllText(Path.Combine(folder, "A", "One.cs"), "namespace A\n{\n    public class One\n    {\n    }\n}\n");
            ProjectFile("B", "<Compile Include=\"Two.cs\" /><ProjectReference Include=\"..\\A\\A.csproj\"><Project>{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0C00}</Project><Name>A</Name></ProjectReference>");
            File.WriteAllText(Path.Combine(folder, "B", "Two.cs"), "namespace B\n{\n    public class Two\n    {\n    }\n}\n");
            string solution = Path.Combine(folder, "Pair.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + string.Concat(new[] { "A", "B" }.Select((p, i) => "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"" + p + "\", \"" + p + "/" + p + ".csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0C0" + i + "}\"\nEndProject\n")));
            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, Path.Combine(folder, "Properties.xml"));
            ISolution opened = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            IProject a = opened.GetProjectByProjectName("A"), b = opened.GetProjectByProjectName("B");
            Assert.Equal(new[] { false, false }, new[] { a.WasParsed, b.WasParsed });
            ServiceManager.Services.AddService(new StatusBarService()); // the IDE package's, which the parse reports to

            ParserHostLocator.GetInstance().AddProjects(a);
            ParserHostLocator.GetInstance().ParseUnparsedProjects();
            Assert.Equal(new[] { true, true }, new[] { a.WasParsed, b.WasParsed });
        }

        // A WPF project's page, a web project's page and web.config, and a library's framework references
        // without HintPath, opened from their project files as the command line opens the solution.
        [Fact]
        public void ASolutionsPagesContentAndFrameworkReferencesReachTheAnalysis()
        {
            InstallRules();
            // The reference cache in the test's folder, through the program's own settings file.
            string properties = Path.Combine(folder, "Properties.xml");
            Directory.CreateDirectory(folder);
            File.WriteAllText(properties, string.Empty);
            var settings = new PropertyService(properties);
            settings.InitializeService();
            settings.SetProperty("CacheDirectory", folder);
            settings.UnloadService();

            ProjectFile("Wpf", "<Page Include=\"Panel.xaml\" /><Compile Include=\"Panel.xaml.cs\" />");
            File.WriteAllText(Path.Combine(folder, "Wpf", "Panel.xaml"), "<UserControl x:Class=\"Wpf.Panel\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n             xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n    <Button Content=\"OK\">\n        <Button.Content>Again</Button.Content>\n    </Button>\n</UserControl>\n");
            File.WriteAllText(Path.Combine(folder, "Wpf", "Panel.xaml.cs"), "namespace Wpf\n{\n    public partial class Panel\n    {\n    }\n}\n");
            ProjectFile("Web", "<Reference Include=\"System.Web\" /><Content Include=\"Default.aspx\" /><Content Include=\"web.config\" />");
            File.WriteAllText(Path.Combine(folder, "Web", "Default.aspx"), "<%@ Page Language=\"C#\" %>\n<html><body><form runat=\"server\">\n<asp:CheckBox ID=\"c\" runat=\"server\" AutoPostBack=\"true\" />\n</form></body></html>\n");
            File.WriteAllText(Path.Combine(folder, "Web", "web.config"), "<configuration>\n<system.web>\n<customErrors mode=\"Off\" />\n</system.web>\n</configuration>\n");
            ProjectFile("Lib", "<Reference Include=\"System\" /><Reference Include=\"System.Xml\" /><Compile Include=\"Sweeper.cs\" />");
            File.WriteAllText(Path.Combine(folder, "Lib", "Sweeper.cs"), "using System;\n\nnamespace Lib\n{\n    public class Sweeper\n    {\n        public void Run()\n        {\n            GC.Collect();\n        }\n\n        public string Low(string a)\n        {\n            return a.ToLowerInvariant();\n        }\n    }\n}\n");
            string solution = Path.Combine(folder, "Real.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + string.Concat(new[] { "Wpf", "Web", "Lib" }.Select((p, i) => "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"" + p + "\", \"" + p + "/" + p + ".csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0B0" + i + "}\"\nEndProject\n")));

            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, properties);
            ISolution opened = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            // The framework references resolve to the runtime's own assemblies, as the assembly cache resolves them on Windows.
            ProjectReferencesArray references = opened.GetProjectByProjectName("Lib").ReferencedAssemblies;
            Assert.Equal(new[] { "mscorlib", "System", "System.Xml" }, Enumerable.Range(0, references.Count).Select(i => references[i].Name));
            Assert.All(Enumerable.Range(0, references.Count).Select(i => references[i]), r => Assert.True(!r.Error && File.Exists(r.ReferencePath), r.Name));
            Assert.Equal("System.Xml.dll", Path.GetFileName(references[2].ReferencePath));
            // mscorlib is referenced by the other projects too, System.Xml by this one alone.
            Assert.True(references[0].UsedInOtherProjects());
            Assert.False(references[2].UsedInOtherProjects());

            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            var violations = analysis.RunAnalysis(opened, true, new AnalyzeService.AnalysisOptions(null, null, null, null, 0, false, false, false, null, false, null)).Cast<IRule>().ToList();

            Assert.Contains(violations, r => r.ID == "XA00005" && r.GetFullFileName().EndsWith("Panel.xaml"));
            Assert.True(opened.GetProjectByProjectName("Web").IsAspProject);
            // The web project's web.config beside it (its customErrors are off).
            Assert.Contains(violations, r => r.ID == "AN00007" && ((IProjectInfo)r.Element).Name == "Web");
            // The framework's metadata reaches the parser through the reference cache.
            Assert.True(File.Exists(Path.Combine(folder, "TalreLio", "Cache", "mscorlib_" + references[0].Version + ".cache")));
            Assert.True(((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).SystemClasses.Contains("System.GC", true));
            // A library file's calls on framework members: the rules that need the framework's types report.
            Assert.Contains(violations, r => r.ID == "US00022" && r.GetFullFileName().EndsWith("Sweeper.cs"));
            Assert.Contains(violations, r => r.ID == "GL00004" && r.GetFullFileName().EndsWith("Sweeper.cs"));
        }
    }
}
