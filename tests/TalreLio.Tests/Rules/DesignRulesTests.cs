using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Design rules of TalreLio.CodeItRight.Rules.Design.dll on the enums of a C# file.
    [Collection("ServiceManager")]
    public class DesignRulesTests
    {
        // enum <name> : <storage> { One }, as the parser gives it: each member has the
        // enum's storage type as its type.
        private static IEnum Enum(RuleHarness harness, string name, string storage)
        {
            var type = RuleHarness.Type<IEnum>("Sample", name);
            var member = RuleHarness.Member<IEnumMember>(type.Object, "One", MemberModifiers.Public, 2);
            member.SetupGet(m => m.ReturnType).Returns(RuleHarness.ReturnType(storage));
            var members = new EnumMemberCollection();
            members.Add(member.Object);
            type.SetupGet(t => t.Members).Returns(members);
            harness.Parser.Setup(p => p.GetEnum(It.IsAny<string>(), "Sample." + name, It.IsAny<bool>())).Returns(type.Object);
            return type.Object;
        }

        [Fact]
        public void AnEnumStoredInAnotherTypeThanInt32IsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Design"))
            {
                // MarkEnumsWithFlagsAttribute (DE00008) is internal: the engine does not load it.
                foreach (string id in new[] { "DE00001", "DE00002", "DE00003", "DE00004", "DE00005", "DE00006", "DE00007", "DE00009", "DE00010", "DE00011", "DE00012", "DE00013", "DE00014", "DE00015", "DE00016", "DE00017", "DE00018", "DE00019", "DE00020", "DE00021" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule storage = harness.Rule("DE00004");
                Assert.True(storage.Check(CodeElementInfoFactory.GetEnumInfo(Enum(harness, "Small", "System.Byte"))));
                Assert.False(storage.Check(CodeElementInfoFactory.GetEnumInfo(Enum(harness, "Plain", "System.Int32"))));

                storage.Element = CodeElementInfoFactory.GetEnumInfo(Enum(harness, "Small", "System.Byte"));
                Assert.Contains("Sample.Small", storage.ViolationDescription);
            }
        }

        // sealed class Final { <modifiers> void Reset() { } }
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo Sealed(RuleHarness harness, MemberModifiers modifiers)
        {
            var type = RuleHarness.Type<IClass>("Sample", "Final");
            type.SetupGet(t => t.Modifiers).Returns(MemberModifiers.Public | MemberModifiers.Sealed);
            var method = RuleHarness.Member<IMethod>(type.Object, "Reset", modifiers, 3);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            var members = new MemberCollection();
            members.Add(method.Object);
            type.SetupGet(t => t.InnerMembers).Returns(members);
            harness.Declare(type, method.Object);
            return CodeElementInfoFactory.GetClassInfo(type.Object);
        }

        [Fact]
        public void AProtectedMemberOfASealedTypeIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Design"))
            {
                Assert.True(harness.Rule("DE00002").Check(Sealed(harness, MemberModifiers.Protected)));
                Assert.False(harness.Rule("DE00002").Check(Sealed(harness, MemberModifiers.Public)));
            }
        }
    }
}
