using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Analysis;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The package's screens, made through their openers on the sited package (the licence checks refuse, as everywhere here):
    // the forms read the library's assembly attributes (052's) and the form resources shipped for them.
    public partial class PackageCommandTests
    {
        private static T Field<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [Fact]
        public void AboutFormShowsTheProductNameAndItsRegisterButtonOpensTheRegistrationForm()
        {
            // Its licence check refuses (expired layout): Register is offered.
            using (var form = new TalreLio.CodeItRight.Gui.AboutForm())
            {
                Assert.Equal("Shared Code It Right Package (Analysis Module)", Field<Label>(form, "productNameLabel").Text);
                form.Show();
                Assert.Equal(new[] { "EnterRegistrationCodeForm" }, Answered(() => Field<Button>(form, "btnRegister").PerformClick()));
            }
        }

        [Fact]
        public void ShowDialogOpensTheRefactorDialog()
        {
            Assert.Equal(new[] { "RefactorDialog" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8754))));
        }

        [Fact]
        public void ReportErrorTellsTheUserWhenNoMailProgramStarts()
        {
            // The mailto link has no handler here (no xdg-open): the error box, titled with the product name, is shown.
            Assert.Equal(new[] { "MessageBoxForm" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8742))));
        }

        [Fact]
        public void AHandledErrorShowsTheErrorReportFormWhileTheUserWantsToSeeErrors()
        {
            // The other tests keep the user's choice not to see it (ShowExceptionToUI False); here the user wants to.
            var properties = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
            properties.SetProperty("ShowExceptionToUI", "True");
            try
            {
                var errors = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                Assert.Equal(new[] { "ErrorReportForm" }, Answered(() => errors.HandledExceptionHandler(new InvalidOperationException("shown"))));
            }
            finally
            {
                properties.SetProperty("ShowExceptionToUI", "False");
            }
        }

        [Fact]
        public void ValidatingABrokenTemplateShowsItsErrors()
        {
            // The transformation service as the template editor's type editor adds it; the template names an undeclared value.
            ServiceManager.Services.AddService(new TalreLio.CodeItRight.Sdk.T4.T4TransformationService());
            using (var form = new TalreLio.CodeItRight.Gui.T4DropDownEditorForm("<#= Undeclared #>", "default"))
            {
                form.Show();
                var editor = Field<TalreLio.CodeItRight.Gui.T4DropDownEditor>(form, "editor");
                Assert.Equal(new[] { "T4ErrorMessageBox" }, Answered(() => Field<Button>(editor, "validateBtn").PerformClick()));
            }
        }

        [Fact]
        public void VistaCompatibilityDialogShowsItsInformationImage()
        {
            // No code in the build opens it: made as its opener would make it.
            using (var dialog = new VistaCompatibilityDialog())
            {
                Assert.NotNull(Field<PictureBox>(dialog, "InfoPictureBox").Image);
            }
        }

        [Fact]
        public void Command8718OpensTheSearchFormOverTheWindow()
        {
            // Offered with one changed row selected (a correction picked): binds the search form to the grid's active column.
            File.WriteAllText(Path.Combine(folder, "A", "Bad.cs"), "namespace A\n{\n    public class Reader\n    {\n        [System.Runtime.InteropServices.DllImport(\"reader.dll\")]\n        public static extern int Read(int value);\n    }\n}\n");
            var grid = AnalyseInTheWindow();
            var row = grid.Rows.GetAllNonGroupByRows().First(r => ((TalreLio.CodeItRight.Sdk.Core.Rules.IRule)r.ListObject).ID == "IN00005");
            row.Cells["SelectedCorrectionIndex"].Value = 0;
            row.Selected = true;
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8718));
            var search = Application.OpenForms.OfType<SearchRowForm>().Single();
            search.Close();
        }
    }
}
