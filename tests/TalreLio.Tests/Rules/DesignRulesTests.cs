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
                IRule storage = harness.Rule("DE00004");
                Assert.True(storage.Check(CodeElementInfoFactory.GetEnumInfo(Enum(harness, "Small", "System.Byte"))));
                Assert.False(storage.Check(CodeElementInfoFactory.GetEnumInfo(Enum(harness, "Plain", "System.Int32"))));

                storage.Element = CodeElementInfoFactory.GetEnumInfo(Enum(harness, "Small", "System.Byte"));
                Assert.Contains("Sample.Small", storage.ViolationDescription);
            }
        }
    }
}
