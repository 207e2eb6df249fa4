using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Analysis;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    public partial class PackageCommandTests
    {
        [Fact]
        public void CorrectAllCorrectsTheWindowsViolationsAndReportsEach()
        {
            // Correct All (8738) is offered where the user allows batch corrections and the window is on screen (the IDE
            // shows its frame; the command's buttons sit in the grid's group-by box). It corrects every correctable row with
            // its selected correction, listing each in the correction report while it runs (the command's disposal at the
            // end of the run closes the report). The first, GE00007, renames the file to its type's name (the elements of
            // the others then changed: skipped), and its row's update asks whether to analyse again (answered no).
            string file = Path.Combine(folder, "A", "Bad.cs");
            ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).SetProperty("AllowBatchCorrectionAction", "True");
            Form window = AnalyseInTheWindow().FindForm();
            window.Show();
            var reports = new List<CorrectionReportForm>();
            // The question comes while the report is open.
            Assert.Equal(new[] { "MessageBoxForm" }, Answered(() => Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8738)), question => reports.AddRange(Application.OpenForms.OfType<CorrectionReportForm>())));
            window.Hide();
            var items = ((System.Collections.IEnumerable)Field<ReportGrid>(reports.Single(), "ReportDataGrid").DataSource).Cast<ReportItem>();
            Assert.Contains(items, item => item.Rule != null && item.Rule.ID == "GE00007" && item.Status == "Success");
            Assert.False(File.Exists(file));
            Assert.Contains("public class Reader", File.ReadAllText(Path.Combine(folder, "A", "Reader.cs")));
        }
    }
}
