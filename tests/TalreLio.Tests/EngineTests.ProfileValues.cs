using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Xunit;

namespace TalreLio.Tests
{
    public partial class EngineTests
    {
        // A rule the default profile configures twice (EX00003: the too general and the reserved exception types) reports under each.
        [Fact]
        public void EachConfigurationOfARuleInTheDefaultProfileReports()
        {
            var violations = AnalyseWithTheFrameworksMetadata("Raise", "Thrower.cs", "using System;\n\nnamespace Raise\n{\n    public class Thrower\n    {\n        public void Run(int value)\n        {\n"
                + "            if (value == 0)\n            {\n                throw new NullReferenceException();\n            }\n            throw new ApplicationException();\n        }\n    }\n}\n");

            Assert.Equal(new[] { "11 'Run' raises the exception type 'System.NullReferenceException', which is reserved and should be raised only by the runtime.",
                "13 'Run' raises the exception type 'System.ApplicationException', which is too general to be raised by user code." },
                violations.Where(r => r.ID == "EX00003").Select(r => r.LineNumber + " " + r.ViolationDescription.Trim()).OrderBy(d => d));
        }
    }
}
