using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Async rules of TalreLio.CodeItRight.Rules.Async.dll on the methods of a C# class.
    [Collection("ServiceManager")]
    public class AsyncRulesTests
    {
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo Method(RuleHarness harness, string name, MemberModifiers modifiers, string returns = "System.Threading.Tasks.Task", ParameterModifier parameter = ParameterModifier.None)
        {
            var worker = RuleHarness.Type<IClass>("Sample", "Worker");
            var method = RuleHarness.Member<IMethod>(worker.Object, name, modifiers, 4);
            var parameters = new ParameterCollection();
            if (parameter != ParameterModifier.None)
            {
                parameters.Add(Moq.Mock.Of<IParameter>(p => p.Name == "count" && p.Modifier == parameter && p.ReturnType == RuleHarness.ReturnType("System.Int32")));
            }
            method.SetupGet(m => m.Parameters).Returns(parameters);
            method.SetupGet(m => m.ReturnType).Returns(RuleHarness.ReturnType(returns));
            harness.Declare(worker, method.Object);
            return CodeElementInfoFactory.GetMethodInfo(method.Object);
        }

        [Fact]
        public void AsyncMethodsAreCheckedForTheirNameAndReturnType()
        {
            // The host sets the version it runs in; the async rules report from 11.0 on.
            TalreLio.Core.Constants.Version = "15.0";
            const MemberModifiers Async = MemberModifiers.Public | MemberModifiers.Async;
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Async"))
            {
                foreach (string id in new[] { "AS00001", "AS00002", "AS00003", "AS00004", "AS00005", "AS00006", "AS00007", "AS00008", "AS00009", "AS00010", "AS00011", "AS00012" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule suffix = harness.Rule("AS00002");
                Assert.True(suffix.Check(Method(harness, "Run", Async)));
                Assert.False(suffix.Check(Method(harness, "RunAsync", Async)));
                Assert.False(suffix.Check(Method(harness, "Run", MemberModifiers.Public)));
                suffix.Element = Method(harness, "Run", Async);
                Assert.Equal("4", suffix.LineNumber);
                Assert.Contains("Run", suffix.ViolationDescription);

                IRule returnsTask = harness.Rule("AS00003");
                Assert.True(returnsTask.Check(Method(harness, "FireAsync", Async, "System.Void")));
                Assert.False(returnsTask.Check(Method(harness, "RunAsync", Async)));

                IRule outRef = harness.Rule("AS00004");
                Assert.True(outRef.Check(Method(harness, "CountAsync", Async, parameter: ParameterModifier.Out)));
                Assert.False(outRef.Check(Method(harness, "CountAsync", Async, parameter: ParameterModifier.In)));
            }
        }
    }
}
