using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Spelling rules of TalreLio.CodeItRight.Rules.Spelling.dll check names through the spell
    // engine with the en_US dictionary of the Dic folder beside the program.
    [Collection("ServiceManager")]
    public class SpellingRulesTests
    {
        [Fact]
        public void AMisspelledTypeNameIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Spelling"))
            {
                foreach (string id in new[] { "SP00001", "SP00002", "SP00003" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule rule = harness.Rule("SP00001");
                Assert.True(rule.Check(CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "OrderRecieve").Object)));
                Assert.False(rule.Check(CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "OrderReceive").Object)));
                rule.Element = CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "OrderRecieve").Object);
                Assert.Contains("Recieve", rule.ViolationDescription);

                // [ConfigurableProperty] MinWordLength: shorter words are not checked.
                rule = harness.Rule("SP00001");
                rule.GetType().GetProperty("MinWordLength").SetValue(rule, 8, null);
                Assert.False(rule.Check(CodeElementInfoFactory.GetClassInfo(RuleHarness.Type<IClass>("Sample", "OrderRecieve").Object)));
            }
        }

        [Fact]
        public void AMisspelledWordInACommentIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Spelling"))
            {
                IProjectFile file = RuleHarness.File("Orders.cs");
                IRule rule = harness.Rule("SP00002");
                Assert.True(rule.Check(CodeElementInfoFactory.GetCommentElementInfo(Moq.Mock.Of<IComment>(c => c.Text == "// Sends the recieved orders."), 0, file)));
                Assert.Equal("The comment contains the misspelled word \"recieved\".", rule.ViolationDescription.Trim());
                Assert.False(harness.Rule("SP00002").Check(CodeElementInfoFactory.GetCommentElementInfo(Moq.Mock.Of<IComment>(c => c.Text == "// Sends the received orders."), 0, file)));
            }
        }

        [Fact]
        public void AMisspelledWordInAnXmlCommentIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Spelling"))
            {
                IProjectFile file = RuleHarness.File("Orders.cs");
                IRule rule = harness.Rule("SP00003");
                Assert.True(rule.Check(CodeElementInfoFactory.GetXmlCommentElementInfo(Moq.Mock.Of<IComment>(c => c.Text == "/// <summary>Sends the recieved orders.</summary>"), 0, file)));
                Assert.Equal("recieved", ((TalreLio.CodeItRight.Sdk.Core.Reflection.IXmlCommentInfo)rule.Element).InvalidWord);
                Assert.False(harness.Rule("SP00003").Check(CodeElementInfoFactory.GetXmlCommentElementInfo(Moq.Mock.Of<IComment>(c => c.Text == "/// <summary>Sends the received orders.</summary>"), 0, file)));
            }
        }
    }
}
