using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using Analysis;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The command line's path behind its gates (RegistryAccess.CheckForFooValue and the licence checks):
    // VsPackage.Initialize, then the batch analysis RunCommandDispatcher starts, and the reports.
    [Collection("ServiceManager")]
    public partial class EngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private void Project(string name, string file, string source)
        {
            Directory.CreateDirectory(Path.Combine(folder, name));
            File.WriteAllText(Path.Combine(folder, name, file), source);
            File.WriteAllText(Path.Combine(folder, name, name + ".csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType><RootNamespace>" + name
                + "</RootNamespace><AssemblyName>" + name + "</AssemblyName></PropertyGroup><ItemGroup><Compile Include=\"" + file + "\" /></ItemGroup></Project>");
        }

        // The rule assemblies and the SDK file as the program's folder holds them.
        internal static void InstallRules()
        {
            string outDir = RemoteLoaderTests.Out(string.Empty);
            string rules = Path.Combine(FileUtilityService.InstalledAppPath, "Rules");
            Directory.CreateDirectory(rules);
            foreach (string dll in Directory.GetFiles(outDir, "TalreLio.CodeItRight.Rules.*.dll"))
                File.Copy(dll, Path.Combine(rules, Path.GetFileName(dll)), true);
            File.Copy(Path.Combine(outDir, "TalreLio.CodeItRight.Sdk.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.dll"), true);
        }

        // A two-project solution opened as VsPackage.Initialize opens it for the command line.
        private ISolution Open()
        {
            InstallRules();

            Project("A", "Bad.cs", "namespace A\n{\n    public class Reader\n    {\n        public int Count;\n\n        public int Read(int value)\n        {\n            return value + 1;\n        }\n    }\n}\n");
            Project("B", "Clean.cs", "namespace B\n{\n    public class Clean\n    {\n    }\n}\n");
            string solution = Path.Combine(folder, "Sample.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A/A.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A01}\"\nEndProject\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"B\", \"B/B.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A02}\"\nEndProject\n");

            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, Path.Combine(folder, "Properties.xml"));
            return ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
        }

        [Fact]
        public void AnalysingASolutionReportsTheViolationsOfItsFiles()
        {
            ISolution solution = Open();
            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            RulesCollection result = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());

            var violations = result.Cast<IRule>().ToList();
            // The file whose name is not its public type's is reported, the other file is not.
            IRule misnamed = violations.Single(r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");
            Assert.EndsWith("Bad.cs", ((IProjectFileInfo)misnamed.Element).FullName);
            // Rules on the parsed types report them with their file.
            Assert.Contains(violations, r => r.Element is IClassInfo && r.Element.ResolveProjectFile().FullName.EndsWith("Clean.cs"));
            // A rule whose own scopes name no modifier checks members with the default profile's scopes.
            Assert.Contains(violations, r => r.ID == "DE00014" && ((IFieldInfo)r.Element).Name == "Count");

            // The command line's exclusions and severity threshold, as RunCommandDispatcher passes them.
            int threshold = violations.Max(r => (int)r.Severity);
            IRule top = violations.First(r => (int)r.Severity == threshold);
            var excluded = new RulesCollection();
            excluded.Add(top);
            var filtered = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions(null, excluded, null, null, threshold, false, false, false, null, false, null)).Cast<IRule>().ToList();
            Assert.NotEmpty(filtered);
            Assert.True(filtered.Count < violations.Count);
            Assert.All(filtered, r => Assert.True((int)r.Severity >= threshold && r.ID != top.ID));
        }

        [Fact]
        public void ExclusionsReadFromACrDataFileRemoveWhatTheyName()
        {
            ISolution solution = Open();
            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            IRule misnamed = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions()).Cast<IRule>().First(r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName");

            // A data file excluding that rule and project B's file, read as the command line reads its /crData.
            string crData = Path.Combine(folder, "Sample.crdata");
            File.WriteAllText(crData, "<CRData version=\"2.0\"><Excluded><Files count=\"1\"><File name=\"Clean.cs\" project=\"B\" parse=\"False\"><Note /></File></Files>"
                + "<Rules count=\"1\"><Rule typeName=\"" + misnamed.GetType().FullName + "\" assemblyName=\"" + misnamed.GetType().Assembly.FullName + "\" id=\"" + misnamed.ID + "\"><Note /></Rule></Rules></Excluded></CRData>");
            RulesCollection violations = null, rules = null;
            FileCollection files = null;
            ProjectCollection projects = null;
            string[] includes = null;
            new TalreLio.CodeItRight.VsPackage().LoadExcludes(crData, ref violations, ref rules, ref files, ref projects, ref includes, true);

            var result = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions(violations, rules, files, projects, 0, false, false, false, null, false, null)).Cast<IRule>().ToList();
            Assert.NotEmpty(result);
            Assert.DoesNotContain(result, r => r.ID == misnamed.ID);
            Assert.DoesNotContain(result, r => r.GetFullFileName().EndsWith("Clean.cs"));
        }

        // What a data file holds serialized (the whole file in the old binary format, a violation's element) is read
        // back only while it is what such a file holds: rule collections, rules and their elements; a file or an
        // element holding anything else is not read.
        [Fact]
        public void SerializedCrDataContentIsReadOnlyWhenItHoldsRulesAndTheirElements()
        {
            ISolution solution = Open();
            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            RulesCollection found = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            Func<object, byte[]> serialize = graph => { var stream = new MemoryStream(); new BinaryFormatter().Serialize(stream, graph); return stream.ToArray(); };
            foreach (ICollection first in new ICollection[] { new RulesCollection(), new Stack() })
            {
                string crData = Path.Combine(folder, first.GetType().Name + ".crdata");
                File.WriteAllBytes(crData, serialize(new ICollection[] { first, new RulesCollection(), found, new FileCollection(), new ProjectCollection() }));
                RulesCollection violations = null, rules = null;
                FileCollection files = null;
                ProjectCollection projects = null;
                string[] includes = null;
                new TalreLio.CodeItRight.VsPackage().LoadExcludes(crData, ref violations, ref rules, ref files, ref projects, ref includes, true);
                Assert.Equal(first is Stack ? 0 : found.Count, rules == null ? 0 : rules.Count);
            }

            MethodInfo getObject = typeof(RulesCollection).GetMethod("GetObject", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (object element in new object[] { found.Cast<IRule>().First(r => r.Element != null).Element, new Stack() })
            {
                object[] arguments = { Convert.ToBase64String(serialize(element)), null };
                getObject.Invoke(null, arguments);
                Assert.Equal(element is IElementInfo, arguments[1] != null);
            }
        }

        // The active violations a data file is saved with (its ViolationsReport) are read back as the data file's
        // reader reads them when it is opened.
        [Fact]
        public void TheActiveViolationsSavedInADataFileAreReadBack()
        {
            ISolution solution = Open();
            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            RulesCollection found = analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            string crData = Path.Combine(folder, "Saved.crdata");
            typeof(PageCacheLoader).GetMethod("WriteExcludes", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new PageCacheLoader(), new object[] { crData, new ICollection[] { found, new RulesCollection(), new RulesCollection(), new FileCollection(), new ProjectCollection() } });
            using (var reader = new XmlTextReader(crData))
            {
                while (reader.Read() && reader.Name != "ViolationsReport")
                {
                }
                Assert.Equal(found.Count, RulesCollection.ReadViolationReport(reader).Count);
            }
        }

        // Excluded projects as a data file holds them with no whitespace between the items, then bound to a grid:
        // each keeps its name and parse flag, the binding finds an item it holds, and an empty list sorts.
        [Fact]
        public void ExcludedProjectsReadWithoutWhitespaceKeepTheirNamesAndBind()
        {
            var reader = new XmlTextReader(new StringReader("<Projects count=\"2\"><Project project=\"A\" parse=\"True\"><Note /></Project><Project project=\"B\" parse=\"False\"><Note /></Project></Projects>"));
            reader.MoveToContent();
            var projects = new ProjectCollection();
            projects.Read(reader);
            Assert.Equal(new[] { "A Yes", "B No" }, projects.CopyTo().Select(p => p.Project + " " + p.Parse));
            Assert.Equal(1, ((System.Collections.IList)projects).IndexOf(projects[1]));
            var sortBy = System.ComponentModel.TypeDescriptor.GetProperties(typeof(ProjectCollection.ProjectItem))["Project"];
            ((System.ComponentModel.IBindingList)new ProjectCollection()).ApplySort(sortBy, System.ComponentModel.ListSortDirection.Ascending);
        }

        // MetricsFromCommandLineCommand.Run behind its evaluation check: parse, collect the report /metrics names, export.
        [Theory]
        [InlineData("Member", "Member", "Read")]
        [InlineData("Type", "Type", "A.Reader")]
        [InlineData("Code", "File", "Bad.cs")]
        public void MetricsAreExportedAsXml(string report, string element, string first)
        {
            ISolution solution = Open();
            ((SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService))).ParseSolutionWithProgress(solution, Languages.CSharp, null, true);
            var service = (MetricsService)ServiceManager.Services.GetService(typeof(MetricsService));
            string xml = Path.Combine(folder, "metrics.xml");
            if (report == "Member")
                service.CollectMemberMetrics(null, null).ExportToXml(xml, null);
            else if (report == "Type")
                service.CollectTypeMetrics(null, null).ExportToXml(xml, null);
            else
                service.CollectProjectFileMetrics(null, null).ExportToXml(xml, null);
            Assert.Equal(first, System.Xml.Linq.XDocument.Load(xml).Descendants(element).First().Attribute("name").Value);
        }

        // RunCommandLine behind its gates for /solution:Sample.sln /crData:Sample.crdata /useAnalyzeList
        // /out:{SolutionName}-{ProjectName}-{Date}-{Time}.xml /outHtml:Sample.html /sendto:qa@example.com /mailSubject:{SolutionName}
        [Fact]
        public void TheCommandLinesReportPathWritesTheXmlAndHtmlReports()
        {
            ISolution solution = Open();
            string bad = Path.Combine(folder, "A", "Bad.cs");
            string crData = Path.Combine(folder, "Sample.crdata");
            File.WriteAllText(crData, "<CRData version=\"2.0\"><AnalyzeList>" + bad + "</AnalyzeList></CRData>");
            RulesCollection violations = null, rules = null;
            FileCollection files = null;
            ProjectCollection projects = null;
            string[] includes = null;
            new TalreLio.CodeItRight.VsPackage().LoadExcludes(crData, ref violations, ref rules, ref files, ref projects, ref includes, true);
            // AnalyzeFromCommandLineCommand.Run behind its licence check: only the files of the AnalyzeList.
            RulesCollection result = RunCommandDispatcher.Default.Analyze(new AnalyzeFromCommandLineCommand(), null, violations, rules, files, projects, includes, 0, null, null);
            Assert.NotEmpty(result);
            Assert.All(result.Cast<IRule>(), r => Assert.Equal(bad, r.GetFullFileName()));

            Type program = Type.GetType("CommandLine.CommandLineProgram, TalreLio.CodeItRight.Cmd", true);
            string xml = (string)program.GetMethod("GetFullPath", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(string), typeof(string), typeof(bool) }, null)
                .Invoke(null, new object[] { Path.Combine(folder, "Sample.sln"), Path.Combine(folder, "{SolutionName}-{ProjectName}-{Date}-{Time}.xml"), true });
            Assert.Matches(@"/Sample\.sln-Sample-\d{4}_\d\d_\d\d-\d\d_\d\d_\d\d\.xml$", xml);
            result.ExportToXml(xml, null, "Default", "CriticalError", "3.3.18070", string.Empty, new object[] { violations, rules, files, projects }, null);

            // /sendto: the report mailed through the SMTP settings, to a one-mail server on this machine.
            var smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            properties.SetProperty("SmtpServer", "localhost");
            properties.SetProperty("SmtpPort", ((IPEndPoint)smtp.LocalEndpoint).Port.ToString());
            Task<string> mail = Task.Run(() => ReceiveOneMail(smtp));
            program.GetMethod("SendMessage", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { xml, "qa@example.com", "{SolutionName} report", Path.Combine(folder, "Sample.sln") });
            Assert.Contains("RCPT TO:<qa@example.com>", mail.Result);
            Assert.Contains("Subject: Sample.sln report", mail.Result);
            Assert.Contains("name=" + Path.GetFileName(xml), mail.Result);

            // /outHtml without /outXsl: the stylesheet the program ships in <InstalledAppPath>/Xsl.
            string html = Path.Combine(folder, "Sample.html");
            var transform = new XslTransform();
            transform.Load(Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Xsl"), "ViolationsReport.xsl"), new XmlUrlResolver());
            transform.Transform(xml, html, new XmlUrlResolver());
            Assert.Contains("<td>" + result[0].ID + "</td>", File.ReadAllText(html));
        }

        private static string ReceiveOneMail(TcpListener smtp)
        {
            using (TcpClient client = smtp.AcceptTcpClient())
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                var mail = new System.Text.StringBuilder();
                bool data = false;
                writer.WriteLine("220 localhost");
                for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                {
                    mail.AppendLine(line);
                    if (!data || line == ".")
                    {
                        data = !data && line == "DATA";
                        writer.WriteLine(data ? "354 Go on" : "250 OK");
                    }
                }
                smtp.Stop();
                return mail.ToString();
            }
        }

        // /profile:<user profile> /projectConfiguration:Release /dateAfter:2001-01-01, as RunCommandLine hands them on.
        [Fact]
        public void TheProfileConfigurationAndDateSwitchesReachTheAnalysis()
        {
            Open();
            var profiles = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            var header = new RulesCollection();
            header.Add(profiles.GetProfileRuleInstances(profiles.CurrentProfile.DisplayName).Cast<IRule>().Single(r => r.ID == "GE00011"));
            string name = "Cmd" + Guid.NewGuid().ToString("N");
            TalreLio.CodeItRight.RulesEngine.RulesProfile mine = profiles.CreateNewOrUpdateProfile(name, string.Empty, string.Empty, header);
            ServiceManager.Services.UnloadAllServices();
            try
            {
                File.WriteAllText(Path.Combine(folder, "B", "B.csproj"), File.ReadAllText(Path.Combine(folder, "B", "B.csproj")).Replace("<ItemGroup>",
                    "<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \" /><PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \" /><ItemGroup>"));
                File.SetLastWriteTime(Path.Combine(folder, "A", "Bad.cs"), new DateTime(2000, 1, 1));
                new TalreLio.CodeItRight.VsPackage().Initialize(Path.Combine(folder, "Sample.sln"), name, "Release", Path.Combine(folder, "Properties.xml"));
                profiles = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                Assert.Equal(name, profiles.CurrentProfile.Name);
                ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
                Assert.Equal("Release", solution.GetProjectByProjectName("B").ActiveConfiguration.Name);

                // Only the profile's rule, only on the file modified after the date.
                var result = RunCommandDispatcher.Default.Analyze(new AnalyzeFromCommandLineCommand(), null, null, null, null, null, null, 0, new DateTime(2001, 1, 1), null).Cast<IRule>().ToList();
                Assert.NotEmpty(result);
                Assert.All(result, r => Assert.True(r.ID == "GE00011" && r.GetFullFileName().EndsWith("Clean.cs")));
            }
            finally
            {
                File.Delete(mine.FileName);
            }
        }

        // /project:A/A.csproj alone: RunCommandLine opens the project as the solution.
        [Fact]
        public void AProjectFileOpensAsTheSolution()
        {
            Open();
            ServiceManager.Services.UnloadAllServices();
            new TalreLio.CodeItRight.VsPackage().Initialize(Path.Combine(folder, "A", "A.csproj"), null, null, Path.Combine(folder, "Properties.xml"));
            var result = RunCommandDispatcher.Default.Analyze(new AnalyzeFromCommandLineCommand(), null, null, null, null, null, null, 0, null, null).Cast<IRule>().ToList();
            Assert.Contains(result, r => r.ID == "GE00007");
            Assert.DoesNotContain(result, r => r.GetFullFileName().EndsWith("Clean.cs"));
        }

        [Fact]
        public void ASolutionPathThatDoesNotExistGivesTheCodesOwnError()
        {
            string missing = Path.Combine(folder, "Missing.sln");
            var error = Assert.Throws<FileNotFoundException>(() => new TalreLio.CodeItRight.VsPackage().Initialize(missing, null, null, Path.Combine(folder, "Properties.xml")));
            Assert.Equal("The Project or Solution file not found.", error.Message);
            Assert.Equal(missing, error.FileName);
        }
    }
}
