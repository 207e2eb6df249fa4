using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Security rules of TalreLio.CodeItRight.Rules.Security.dll on the fields of a C# class.
    [Collection("ServiceManager")]
    public class SecurityRulesTests
    {
        // <modifiers> int[] <name>; in class Sample.Holder, at line 3.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo ArrayField(RuleHarness harness, string name, MemberModifiers modifiers)
        {
            var holder = RuleHarness.Type<IClass>("Sample", "Holder");
            var field = RuleHarness.Member<IField>(holder.Object, name, modifiers, 3);
            var type = Moq.Mock.Get(RuleHarness.ReturnType("System.Int32"));
            type.Setup(t => t.GetArrayDimensions()).Returns(new[] { 1 });
            field.SetupGet(f => f.ReturnType).Returns(type.Object);
            harness.Declare(holder, field.Object);
            return CodeElementInfoFactory.GetFieldInfo(field.Object);
        }

        [Fact]
        public void AVisibleReadOnlyArrayFieldIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Security"))
            {
                // SE00020 (AptcaMethodsShouldOnlyCallAptcaMethods) is not in the build (see the part's excluded list).
                foreach (string id in new[] { "SE00001", "SE00002", "SE00003", "SE00004", "SE00005", "SE00006", "SE00007", "SE00008", "SE00012", "SE00013", "SE00014", "SE00015", "SE00016", "SE00017", "SE00018", "SE00019", "SE00021" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule rule = harness.Rule("SE00019");
                const MemberModifiers ReadOnly = MemberModifiers.Public | MemberModifiers.ReadOnly;
                Assert.True(rule.Check(ArrayField(harness, "Values", ReadOnly)));
                Assert.False(rule.Check(ArrayField(harness, "Shared", ReadOnly | MemberModifiers.Static)));
                Assert.False(rule.Check(ArrayField(harness, "Open", MemberModifiers.Public)));

                rule.Element = ArrayField(harness, "Values", ReadOnly);
                Assert.Equal("3", rule.LineNumber);
                Assert.Contains("Values", rule.ViolationDescription);
            }
        }
    }
}
