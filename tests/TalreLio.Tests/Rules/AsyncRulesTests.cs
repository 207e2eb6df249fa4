using System.Linq;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Async rules of TalreLio.CodeItRight.Rules.Async.dll on the methods of a parsed C# file of a
    // project that references the task types.
    [Collection("ServiceManager")]
    public class AsyncRulesTests
    {
        private static string Worker(string methods)
        {
            return "using System;\nusing System.Threading.Tasks;\nnamespace Sample\n{\n    public class Worker\n    {\n" + methods + "    }\n}\n";
        }

        // Rule, source (a breaking and a keeping method), what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "AS00002", Worker("        public async Task Run() { await Task.Delay(1); }\n        public async Task GoAsync() { await Task.Delay(1); }\n"), "AS00002 Run 7" },
            new[] { "AS00003", Worker("        public async int CountAsync() { await Task.Delay(1); return 1; }\n        public async Task<int> TotalAsync() { await Task.Delay(1); return 1; }\n"), "AS00003 CountAsync 7" },
            new[] { "AS00004", Worker("        public async Task CountAsync(out int count) { count = 1; await Task.Delay(1); }\n        public async Task TotalAsync(int count) { await Task.Delay(count); }\n"), "AS00004 CountAsync 7" },
            new[] { "AS00005", Worker("        public int Count(int start) { return start; }\n        public async Task<int> CountAsync(string start) { await Task.Delay(1); return 1; }\n        public int Total(int start) { return start; }\n        public async Task<int> TotalAsync(int start) { await Task.Delay(1); return start; }\n"), "AS00005 CountAsync 8" },
            new[] { "AS00006", Worker("        public async void Fire() { await Task.Delay(1); }\n        public async Task RunAsync() { await Task.Delay(1); }\n"), "AS00006 Fire 7" },
            new[] { "AS00001", Worker("        public Task Run() { Task t = new Task(Go); return t; }\n        public Task Keep() { Task t = new Task(Go); t.Start(); return t; }\n        public void Go() { }\n"), "AS00001 Run 7" },
            new[] { "AS00007", Worker("        public async Task RunAsync() { Task.Delay(1); }\n        public async Task KeepAsync() { await Task.Delay(1); }\n"), "AS00007 RunAsync 7" },
            new[] { "AS00008", Worker("        public async Task<int> RunAsync() { return await Task.FromResult(1); }\n        public async Task<int> KeepAsync() { await Task.Delay(1); return 1; }\n"), "AS00008 RunAsync 7" },
            new[] { "AS00010", Worker("        public Task Run() { await Task.Delay(1); }\n        public async Task KeepAsync() { await Task.Delay(1); }\n"), "AS00010 Run 7" },
            new[] { "AS00011 FullTypeNames=System.Threading.Tasks.Task MethodName=Delay", Worker("        public async Task RunAsync() { await Task.Delay(1); }\n        public async Task KeepAsync() { await Task.Yield(); }\n"), "AS00011 RunAsync 7" },
            new[] { "AS00012 FullTypeNames=System.Threading.Tasks.Task MethodName=WaitAll", Worker("        public async Task RunAsync() { Task.WaitAll(); await Task.Delay(1); }\n        public async Task KeepAsync() { await Task.Delay(1); }\n"), "AS00012 RunAsync 7" },
            new[] { "AS00009", Worker("        public async Task RunAsync() { Task.Delay(1).Wait(); }\n        public Task GoAsync() { return Task.Delay(1); }\n"), "AS00009 RunAsync 7" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingMethodAndNotItsKeepingOne()
        {
            // The host sets the version it runs in; the async rules report from 11.0 on.
            TalreLio.Core.Constants.Version = "15.0";
            foreach (string[] c in Cases)
            {
                var found = Run(c[0], c[1]);
                Assert.Equal(c[0] + ": " + c[2], c[0] + ": " + string.Join(", ", found));
            }
            Assert.Equal("Async method Run does not end with Async.", Run("AS00002", Cases[0][1]).Single().Description.Trim());
        }

        // AS00008 in VB, where an await is a statement of its own: an await before the return of an awaited value, in a
        // nested block, leaves the method alone.
        [Fact]
        public void AnAwaitBeforeTheAwaitedReturnInANestedBlockIsNotReported()
        {
            TalreLio.Core.Constants.Version = "15.0";
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Async", true))
            {
                harness.Reference(typeof(object), typeof(void), typeof(int), typeof(bool), typeof(System.Threading.Tasks.Task), typeof(System.Threading.Tasks.Task<>));
                string source = "Imports System.Threading.Tasks\nNamespace Sample\n    Public Class Worker\n        Public Async Function KeepAsync(ByVal go As Boolean) As Task(Of Integer)\n            If go Then\n                Await Task.Delay(1)\n                Return Await Task.FromResult(1)\n            End If\n            Return 0\n        End Function\n    End Class\nEnd Namespace\n";
                Assert.Empty(harness.Violations(harness.Rule("AS00008", "Scopes=All"), "Worker.vb", source, TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic));
            }
        }

        // Scopes=All: the rules' own scopes cover no member modifier (as the default profile gives them).
        // The rule's settings may follow its id.
        private static System.Collections.Generic.List<RuleHarness.Violation> Run(string rule, string source)
        {
            string id = rule.Split(' ')[0];
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Async", true))
            {
                harness.Reference(typeof(object), typeof(void), typeof(int), typeof(string), typeof(System.Threading.Tasks.Task), typeof(System.Threading.Tasks.Task<>));
                return harness.Violations(harness.Rule(id, "Scopes=All" + rule.Substring(id.Length)), "Worker.cs", source);
            }
        }
    }
}
