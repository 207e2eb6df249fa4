using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The General rules of TalreLio.CodeItRight.Rules.General.dll on the files of a C# project.
    [Collection("ServiceManager")]
    public class GeneralRulesTests
    {
        [Fact]
        public void SourceFileNamesFollowTheConfiguredCase()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.General"))
            {
                foreach (string id in new[] { "GE00001", "GE00002", "GE00003", "GE00004", "GE00005", "GE00006", "GE00007", "GE00008", "GE00009", "GE00010", "GE00011" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                // [ConfigurableProperty] FileNameCase, set from the profile: Pascal, then camel case.
                IRule rule = harness.Rule("GE00008");
                var property = rule.GetType().GetProperty("FileNameCase");
                property.SetValue(rule, System.Enum.Parse(property.PropertyType, "Pascal"), null);
                Assert.True(rule.Check(CodeElementInfoFactory.GetProjectFileInfo(RuleHarness.File("myWidget.cs"))));
                Assert.False(rule.Check(CodeElementInfoFactory.GetProjectFileInfo(RuleHarness.File("MyWidget.cs"))));
                rule.Element = CodeElementInfoFactory.GetProjectFileInfo(RuleHarness.File("myWidget.cs"));
                Assert.Contains("pascal", rule.ViolationDescription);

                property.SetValue(rule, System.Enum.Parse(property.PropertyType, "Camel"), null);
                Assert.False(rule.Check(CodeElementInfoFactory.GetProjectFileInfo(RuleHarness.File("myWidget.cs"))));
                Assert.True(rule.Check(CodeElementInfoFactory.GetProjectFileInfo(RuleHarness.File("MyWidget.cs"))));
            }
        }

        [Fact]
        public void ACSharpProjectNeedsWarningLevel4()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.General"))
            {
                // The open solution's project, as the project service gives it to the info wrapper.
                int level = 3;
                var project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
                project.SetupGet(p => p.Name).Returns("Sample");
                project.SetupGet(p => p.Language).Returns(ProjectLanguage.CSharp);
                project.Setup(p => p.GetProperty("WarningLevel")).Returns(() => level);
                harness.Projects.SetupGet(p => p.CurrentOpenSolution).Returns(Mock.Of<ISolution>(s => s.GetProjectByProjectFileName(It.IsAny<string>()) == project.Object));

                IRule rule = harness.Rule("GE00010");
                Assert.True(rule.Check(CodeElementInfoFactory.GetProjectInfo(project.Object)));
                rule.Element = CodeElementInfoFactory.GetProjectInfo(project.Object);
                Assert.Equal("Project Sample has a warning level below 4.", rule.ViolationDescription.Trim());
                level = 4;
                Assert.False(harness.Rule("GE00010").Check(CodeElementInfoFactory.GetProjectInfo(project.Object)));
            }
        }
    }
}
