using System.Linq;
using Xunit;

namespace TalreLio.Tests
{
    public partial class EngineTests
    {
        // An async method's await statements, one a line, and two statements on one line, run with the default profile.
        [Fact]
        public void AnAwaitStatementIsOneStatementOnItsLine()
        {
            var violations = AnalyseWithTheFrameworksMetadata("Calls", "Waiter.cs", "using System.Threading.Tasks;\n\nnamespace Calls\n{\n    public class Waiter\n    {\n        public async Task<int> RunAsync()\n        {\n"
                + "            await Task.Delay(1);\n            await Task.Delay(2);\n            int a = 1; int b = a;\n            return b;\n        }\n    }\n}\n");

            // Only the line with two statements, not the await lines.
            Assert.Equal(new[] { "11" }, violations.Where(r => r.ID == "CS00001").Select(r => r.LineNumber));
        }
    }
}
