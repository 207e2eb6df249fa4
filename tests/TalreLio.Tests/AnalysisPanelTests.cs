using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraPivotGrid;
using Microsoft.Win32;
using Moq;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The analysis window's panels (052), driven under Xvfb with the services the package registers for them.
    [Collection("ServiceManager")]
    public class AnalysisPanelTests : IDisposable
    {
        private readonly string propertyFile = Path.GetTempFileName();

        public AnalysisPanelTests()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            ServiceManager.Services.AddService(new PropertyService(propertyFile));
            ServiceManager.Services.AddService((IService)Activator.CreateInstance(Type("Analysis.ThemeService"), true));
            ServiceManager.Services.InitializeServices();
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            File.Delete(propertyFile);
        }

        private static Type Type(string name)
        {
            return typeof(FlatTextBox).Assembly.GetType(name, true);
        }

        [Fact]
        public void StatisticsPivotCountsTheViolationsOfEachProjectSeverityAndCategory()
        {
            var rules = new DataTable();
            foreach (string column in new[] { "Project", "Category", "Severity", "ItemName", "ItemType", "Title", "File" })
            {
                rules.Columns.Add(column);
            }

            rules.Rows.Add("Core", "Design", "Error", "A", "Class", "t1", "a.cs");
            rules.Rows.Add("Core", "Design", "Error", "B", "Class", "t1", "b.cs");
            rules.Rows.Add("Core", "Naming", "Warning", "C", "Method", "t2", "b.cs");
            rules.Rows.Add("Web", "Design", "Error", "D", "Class", "t1", "c.cs");
            using (var pivot = (PivotGridControl)Activator.CreateInstance(Type("Analysis.ProjectStatisticsPanel"), Path.GetTempPath()))
            {
                pivot.DataSource = rules;
                // The default report, "Project Severity by Category": projects and severities down, categories across, each cell a count.
                pivot.GetType().GetMethod("RefreshGrid").Invoke(pivot, new object[] { false, false });
                PivotGridField project = pivot.Fields["projectField"], severity = pivot.Fields["severityField"], category = pivot.Fields["categoryField"];
                Assert.Equal("2 1 1", Count(pivot, project, "Core", severity, "Error", category, "Design") + " " + Count(pivot, project, "Core", severity, "Warning", category, "Naming") + " " + Count(pivot, project, "Web", severity, "Error", category, "Design"));
                Assert.Null(Count(pivot, project, "Web", severity, "Error", category, "Naming"));
            }
        }

        [Fact]
        public void MetricsPivotSumsTheMetricsItIsGivenPerMember()
        {
            // The member icons come from the package's resources; any blank image serves here.
            var resources = new Mock<IResourceService>();
            resources.Setup(r => r.GetBitmap(It.IsAny<string>(), It.IsAny<string>())).Returns(() => new Bitmap(16, 16));
            ServiceManager.Services.AddService(resources.As<IService>().Object);
            var metrics = new DataTable();
            foreach (string column in new[] { "Project", "Namespace", "Type", "Member" })
            {
                metrics.Columns.Add(column);
            }

            foreach (string column in new[] { "CyclomaticComplexity", "LinesOfCode", "StatementsCount", "LocalsCount" })
            {
                metrics.Columns.Add(column, typeof(int));
            }

            metrics.Rows.Add("Core", "Sample", "Widget", "Run", 4, 20, 12, 3);
            metrics.Rows.Add("Core", "Sample", "Widget", "Stop", 1, 5, 2, 0);
            metrics.Rows.Add("Core", "Sample", "Gadget", "Run", 2, 9, 6, 1);
            using (var pivot = (PivotGridControl)Activator.CreateInstance(Type("Analysis.MetricsReportGrid"), Path.GetTempPath()))
            {
                pivot.DataSource = metrics;
                // The default report, "Member Metrics": project, namespace, type and member down, the four metrics summed across.
                pivot.GetType().GetMethod("RefreshGrid").Invoke(pivot, new object[] { false, false });
                PivotGridField type = pivot.Fields["typeField"], member = pivot.Fields["memberField"];
                Assert.Equal("4 20 12 3", Metrics(pivot, type, "Widget", member, "Run"));
                Assert.Equal("2 9 6 1", Metrics(pivot, type, "Gadget", member, "Run"));
                Assert.Equal(4, pivot.Cells.RowCount);
            }
        }

        private static string Metrics(PivotGridControl pivot, PivotGridField typeField, string type, PivotGridField memberField, string member)
        {
            var values = new System.Collections.Generic.List<string>();
            for (int c = 0; c < pivot.Cells.ColumnCount; c++)
            {
                for (int r = 0; r < pivot.Cells.RowCount; r++)
                {
                    PivotCellEventArgs cell = pivot.Cells.GetCellInfo(c, r);
                    if (Equals(cell.GetFieldValue(typeField), type) && Equals(cell.GetFieldValue(memberField), member))
                    {
                        values.Add(Convert.ToString(cell.Value));
                    }
                }
            }

            return string.Join(" ", values);
        }

        private static string Count(PivotGridControl pivot, PivotGridField rowField, string row, PivotGridField subRowField, string subRow, PivotGridField columnField, string column)
        {
            for (int c = 0; c < pivot.Cells.ColumnCount; c++)
            {
                for (int r = 0; r < pivot.Cells.RowCount; r++)
                {
                    PivotCellEventArgs cell = pivot.Cells.GetCellInfo(c, r);
                    if (Equals(cell.GetFieldValue(rowField), row) && Equals(cell.GetFieldValue(subRowField), subRow) && Equals(cell.GetFieldValue(columnField), column))
                    {
                        return cell.Value == null ? null : Convert.ToString(cell.Value);
                    }
                }
            }

            throw new InvalidOperationException(row + "/" + subRow + "/" + column + " is not shown");
        }
    }
}
