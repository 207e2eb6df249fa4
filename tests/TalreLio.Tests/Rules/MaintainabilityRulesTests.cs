using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Maintainability rules of TalreLio.CodeItRight.Rules.Maintainability.dll on a C# class and its method.
    [Collection("ServiceManager")]
    public class MaintainabilityRulesTests
    {
        // A method whose body the parser measured at <branches> decision points.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo Method(RuleHarness harness, string name, int branches)
        {
            var worker = RuleHarness.Type<IClass>("Sample", "Worker");
            var method = RuleHarness.Member<IMethod>(worker.Object, name, MemberModifiers.Public, 4);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            method.SetupGet(m => m.Block).Returns(Mock.Of<IBlock>(b => b.CalculateCC() == branches));
            harness.Declare(worker, method.Object);
            return CodeElementInfoFactory.GetMethodInfo(method.Object);
        }

        // A class <depth> levels below its root base type.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo Class(RuleHarness harness, string name, int depth)
        {
            var type = RuleHarness.Type<IClass>("Sample", name);
            type.Setup(t => t.CalculateDepthOfInheritance(true)).Returns(depth);
            harness.Parser.Setup(p => p.GetClass(It.IsAny<string>(), "Sample." + name, It.IsAny<bool>())).Returns(type.Object);
            return CodeElementInfoFactory.GetClassInfo(type.Object);
        }

        [Fact]
        public void ComplexMethodsAndDeepClassesAreReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Maintainability"))
            {
                IRule complexity = harness.Rule("MA00001");
                Assert.True(complexity.Check(Method(harness, "Dispatch", 25)));
                Assert.False(complexity.Check(Method(harness, "Run", 24)));
                complexity.Element = Method(harness, "Dispatch", 25);
                Assert.True(complexity.Check(complexity.Element));
                Assert.Contains("26", complexity.ViolationDescription);
                Assert.Equal("4", complexity.LineNumber);
                // The configured limit decides: 26 is allowed once the limit is 30.
                complexity.GetType().GetProperty("MaxCyclomaticComplexity").SetValue(complexity, 30);
                Assert.False(complexity.Check(Method(harness, "Dispatch", 25)));

                IRule inheritance = harness.Rule("MA00002");
                Assert.True(inheritance.Check(Class(harness, "Deep", 6)));
                Assert.False(inheritance.Check(Class(harness, "Shallow", 5)));
                inheritance.Element = Class(harness, "Deep", 6);
                Assert.True(inheritance.Check(inheritance.Element));
                Assert.Contains("Deep has a depth of inheritance of 6", inheritance.ViolationDescription);
            }
        }
    }
}
