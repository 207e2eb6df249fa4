using System.IO;
using System.Linq;
using Analysis;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    public partial class EngineTests
    {
        // A call with an overload taking a CultureInfo, run with the default profile on the framework's metadata.
        [Fact]
        public void TheDefaultProfileReportsACallThatPassesNoCultureInfo()
        {
            var violations = AnalyseWithTheFrameworksMetadata("Texts", "Lower.cs", "namespace Texts\n{\n    public class Lower\n    {\n        public string Low(string s)\n        {\n            return s.ToLower();\n        }\n    }\n}\n");

            IRule call = violations.Single(r => r.ID == "GL00001");
            Assert.Equal("7", call.LineNumber);
            Assert.Equal("Call to System.String.ToLower does not pass a System.Globalization.CultureInfo.", call.ViolationDescription.Trim());
        }

        // The same call on an untyped lambda's parameter, whose type the evaluator takes from the delegate it is assigned to;
        // run as the command line runs it, where an exception leaving a rule is logged.
        [Fact]
        public void ACallOnALambdasParameterIsReportedWithoutAnError()
        {
            bool console = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.IsConsoleApp;
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.IsConsoleApp = true;
            try
            {
                long before = ProPackageTests.LogLength();
                var violations = AnalyseWithTheFrameworksMetadata("Lambdas", "Lower.cs", "using System;\n\nnamespace Lambdas\n{\n    public class Lower\n    {\n        public string Low(string item)\n        {\n"
                    + "            Func<string, string> low = s => s.ToLower();\n            return low(item);\n        }\n    }\n}\n");

                Assert.Equal("9", violations.Single(r => r.ID == "GL00001").LineNumber);
                Assert.DoesNotContain("NullReferenceException", ProPackageTests.LogLength() > before ? ProPackageTests.LoggedAfter(before) : string.Empty);
            }
            finally
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.IsConsoleApp = console;
            }
        }

        // A one-project solution with the reference cache in the test's folder (through the program's own settings file),
        // opened and analysed with the default profile.
        private System.Collections.Generic.List<IRule> AnalyseWithTheFrameworksMetadata(string name, string file, string source)
        {
            string properties = CacheInTheTestsFolder();
            Project(name, file, source);
            string solution = Path.Combine(folder, name + ".sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"" + name + "\", \"" + name + "/" + name + ".csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A06}\"\nEndProject\n");
            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, properties);
            ISolution opened = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            return ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(opened, true, new AnalyzeService.AnalysisOptions()).Cast<IRule>().ToList();
        }
    }
}
