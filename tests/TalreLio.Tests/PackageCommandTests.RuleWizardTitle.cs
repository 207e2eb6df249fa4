using System.Windows.Forms;
using Analysis;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Wizards;
using VisualStudio.StandIn;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // Add a rule class (8726): NewRuleWizard's first page checks the title the rule file will hold.
    public partial class PackageCommandTests
    {
        [Fact]
        public void AnInvalidTitleKeepsTheNewRuleWizardOnItsFirstPage()
        {
            // The user types a title with a quote (it would end the rule's string) in its box and clicks Next: the wizard
            // stays on its first page, the title marked invalid (the box validates as the focus leaves it); the user then
            // closes the wizard.
            ((StandInUIHierarchy)dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).Select(dte.Solution.Projects.Item(1));
            bool stayed = false;
            string error = null;
            InUserFolder(() =>
            {
                InstallTemplates();
                Assert.Equal(new[] { "NewRuleWizard" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8726)), form =>
                {
                    Control page = ClassInformation(form, "Bad\"title");
                    var title = (FlatTextBox)Field(page, "TitleTextBox");
                    title.TextBox.Focus();
                    ((WizardWindow)form).ForceNextScreen();
                    stayed = page.Visible;
                    error = ((ErrorProvider)Field(page, "errorProvider")).GetError(title);
                    form.Close();
                }));
            });
            Assert.True(stayed);
            Assert.Equal("Title is invalid.", error);
        }
    }
}
