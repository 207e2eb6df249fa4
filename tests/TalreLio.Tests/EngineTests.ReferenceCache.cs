using System.IO;
using System.Linq;
using Analysis;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    public partial class EngineTests
    {
        // A C# and a VB project referencing System, opened and analysed as the command line does it,
        // with the reference cache in the test's folder (a new CacheDirectory each run).
        private ISolution OpenWithCache(string csharp, string vb)
        {
            string properties = CacheInTheTestsFolder();
            foreach (var project in new[] { new[] { "Cs", "cs", csharp }, new[] { "Vb", "vb", vb } })
            {
                Directory.CreateDirectory(Path.Combine(folder, project[0]));
                File.WriteAllText(Path.Combine(folder, project[0], "Code." + project[1]), project[2]);
                File.WriteAllText(Path.Combine(folder, project[0], project[0] + "." + project[1] + "proj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType><TargetFrameworkVersion>v4.8</TargetFrameworkVersion><AssemblyName>" + project[0]
                    + "</AssemblyName></PropertyGroup><ItemGroup><Reference Include=\"System\" /><Reference Include=\"System.Core\" /><Compile Include=\"Code." + project[1] + "\" /></ItemGroup></Project>");
            }
            string solution = Path.Combine(folder, "Mixed.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Cs\", \"Cs/Cs.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0C01}\"\nEndProject\n"
                + "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"Vb\", \"Vb/Vb.vbproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0C02}\"\nEndProject\n");
            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, properties);
            return ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
        }

        // The rules installed and the program's settings file in the test's folder, with the reference cache there; gives
        // the file.
        private string CacheInTheTestsFolder()
        {
            InstallRules();
            string properties = Path.Combine(folder, "Properties.xml");
            Directory.CreateDirectory(folder);
            File.WriteAllText(properties, string.Empty);
            var settings = new PropertyService(properties);
            settings.InitializeService();
            settings.SetProperty("CacheDirectory", folder);
            settings.UnloadService();
            return properties;
        }

        // Framework structs reach the reference cache (RemoteLoader's IsPublicClass takes in value types):
        // a public IntPtr field is reported in both languages, async void as an async Sub.
        [Fact]
        public void FrameworkStructsReachTheReferenceCache()
        {
            ISolution solution = OpenWithCache(
                "using System;\nusing System.Threading.Tasks;\n\nnamespace Cs\n{\n    public class Handle\n    {\n        public IntPtr Pointer;\n\n        public async void Run()\n        {\n            await Task.Delay(1);\n        }\n    }\n}\n",
                "Imports System\n\nNamespace Vb\n    Public Class Handle\n        Public Pointer As IntPtr\n    End Class\nEnd Namespace\n");
            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            var violations = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions(null, null, null, null, 0, false, false, false, null, false, null)).Cast<IRule>().ToList();

            var classes = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).SystemClasses;
            Assert.True(classes.Contains("System.IntPtr", true));
            Assert.Contains(violations, r => r.ID == "SE00001" && r.GetFullFileName().EndsWith("Code.cs"));
            Assert.Contains(violations, r => r.ID == "SE00001" && r.GetFullFileName().EndsWith("Code.vb"));
            Assert.Contains(violations, r => r.ID == "AS00006" && ((IMethodInfo)r.Element).Name == "Run");
            Assert.DoesNotContain(violations, r => r.ID == "AS00003" && ((IMethodInfo)r.Element).Name == "Run");
        }

        // A framework enum comes out of the reference cache as an enum, a framework struct as a struct.
        [Fact]
        public void AFrameworkEnumReachesTheReferenceCacheAsAnEnum()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public class Handle\n    {\n        public System.DayOfWeek Day;\n    }\n}\n",
                "Namespace Vb\n    Public Class Handle\n    End Class\nEnd Namespace\n");
            ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            var parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            Assert.Equal(ClassType.Enum, parser.GetSystemClass("System.DayOfWeek", true).ClassType);
            Assert.Equal(ClassType.Struct, parser.GetSystemClass("System.IntPtr", true).ClassType);
        }

        // A framework class as the reference cache gives it after an analysis, written with WriteToDatabase, reads back with
        // the same members.
        [Fact]
        public void AClassFromTheReferenceCacheReadsBackAsWritten()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public class Handle\n    {\n        public System.IntPtr Pointer;\n    }\n}\n",
                "Namespace Vb\n    Public Class Handle\n    End Class\nEnd Namespace\n");
            ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            var parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            var cached = (CodeParsing.DatabaseRecord)parser.GetSystemClass("System.IntPtr", true);

            var stream = new MemoryStream();
            cached.WriteToDatabase(new BinaryWriter(stream));
            stream.Position = 0;
            var read = new CodeParsing.DatabaseRecord(null, new BinaryReader(stream));

            Assert.NotEqual(0, cached.Fields.Count);
            Assert.Equal(Enumerable.Range(0, cached.Fields.Count).Select(i => cached.Fields[i].Name), Enumerable.Range(0, read.Fields.Count).Select(i => read.Fields[i].Name));
            Assert.Equal(Enumerable.Range(0, cached.Methods.Count).Select(i => cached.Methods[i].Name), Enumerable.Range(0, read.Methods.Count).Select(i => read.Methods[i].Name));
        }
    }
}
