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
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo Method(RuleHarness harness, string name, MemberModifiers modifiers)
        {
            var worker = RuleHarness.Type<IClass>("Sample", "Worker");
            var method = RuleHarness.Member<IMethod>(worker.Object, name, modifiers, 4);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            harness.Declare(worker, method.Object);
            return CodeElementInfoFactory.GetMethodInfo(method.Object);
        }

        [Fact]
        public void AnAsyncMethodNeedsTheAsyncSuffix()
        {
            TalreLio.Core.Constants.Version = "15.0";
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Async"))
            {
                IRule suffix = harness.Rule("AS00002");
                Assert.True(suffix.Check(Method(harness, "Run", MemberModifiers.Public | MemberModifiers.Async)));
                Assert.False(suffix.Check(Method(harness, "RunAsync", MemberModifiers.Public | MemberModifiers.Async)));
                Assert.False(suffix.Check(Method(harness, "Run", MemberModifiers.Public)));

                suffix.Element = Method(harness, "Run", MemberModifiers.Public | MemberModifiers.Async);
                Assert.Equal("4", suffix.LineNumber);
                Assert.Contains("Run", suffix.ViolationDescription);
            }
        }
    }
}
