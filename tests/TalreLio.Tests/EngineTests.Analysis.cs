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
        // The specified-files option with one pattern per extension analyses the files that match any of them.
        [Fact]
        public void SpecifiedFilesAreThoseThatMatchAnyPattern()
        {
            ISolution solution = Open();
            var options = new AnalyzeService.AnalysisOptions { AnalyzeSpecifiedFiles = true, FilePatterns = new[] { "*.vb", "*Clean.cs" } };
            var files = ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, options).Cast<IRule>()
                .Select(r => r.Element.ResolveProjectFile()).Where(f => f != null).Select(f => System.IO.Path.GetFileName(f.FullName)).Distinct().ToList();

            Assert.Equal(new[] { "Clean.cs" }, files);
        }
    }
}
