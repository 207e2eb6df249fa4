using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Interoperability rules of TalreLio.CodeItRight.Rules.Interoperability.dll on a C# class.
    [Collection("ServiceManager")]
    public class InteroperabilityRulesTests
    {
        private static readonly IProject Project = RuleHarness.File("Native.cs").Project;

        // static extern void <name>(); in the public class Sample.Native, at line 5.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo PInvoke(RuleHarness harness, string name, MemberModifiers modifiers)
        {
            var native = RuleHarness.Type<IClass>("Sample", "Native");
            native.SetupGet(t => t.Project).Returns(Project);
            var method = RuleHarness.Member<IMethod>(native.Object, name, modifiers | MemberModifiers.Static | MemberModifiers.Extern, 5);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            method.SetupGet(m => m.ReturnType).Returns(RuleHarness.ReturnType("System.Void"));
            harness.Declare(native, method.Object);
            return CodeElementInfoFactory.GetMethodInfo(method.Object);
        }

        [Fact]
        public void AVisiblePInvokeIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Interoperability"))
            {
                foreach (string id in new[] { "IN00001", "IN00002", "IN00003", "IN00004", "IN00005" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                // The open solution holds the C# project the type is declared in.
                var projects = Mock.Get((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService)));
                projects.SetupGet(p => p.CurrentOpenSolution).Returns(Mock.Of<ISolution>(s => s.GetProjectByProjectName("Sample") == Project));

                IRule rule = harness.Rule("IN00005");
                Assert.True(rule.Check(PInvoke(harness, "Beep", MemberModifiers.Public)));
                Assert.False(rule.Check(PInvoke(harness, "Beep", MemberModifiers.Private)));

                rule.Element = PInvoke(harness, "Beep", MemberModifiers.Public);
                Assert.Equal("5", rule.LineNumber);
                Assert.Contains("Beep", rule.ViolationDescription);
            }
        }
    }
}
