using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Naming rules of TalreLio.CodeItRight.Rules.Naming.dll on the classes of a C# file.
    [Collection("ServiceManager")]
    public class NamingRulesTests
    {
        [Fact]
        public void NamesWithTheConfiguredCharacterAreReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Naming"))
            {
                // TypeNamesShouldNotMatchNamespaces (NA00013) is left out of the build.
                foreach (string id in new[] { "NA00001", "NA00002", "NA00003", "NA00004", "NA00005", "NA00006", "NA00007", "NA00008", "NA00009", "NA00010", "NA00025", "NA00026" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule chars = harness.Rule("NA00008");
                chars.GetType().GetProperty("ForbiddenChar").SetValue(chars, '_');
                Assert.True(chars.Check(CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "Order_Line").Object)));
                Assert.False(chars.Check(CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "OrderLine").Object)));
                chars.Element = CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "Order_Line").Object);
                Assert.Contains("Order_Line contains the character _", chars.ViolationDescription);
            }
        }
    }
}
