using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The exception handling rules of TalreLio.CodeItRight.Rules.ExceptionHandling.dll on the statements of a method.
    [Collection("ServiceManager")]
    public class ExceptionHandlingRulesTests
    {
        private const string Catches = "using System; using System.IO;\nnamespace Sample {\npublic class Worker {\n    public void Run() {\n        try { Run(); }\n        catch (Exception ex) { }\n        try { Run(); }\n        catch (IOException io) { } } } }";

        private const string General = "using System;\nnamespace Sample {\npublic class Guard {\n    public void Run() {\n        try { Run(); }\n        catch { }\n        try { Run(); }\n        catch { throw; } } } }";

        private const string Throws = "using System;\nnamespace Sample {\npublic class Thrower {\n    public void Run() {\n        try { Run(); }\n        catch (Exception ex) { throw ex; }\n        try { Run(); }\n        catch (Exception ex) { throw; } } } }";

        private const string Raises = "using System;\nnamespace Sample {\npublic class Raiser {\n    public void Run() {\n        throw new Exception();\n        throw new ArgumentException();\n        try { Run(); }\n        catch (Exception) { throw; } } } }";

        [Fact]
        public void ACatchOfAListedOrOfEveryExceptionIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.ExceptionHandling", true))
            {
                foreach (string id in new[] { "EX00001", "EX00002", "EX00003", "EX00004" })
                {
                    Assert.NotNull(harness.Rule(id));
                }
                harness.Reference(typeof(System.Exception), typeof(System.IO.IOException), typeof(System.ArgumentException));

                // The listed exception types are the rule's setting: the catch of System.Exception is reported only while it is listed.
                IRule doNotCatch = harness.Rule("EX00001");
                doNotCatch.GetType().GetProperty("Exceptions").SetValue(doNotCatch, "System.SystemException", null);
                Assert.Empty(harness.Violations(doNotCatch, "Catches.cs", Catches));
                doNotCatch.GetType().GetProperty("Exceptions").SetValue(doNotCatch, "System.Exception; System.SystemException", null);
                var found = harness.Violations(doNotCatch, "Catches.cs", Catches);
                Assert.Equal(new[] { "EX00001 Statement 6" }, found.Select(v => v.ToString()));
                Assert.Equal("'Run' catches the general exception type 'System.Exception'.", found[0].Description);

                // A general catch that does not rethrow (the second one rethrows).
                Assert.Equal(new[] { "EX00002 Statement 6" }, harness.Violations("EX00002", "General.cs", General).Select(v => v.ToString()));
                // A catch that declares its exception is not reported.
                Assert.Empty(harness.Violations("EX00002", "Catches.cs", Catches));

                // A catch that throws its exception again by name (the second one rethrows).
                Assert.Equal(new[] { "EX00004 Statement 6" }, harness.Violations("EX00004", "Throws.cs", Throws).Select(v => v.ToString()));
                // A catch that declares no variable and throws another exception is not reported.
                Assert.Empty(harness.Violations("EX00004", "Other.cs", "using System;\nnamespace Sample {\npublic class Thrower {\n    public void Run(Exception other) {\n        try { Run(other); }\n        catch { throw other; } } } }"));

                // The raise of a listed exception type (System.ArgumentException is not listed; a rethrow raises none).
                IRule doNotRaise = harness.Rule("EX00003");
                doNotRaise.GetType().GetProperty("Exceptions").SetValue(doNotRaise, "System.Exception", null);
                Assert.Equal(new[] { "EX00003 Statement 5" }, harness.Violations(doNotRaise, "Raises.cs", Raises).Select(v => v.ToString()));
            }
        }
    }
}
