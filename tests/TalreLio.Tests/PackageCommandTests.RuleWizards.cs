using System;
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

        [Theory]
        [InlineData("CSharpRulesProjectWizard.vsz", ".csproj", "Rule1.cs")]
        [InlineData("VBRulesProjectWizard.vsz", ".vbproj", "Rule1.vb")]
        public void RulesProjectWizardCreatesARulesProjectAndAddsItsFirstRule(string vsz, string extension, string rule)
        {
            // The IDE's version as the package reads it from the stand-in shell (other tests set one of their own).
            TalreLio.Core.Constants.Version = string.Empty;
            InUserFolder(() =>
            {
                InstallTemplates();
                // New Project on the program's .vsz of the language (its category that language's template): the IDE's
                // context is the wizard kind, the project's name and folder, the IDE's folder, not exclusive, the
                // solution's name, not silent.
                object[] context = { "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", "MyRules", Path.Combine(folder, "MyRules"), FileUtilityService.InstalledAppPath, false, "S", false };
                var result = EnvDTE.wizardResult.wizardResultFailure;
                Assert.Equal(new[] { "NewRuleWizard" }, Answered(() => result = dte.LaunchWizard(Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, "Templates", vsz), ref context), NewRule));
                Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, result);
                EnvDTE.Project rules = dte.Solution.Projects.Item("MyRules");
                Assert.Equal(Path.Combine(folder, "MyRules", "MyRules" + extension), rules.FullName);
                // The wizard names the assembly after the project; the rule takes the template's root namespace.
                Assert.Equal("MyRules", rules.Properties.Item("AssemblyName").Value);
                AssertRuleBuilds(rules, "namespace CustomRules", rule);
            });
        }

        // The program's templates in the user folder (VsPackage.LoadVSTemplates, behind Initialize's licence check) and
        // the SDK beside the program, as its setup puts it there.
        private static void InstallTemplates()
        {
            typeof(VsPackage).GetMethod("LoadVSTemplates", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
        }

        // The user's answers on the wizard's first page, then Next twice and Finish.
        private static void NewRule(Form form)
        {
            ClassInformation(form, "Methods should not be empty");
            var wizard = (WizardWindow)form;
            wizard.ForceNextScreen();
            wizard.ForceNextScreen();
            wizard.FinishButtonVisible = true;
        }

        // The user's answers on the wizard's first page, with the title given (the class name is the new item's); gives
        // the page.
        private static Control ClassInformation(Form form, string title)
        {
            var page = (Control)Field(form, "_classInformationPage");
            ((FlatTextBox)Field(page, "RuleNameTextBox")).TextBox.Text = "No empty methods";
            ((FlatTextBox)Field(page, "TitleTextBox")).TextBox.Text = title;
            ((ComboBox)Field(page, "CategoryComboBox")).Text = "Custom";
            ((ComboBox)Field(page, "SeverityComboBox")).SelectedItem = "Warning";
            return page;
        }

        // The project holds the rule the wizard filled in (Rule1.cs, or Rule1.vb in a VB project), and with the project's
        // references (the wizard added the SDK's two assemblies from the program's folder; they forward to the shared
        // library, where the SDK is built) it compiles.
        private void AssertRuleBuilds(EnvDTE.Project project, string space, string rule = "Rule1.cs")
        {
            string file = project.ProjectItems.Item(rule).get_FileNames(1);
            string source = File.ReadAllText(file);
            Assert.Contains(space, source, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("class Rule1", source, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("Title = \"Methods should not be empty\"", source);
            Assert.Contains("Name = \"No empty methods\"", source);
            VSLangProj.Reference[] references = ((VSLangProj.VSProject)project.Object).References.Cast<VSLangProj.Reference>().ToArray();
            Assert.Equal(new[] { "TalreLio.CodeItRight.Sdk.Core", "TalreLio.CodeItRight.Sdk" }, references.Where(r => r.Path.Length > 0).Select(r => r.Name));
            string[] files = references.Select(r => r.Path.Length > 0 ? r.Path : r.Name + ".dll").Concat(new[] { typeof(VsPackage).Assembly.Location, "System.dll" }).Distinct().ToArray();
            if (rule.EndsWith(".vb"))
            {
                // Mono has no VB compiler: Roslyn's, on the same references (those by name from the runtime's folder) and
                // the VB runtime, as the IDE's compiler adds it.
                var vb = Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilation.Create("Rules", new[] { Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(source) },
                    files.Concat(new[] { "mscorlib.dll", "Microsoft.VisualBasic.dll" }).Select(f => Microsoft.CodeAnalysis.MetadataReference.CreateFromFile(Path.IsPathRooted(f) ? f : Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), f))),
                    new Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary));
                Assert.Empty(vb.GetDiagnostics().Where(d => d.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error));
                return;
            }
            var options = new System.CodeDom.Compiler.CompilerParameters(files, Path.Combine(folder, "Rules.dll"));
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(options, file);
            Assert.Empty(result.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning));
        }
    }
}
