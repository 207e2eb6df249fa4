using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Moq;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The project service opens a solution from its file as the command line does.
    [Collection("ServiceManager")]
    public class CoreTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CoreTests()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            Constants.Version = "17.0";
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ProjectServiceListsTheProjectAndSourceFilesOfASolution()
        {
            // Paths inside the files use "/", which the IDE reads as well (under Mono a "\" path does not resolve).
            Directory.CreateDirectory(Path.Combine(dir, "App"));
            File.WriteAllText(Path.Combine(dir, "Sample.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\r\n# Visual Studio Version 17\r\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App/App.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\r\nEndProject\r\n");
            File.WriteAllText(Path.Combine(dir, "App", "App.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">"
                + "<PropertyGroup><AssemblyName>App</AssemblyName><RootNamespace>App</RootNamespace><OutputType>Library</OutputType></PropertyGroup>"
                + "<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \"><OutputPath>bin\\Debug\\</OutputPath></PropertyGroup>"
                + "<ItemGroup><Compile Include=\"Program.cs\" /><Compile Include=\"Util/Helper.cs\" /></ItemGroup></Project>");
            Directory.CreateDirectory(Path.Combine(dir, "App", "Util"));
            File.WriteAllText(Path.Combine(dir, "App", "Program.cs"), "class Program { }");
            File.WriteAllText(Path.Combine(dir, "App", "Util", "Helper.cs"), "class Helper { }");

            ServiceManager.Services.AddService(new PropertyService(Path.Combine(dir, "properties.xml")));
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.AddService(new ProjectService());
            // The parser service is not in the build yet; project loading reads only its global namespace.
            var parser = new Mock<IParserService>();
            parser.Setup(p => p.GlobalNamespace).Returns(string.Empty);
            ServiceManager.Services.AddService(parser.As<IService>().Object);
            ServiceManager.Services.InitializeServices();
            var projects = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            projects.OpenSolutionFromFileName(Path.Combine(dir, "Sample.sln"), "Debug");

            IProject project = Assert.Single(projects.CurrentOpenSolution.Projects.GetArray());
            Assert.Equal("App", project.Name);
            Assert.Equal("Debug|AnyCPU", project.ActiveConfiguration.Name + "|" + project.ActiveConfiguration.PlatformName);
            Assert.Equal(new[] { "Helper.cs", "Program.cs" }, project.ProjectFiles.GetArray().Select(f => Path.GetFileName(f.FullName)).OrderBy(n => n));
        }

        // The solution App/App.csproj with one Program.cs and the given Debug property group, opened as above.
        private IProject OpenApp(string solutionHeader, string debugGroup)
        {
            Directory.CreateDirectory(Path.Combine(dir, "App"));
            File.WriteAllText(Path.Combine(dir, "Sample.sln"), solutionHeader
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App/App.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\r\nEndProject\r\n");
            File.WriteAllText(Path.Combine(dir, "App", "App.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">"
                + "<PropertyGroup><AssemblyName>App</AssemblyName><OutputType>Library</OutputType></PropertyGroup>"
                + "<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">" + debugGroup + "</PropertyGroup>"
                + "<ItemGroup><Compile Include=\"Program.cs\" /></ItemGroup></Project>");
            File.WriteAllText(Path.Combine(dir, "App", "Program.cs"), "class Program { }");

            ServiceManager.Services.AddService(new PropertyService(Path.Combine(dir, "properties.xml")));
            // No error dialog: an error while loading fails the test at once.
            ServiceManager.Services.AddService(new Mock<IHandledExceptionService>().As<IService>().Object);
            ServiceManager.Services.AddService(new ProjectService());
            var parser = new Mock<IParserService>();
            parser.Setup(p => p.GlobalNamespace).Returns(string.Empty);
            ServiceManager.Services.AddService(parser.As<IService>().Object);
            ServiceManager.Services.InitializeServices();
            var projects = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            projects.OpenSolutionFromFileName(Path.Combine(dir, "Sample.sln"), "Debug");
            return Assert.Single(projects.CurrentOpenSolution.Projects.GetArray());
        }

        [Fact]
        public void AConstantListedTwiceKeepsTheConfiguration()
        {
            IProject project = OpenApp("Microsoft Visual Studio Solution File, Format Version 12.00\r\n# Visual Studio Version 17\r\n",
                "<OutputPath>bin\\Debug\\</OutputPath><DefineConstants>DEBUG;TRACE;Debug</DefineConstants>");

            Assert.Equal("Debug|AnyCPU", project.ActiveConfiguration.Name + "|" + project.ActiveConfiguration.PlatformName);
            Assert.Equal(new[] { "DEBUG", "TRACE" }, project.ActiveConfiguration.DefineConstants.Keys.Cast<string>().OrderBy(k => k));
        }

        [Fact]
        public void AFormatTwelveSolutionGivesTheVersionThatWroteIt()
        {
            Constants.Version = string.Empty;
            OpenApp("Microsoft Visual Studio Solution File, Format Version 12.00\r\n# Visual Studio Version 17\r\nVisualStudioVersion = 17.8.34330.188\r\n"
                + "MinimumVisualStudioVersion = 10.0.40219.1\r\n", "<OutputPath>bin\\Debug\\</OutputPath>");

            Assert.Equal("17.0", Constants.Version);
        }

        // The documented examples of the path conversions, with this platform's separator: a base folder ending in one.
        [Fact]
        public void APathIsConvertedAgainstABaseFolderEndingInASeparator()
        {
            Directory.CreateDirectory(dir);
            Func<string, string> p = path => path.Replace('\\', Path.DirectorySeparatorChar);
            Assert.Equal(p(@"..\..\Lib\Bar\Test.cs"), FileUtilityService.AbsoluteToRelativePath(p(@"C:\Documents\Src\Foo\"), p(@"C:\Documents\Lib\Bar\Test.cs")));
            Assert.Equal(p(@".\Test.cs"), FileUtilityService.AbsoluteToRelativePath(p(@"C:\Documents\Src\Foo\"), p(@"C:\Documents\Src\Foo\Test.cs")));
            Assert.Equal(p(@"C:\Documents\Lib\Bar\Test.cs"), FileUtilityService.RelativeToAbsolutePath(p(@"C:\Documents\Src\Foo\"), p(@"..\..\Lib\Bar\Test.cs")));
        }

        // The line at an offset of a file read from disk, with line-feed endings: a middle line and the last one.
        [Fact]
        public void TheLineAtAnOffsetIsReadWhole()
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "Program.cs");
            File.WriteAllText(file, "class Program\n{\n}");
            var projectFile = new Mock<IProjectFile>();
            projectFile.Setup(f => f.FullName).Returns(file);

            Assert.Equal("class Program", FileUtilityService.GetProjectItemLineContent(projectFile.Object, 0));
            Assert.Equal("}", FileUtilityService.GetProjectItemLineContent(projectFile.Object, 16));
        }

        // A project the IDE reports with its output type code (the IDE's WinExe 0, Exe 1, Library 2).
        [Theory]
        [InlineData(0, ProjectOutputType.WinExe)]
        [InlineData(1, ProjectOutputType.Exe)]
        [InlineData(2, ProjectOutputType.Library)]
        public void AProjectFromTheIdeTakesItsOutputType(int code, ProjectOutputType expected)
        {
            Directory.CreateDirectory(dir);
            ServiceManager.Services.AddService(new Mock<IHandledExceptionService>().As<IService>().Object);
            ServiceManager.Services.AddService(new Mock<IPackageService>().As<IService>().Object);
            var outputType = new Mock<EnvDTE.Property>();
            outputType.Setup(p => p.Name).Returns("OutputType");
            outputType.Setup(p => p.Value).Returns(code);
            var properties = new Mock<EnvDTE.Properties>();
            properties.Setup(p => p.Count).Returns(1);
            properties.Setup(p => p.Item(1)).Returns(outputType.Object);
            var ideProject = new Mock<EnvDTE.Project>();
            ideProject.Setup(p => p.UniqueName).Returns("App.csproj");
            ideProject.Setup(p => p.Properties).Returns(properties.Object);
            var project = new TalreLio.Core.LanguageBinding.CSharpAddInProject(null, "App");

            project.LoadProject(ideProject.Object);

            Assert.Equal(expected, project.OutputType);
        }

        private static IProjectReference Reference(System.Reflection.Assembly assembly)
        {
            var reference = new Mock<IProjectReference>();
            reference.Setup(r => r.Name).Returns(assembly.GetName().Name);
            reference.Setup(r => r.Version).Returns(assembly.GetName().Version.ToString());
            reference.Setup(r => r.ReferencePath).Returns(assembly.Location);
            return reference.Object;
        }

        // The reference service with its cache in the test's folder.
        private ReferenceService StartReferences()
        {
            Directory.CreateDirectory(dir);
            var settings = new PropertyService(Path.Combine(dir, "properties.xml"));
            settings.InitializeService();
            settings.SetProperty("CacheDirectory", dir);
            settings.UnloadService();
            ServiceManager.Services.AddService(new PropertyService(Path.Combine(dir, "properties.xml")));
            ServiceManager.Services.AddService(new Mock<IHandledExceptionService>().As<IService>().Object);
            ServiceManager.Services.AddService(new Mock<IParserService>().As<IService>().Object);
            var service = new ReferenceService();
            ServiceManager.Services.AddService(service);
            ServiceManager.Services.InitializeServices();
            return service;
        }

        // A solution of one project with the given reference.
        private static ISolution Referencing(IProjectReference reference)
        {
            var project = new Mock<IProject>();
            project.Setup(p => p.FileName).Returns("App.csproj");
            project.Setup(p => p.ReferencedAssemblies).Returns(new ProjectReferencesArray());
            project.Object.ReferencedAssemblies.Add(reference);
            var solution = new Mock<ISolution>();
            solution.Setup(s => s.Projects).Returns(new ProjectListDictionary());
            solution.Object.Projects.Add(project.Object);
            return solution.Object;
        }

        private string[] CacheFiles(IProjectReference reference)
        {
            return Directory.GetFiles(dir, reference.Name + "_*.cache", SearchOption.AllDirectories);
        }

        // A solution whose references all come from the cache, then one reference loaded on its own: it is read and
        // cached with no loading domain left behind.
        [Fact]
        public void AReferenceLoadedAfterACachedSolutionLeavesNoLoadingDomain()
        {
            ReferenceService service = StartReferences();
            IProjectReference cached = Reference(typeof(FactAttribute).Assembly), single = Reference(typeof(Assert).Assembly);
            service.LoadReference(cached, null, null);

            service.LoadSolutionReferences(Referencing(cached), null, null);
            service.LoadReference(single, null, null);

            Assert.Single(CacheFiles(single));
            Assert.Null(typeof(ReferenceService).GetField("_remoteReferenceLoader", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(service));
        }

        // A solution's reference not yet in the cache is read in the loading domain and cached.
        [Fact]
        public void ASolutionsReferenceIsReadIntoTheCache()
        {
            ReferenceService service = StartReferences();
            IProjectReference reference = Reference(typeof(Assert).Assembly);

            service.LoadSolutionReferences(Referencing(reference), null, null);

            Assert.Single(CacheFiles(reference));
        }
    }
}
