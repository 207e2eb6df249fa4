using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Analysis;
using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.Core.Services;
using VisualStudio.StandIn;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The rule SDK's wizards (052): 8726 hands the selected project to the IDE's wizard launch with the add-rule .vsz of
    // its language, whose wizard (RuleClassWizard) asks for the rule (NewRuleWizard) and adds its class to the project;
    // the rules project wizard, which the IDE's New Project runs from a .vsz naming it, creates a rules project and goes
    // on to 8726. Their templates are the program's, copied into the user folder as the package does right behind
    // Initialize's licence check.
    public partial class PackageCommandTests
    {
        [Fact]
        public void AddRuleWizardAddsARuleClassThatBuildsAgainstTheSdk()
        {
            EnvDTE.Project project = dte.Solution.Projects.Item(1);
            ((StandInUIHierarchy)dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).Select(project);
            InUserFolder(() =>
            {
                InstallTemplates();
                Assert.Equal(new[] { "NewRuleWizard" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8726)), NewRule));
                AssertRuleBuilds(project, "namespace A");
            });
        }

        [Fact]
        public void RulesProjectWizardCreatesARulesProjectAndAddsItsFirstRule()
        {
            // The IDE's version as the package reads it from the stand-in shell (other tests set one of their own).
            TalreLio.Core.Constants.Version = string.Empty;
            InUserFolder(() =>
            {
                InstallTemplates();
                // New Project on the rules project's .vsz (its category the C# template): the IDE's context is the
                // wizard kind, the project's name and folder, the IDE's folder, not exclusive, the solution's name, not silent.
                string vsz = Path.Combine(folder, "CustomRules.vsz");
                File.WriteAllText(vsz, "VSWIZARD 7.0\r\nWizard=TalreLio.CodeItRight.RulesProjectWizard2005\r\nParam=\"CustomRules.csproj\"\r\n");
                object[] context = { "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", "MyRules", Path.Combine(folder, "MyRules"), FileUtilityService.InstalledAppPath, false, "S", false };
                var result = EnvDTE.wizardResult.wizardResultFailure;
                Assert.Equal(new[] { "NewRuleWizard" }, Answered(() => result = dte.LaunchWizard(vsz, ref context), NewRule));
                Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, result);
                EnvDTE.Project rules = dte.Solution.Projects.Item("MyRules");
                Assert.Equal(Path.Combine(folder, "MyRules", "MyRules.csproj"), rules.FullName);
                // The wizard names the assembly after the project; the rule takes the template's root namespace.
                Assert.Equal("MyRules", rules.Properties.Item("AssemblyName").Value);
                AssertRuleBuilds(rules, "namespace CustomRules");
            });
        }

        // The program's templates in the user folder (VsPackage.LoadVSTemplates, behind Initialize's licence check) and
        // the SDK beside the program, as its setup puts it there.
        private static void InstallTemplates()
        {
            typeof(VsPackage).GetMethod("LoadVSTemplates", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
        }

        // The user's answers on the wizard's first page (the class name is the new item's), then Next twice and Finish.
        private static void NewRule(Form form)
        {
            object page = Field(form, "_classInformationPage");
            ((FlatTextBox)Field(page, "RuleNameTextBox")).TextBox.Text = "No empty methods";
            ((FlatTextBox)Field(page, "TitleTextBox")).TextBox.Text = "Methods should not be empty";
            ((ComboBox)Field(page, "CategoryComboBox")).Text = "Custom";
            ((ComboBox)Field(page, "SeverityComboBox")).SelectedItem = "Warning";
            var wizard = (WizardWindow)form;
            wizard.ForceNextScreen();
            wizard.ForceNextScreen();
            wizard.FinishButtonVisible = true;
        }

        // The project holds Rule1.cs, the rule the wizard filled in, and with the project's references (the wizard added
        // the SDK's two assemblies from the program's folder; they forward to the shared library, where the SDK is built)
        // it compiles.
        private void AssertRuleBuilds(EnvDTE.Project project, string space)
        {
            string file = project.ProjectItems.Item("Rule1.cs").get_FileNames(1);
            string source = File.ReadAllText(file);
            Assert.Contains(space, source);
            Assert.Contains("public class Rule1 : RuleBase", source);
            Assert.Contains("Title = \"Methods should not be empty\";", source);
            Assert.Contains("Name = \"No empty methods\";", source);
            VSLangProj.Reference[] references = ((VSLangProj.VSProject)project.Object).References.Cast<VSLangProj.Reference>().ToArray();
            Assert.Equal(new[] { "TalreLio.CodeItRight.Sdk.Core", "TalreLio.CodeItRight.Sdk" }, references.Where(r => r.Path.Length > 0).Select(r => r.Name));
            string[] files = references.Select(r => r.Path.Length > 0 ? r.Path : r.Name + ".dll").Concat(new[] { typeof(VsPackage).Assembly.Location, "System.dll" }).Distinct().ToArray();
            var options = new System.CodeDom.Compiler.CompilerParameters(files, Path.Combine(folder, "Rules.dll"));
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(options, file);
            Assert.Empty(result.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning));
        }
    }
}
