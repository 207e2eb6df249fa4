using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Globalization rules of TalreLio.CodeItRight.Rules.Globalization.dll on the statements of
    // a C# method.
    [Collection("ServiceManager")]
    public class GlobalizationRulesTests
    {
        // class Paths { public string Folder() { return "<text>"; } }: the statement on line 4
        // holds the method's only literal.
        private static IStatement Statement(RuleHarness harness, string text)
        {
            var paths = RuleHarness.Type<IClass>("Sample", "Paths");
            var method = RuleHarness.Member<IMethod>(paths.Object, "Folder", MemberModifiers.Public, 4);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            harness.Declare(paths, method.Object);
            var statement = new Mock<IStatement> { DefaultValue = DefaultValue.Mock };
            statement.SetupGet(s => s.Member).Returns(method.Object);
            statement.SetupGet(s => s.Parent).Returns((IStatement)null);
            statement.SetupGet(s => s.Region).Returns(Mock.Of<IRegion>(r => r.StartLine == 4 && r.EndLine == 4));
            var body = new Mock<IBlock> { DefaultValue = DefaultValue.Mock };
            body.SetupProperty(b => b.Statements, new StatementCollection());
            body.Object.Statements.Add(statement.Object);
            method.SetupGet(m => m.Block).Returns(body.Object);
            var expression = Mock.Of<IExpression>(e => e.ParentBlock == statement.Object && e.ParentMember == method.Object);
            var literals = new LiteralCollection();
            literals.Add(Mock.Of<ILiteral>(l => l.Value == text && l.Expression == expression));
            method.SetupGet(m => m.Literals).Returns(literals);
            return statement.Object;
        }

        [Fact]
        public void ASystemFolderNameInALiteralIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Globalization"))
            {
                foreach (string id in new[] { "GL00001", "GL00002", "GL00004", "GL00005", "GL00006", "GL00007" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                IRule rule = harness.Rule("GL00005");
                Assert.True(rule.Check(CodeElementInfoFactory.GetStatementElementInfo(Statement(harness, "Program Files"))));
                Assert.Equal("Member Folder hard-codes a locale-specific string.", rule.ViolationDescription.Trim());

                rule = harness.Rule("GL00005");
                Assert.False(rule.Check(CodeElementInfoFactory.GetStatementElementInfo(Statement(harness, "Reports"))));
            }
        }
    }
}
