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

        // A member's icon index is its kind's block plus the offset of its access, in the image list's order.
        [Fact]
        public void MemberIconsFollowTheirAccess()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public class Shapes\n    {\n        private void Hidden() { }\n\n        internal void Shared() { }\n\n        void Plain() { }\n\n"
                + "        private int Size { get; set; }\n\n        internal event System.EventHandler Changed;\n    }\n}\n", "Namespace Vb\n    Public Class Plain\n    End Class\nEnd Namespace\n");
            ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            IClassInterface shapes = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetClass("Cs", "Cs.Shapes", false);
            IMethod[] methods = Enumerable.Range(0, shapes.Methods.Count).Select(i => shapes.Methods[i]).ToArray();

            Assert.Equal(ClassIconService.MethodKind + ClassIconService.PrivateKind, ClassIconService.GetKind(methods.Single(m => m.Name == "Hidden")));
            Assert.Equal(ClassIconService.MethodKind + ClassIconService.InternalKind, ClassIconService.GetKind(methods.Single(m => m.Name == "Shared")));
            Assert.Equal(ClassIconService.MethodKind + ClassIconService.PrivateKind, ClassIconService.GetKind(methods.Single(m => m.Name == "Plain")));
            Assert.Equal(ClassIconService.PropertyKind + ClassIconService.PrivateKind, ClassIconService.GetKind(shapes.Properties[0]));
            Assert.Equal(ClassIconService.EventKind + ClassIconService.InternalKind, ClassIconService.GetKind(shapes.Events[0]));
        }
    }
}
