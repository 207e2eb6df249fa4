using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The XAML rules of TalreLio.CodeItRight.Rules.Xaml.dll on the files of a project.
    [Collection("ServiceManager")]
    public class XamlRulesTests
    {
        // The file as the parser left it: its compilation unit tells whether the XAML had errors.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo File(RuleHarness harness, string name, bool errors)
        {
            IProjectFile file = RuleHarness.File(name);
            var unit = new Mock<ICompilationUnit> { DefaultValue = DefaultValue.Mock };
            unit.SetupGet(u => u.ErrorsDuringCompile).Returns(errors);
            unit.SetupGet(u => u.ServerTags).Returns(new TagCollection());
            unit.SetupGet(u => u.XamlValidationMessage).Returns("Unexpected end of file.");
            harness.Parser.Setup(p => p.GetCompilationUnitFromProjectFileName("Sample", file.FullName)).Returns(unit.Object);
            return CodeElementInfoFactory.GetProjectFileInfo(file);
        }

        [Fact]
        public void AXamlFileThatDoesNotParseIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Xaml"))
            {
                foreach (string id in new[] { "XA00001", "XA00002", "XA00003", "XA00005" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                // The project service finds the file's project by its name.
                var projects = Mock.Get((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService)));
                projects.Setup(p => p.GetProjectByName("Sample")).Returns(RuleHarness.File("Broken.xaml").Project);

                IRule rule = harness.Rule("XA00003");
                Assert.True(rule.Check(File(harness, "Broken.xaml", true)));
                Assert.False(rule.Check(File(harness, "Window.xaml", false)));
                Assert.False(rule.Check(File(harness, "Broken.cs", true)));

                Assert.True(rule.Check(rule.Element = File(harness, "Broken.xaml", true)));
                Assert.Equal("The XAML in file 'Broken.xaml' is not well-formed: Unexpected end of file.", rule.ViolationDescription);
            }
        }
    }
}
