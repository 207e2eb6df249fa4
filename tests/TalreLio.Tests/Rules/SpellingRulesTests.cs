using System.Linq;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Spelling rules of TalreLio.CodeItRight.Rules.Spelling.dll check the names and comments of a
    // parsed file through the spell engine with the en_US dictionary of the Dic folder beside the program.
    [Collection("ServiceManager")]
    public class SpellingRulesTests
    {
        private const string Names = "namespace Sample\n{\n    public class OrderRecieve { }\n    public class OrderReceive { }\n}\n";
        private const string Comments = "namespace Sample\n{\n    // Sends the recieved orders.\n    public class Widget { }\n    // Sends the received orders.\n    public class Gadget { }\n}\n";

        // Rule, settings, source, what is reported: each source holds a misspelled and a well spelled case.
        private static readonly string[][] Cases =
        {
            new[] { "SP00001", "Scopes=All", Names, "SP00001 OrderRecieve 3" },
            // [ConfigurableProperty] MinWordLength: shorter words are not checked.
            new[] { "SP00001", "Scopes=All MinWordLength=8", Names, "" },
            new[] { "SP00002", "", Comments, "SP00002 recieved 3" },
            new[] { "SP00003", "", Comments.Replace("//", "/// <summary>").Replace(".\n", ".</summary>\n"), "SP00003 recieved 3" },
        };

        [Fact]
        public void EachRuleReportsTheMisspelledCaseOnly()
        {
            foreach (string[] c in Cases)
            {
                var found = RuleHarness.Run("TalreLio.CodeItRight.Rules.Spelling", c[0], c[1], "Orders.cs", c[2]);
                Assert.Equal(c[0] + " " + c[1] + ": " + c[3], c[0] + " " + c[1] + ": " + string.Join(", ", found));
            }
            Assert.Equal("The comment contains the misspelled word \"recieved\".", RuleHarness.Run("TalreLio.CodeItRight.Rules.Spelling", "SP00002", "", "Orders.cs", Comments).Single().Description.Trim());
        }
    }
}
