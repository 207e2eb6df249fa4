using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Performance rules of TalreLio.CodeItRight.Rules.Performance.dll on the finalizer of a C# class.
    [Collection("ServiceManager")]
    public class PerformanceRulesTests
    {
        // ~Worker() { <statements> }, as the parser gives it.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo Finalizer(RuleHarness harness, int statements)
        {
            var worker = RuleHarness.Type<IClass>("Sample", "Worker");
            var method = RuleHarness.Member<IMethod>(worker.Object, "~Worker", MemberModifiers.None, 7);
            method.SetupGet(m => m.IsDestructor).Returns(true);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            var body = new StatementCollection();
            for (int i = 0; i < statements; i++)
            {
                body.Add(Mock.Of<IStatement>());
            }
            method.SetupGet(m => m.Block).Returns(Mock.Of<IBlock>(b => b.Statements == body));
            harness.Declare(worker, method.Object);
            return CodeElementInfoFactory.GetMethodInfo(method.Object);
        }

        [Fact]
        public void EmptyFinalizersAreReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Performance"))
            {
                foreach (string id in new[] { "PE00001", "PE00002", "PE00004", "PE00005", "PE00006", "PE00007", "PE00008", "PE00012" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule finalizers = harness.Rule("PE00006");
                Assert.True(finalizers.Check(Finalizer(harness, 0)));
                Assert.False(finalizers.Check(Finalizer(harness, 2)));
                finalizers.Element = Finalizer(harness, 0);
                Assert.Equal("7", finalizers.LineNumber);
                Assert.Equal("The finalizer of Worker is empty.", finalizers.ViolationDescription.Trim());
            }
        }
    }
}
