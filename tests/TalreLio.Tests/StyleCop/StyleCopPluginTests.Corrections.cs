using System;
using System.Linq;
using Xunit;

namespace TalreLio.Tests.StyleCop
{
    public partial class StyleCopPluginTests
    {
        // SA1611 on a documented method: the settings template reads the comment the correction hands it, so the
        // summary and the returns stay and the missing param tags come in, each line indented as the method.
        [Fact]
        public void AnUndocumentedParameterKeepsTheSummaryAndReturnsAndAddsItsParamTags()
        {
            string[] lines = Correct("        /// <summary>Receives goods.</summary>\n        /// <returns>The new stock.</returns>\n        public int Receive(int quantity, string supplier) { return quantity; }", "Receive(", "SA1611");
            Assert.Equal(new[]
            {
                "        /// <summary>Receives goods.</summary>",
                "        /// <param name=\"quantity\">The quantity.</param>",
                "        /// <param name=\"supplier\">The supplier.</param>",
                "        /// <returns>The new stock.</returns>",
                "        public int Receive(int quantity, string supplier) { return quantity; }",
            }, lines.Skip(6).Take(5));
        }

        // SA1212 moves the get accessor above the set accessor; the property keeps its indentation.
        [Fact]
        public void TheGetAccessorMovedAboveTheSetKeepsThePropertyIndented()
        {
            string[] lines = Correct("        public int Stock\n        {\n            set { F = value; }\n            get { return F; }\n        }", "set", "SA1212");
            Assert.Equal(new[]
            {
                "        public int Stock",
                "        {",
                "            get { return F; }",
                "            set { F = value; }",
                "        }",
            }, lines.Skip(6).Take(5));
        }

        // SA1606 on a short field indented deeper than its text is long: the summary is written above the field.
        [Fact]
        public void AnEmptySummaryOfAShortFieldIsFilledAboveTheField()
        {
            string[] lines = Correct("        /// <summary>\n        /// </summary>\n        int H;", "int H;", "SA1606");
            Assert.Equal(new[] { "        /// <summary>The h</summary>", "        int H;" }, lines.Skip(6).Take(2));
        }

        // SA1404 on a SuppressMessage attribute written over two lines: the justification goes before the attribute's
        // end on its second line (the correction runs with a time limit, as it would go on reading a line forever).
        [Fact]
        public void AJustificationIsAddedAtTheEndOfASuppressionOverTwoLines()
        {
            var correction = System.Threading.Tasks.Task.Run(() => Correct("        [System.Diagnostics.CodeAnalysis.SuppressMessage(\"Microsoft.Design\",\n            \"CA1000:Rule\")]\n        public void N() { }", "SuppressMessage", "SA1404"));
            Assert.True(correction.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(new[]
            {
                "        [System.Diagnostics.CodeAnalysis.SuppressMessage(\"Microsoft.Design\",",
                "            \"CA1000:Rule\", Justification = \"<Describe the reason for the suppression here>\")]",
                "        public void N() { }",
            }, correction.Result.Skip(6).Take(3));
        }

        // SA1501 on an if statement with its block on one line: the statement goes on a line of its own and the closing
        // bracket below it.
        [Fact]
        public void AStatementOnTheLineOfItsBlockIsPutOnALineOfItsOwn()
        {
            string[] lines = Correct("        public void N(bool x)\n        {\n            if (x) { return; }\n        }", "{ return", "SA1501");
            Assert.Equal(new[] { "            if (x) {", "                return;", "            }", "        }" }, lines.Skip(8).Take(4).Select(l => l.TrimEnd()));
        }

        // SA1625 on a method whose parameters have the same text: the repeated text is written anew, the rest of the
        // documentation is kept.
        [Fact]
        public void ACopiedDocumentationKeepsItsTexts()
        {
            string[] lines = Correct("        /// <summary>Adds.</summary>\n        /// <param name=\"a\">The value.</param>\n        /// <param name=\"b\">The value.</param>\n        /// <remarks>Keep me.</remarks>\n        public int Add(int a, int b) { return a + b; }", "Add(", "SA1625");
            Assert.Equal(new[]
            {
                "        /// <summary>Adds.</summary>",
                "        /// <param name=\"a\">The value.</param>",
                "        /// <param name=\"b\">The b.</param>",
                "        /// <returns></returns>",
                "        /// <remarks>Keep me.</remarks>",
                "        public int Add(int a, int b) { return a + b; }",
            }, lines.Skip(6).Take(6));
        }
    }
}
