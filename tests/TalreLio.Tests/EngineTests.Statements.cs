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
        // An async method's await statements, one a line, and two statements on one line, run with the default profile.
        [Fact]
        public void AnAwaitStatementIsOneStatementOnItsLine()
        {
            InstallRules();
            Project("Calls", "Waiter.cs", "using System.Threading.Tasks;\n\nnamespace Calls\n{\n    public class Waiter\n    {\n        public async Task<int> RunAsync()\n        {\n"
                + "            await Task.Delay(1);\n            await Task.Delay(2);\n            int a = 1; int b = a;\n            return b;\n        }\n    }\n}\n");
            string solution = Path.Combine(folder, "Calls.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Calls\", \"Calls/Calls.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A05}\"\nEndProject\n");
            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, Path.Combine(folder, "Properties.xml"));
            ISolution opened = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            var violations = ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(opened, true, new AnalyzeService.AnalysisOptions()).Cast<IRule>().ToList();

            // Only the line with two statements, not the await lines.
            Assert.Equal(new[] { "11" }, violations.Where(r => r.ID == "CS00001").Select(r => r.LineNumber));
        }
    }
}
