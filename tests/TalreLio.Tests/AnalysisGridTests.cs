using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;
using Xunit;

namespace TalreLio.Tests
{
    // The analysis window's violation grids, filled through ViolationViewGridService as the engine hands it the violations (under Xvfb).
    [Collection("ServiceManager")]
    public class AnalysisGridTests : IDisposable
    {
        private static readonly Assembly Library = typeof(ServiceManager).Assembly;
        private readonly Form form = new Form();
        private readonly string propertyFile = System.IO.Path.GetTempFileName();
        private readonly object service;

        public AnalysisGridTests()
        {
            // The services the analysis window finds registered when it opens.
            ServiceManager.Services.AddService(new PropertyService(propertyFile));
            ServiceManager.Services.AddService(new HandledExceptionService());
            ServiceManager.Services.AddService(new UserInterfaceInvokerService());
            foreach (string name in new[] { "ThemeService", "PageCacheLoader", "CommandRegistryService", "ViolationViewGridService" })
            {
                ServiceManager.Services.AddService((IService)Make(name));
            }
            ServiceManager.Services.InitializeServices();
            // The analysis service the rows ask whether the solution is empty (not started: no analysis runs here).
            ServiceManager.Services.AddService((IService)Activator.CreateInstance(Library.GetType("Analysis.AnalyzeService", true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null));
            service = ServiceManager.Services.GetService(Library.GetType("Analysis.ViolationViewGridService", true));
        }

        public void Dispose()
        {
            form.Dispose();
            ServiceManager.Services.UnloadAllServices();
            System.IO.File.Delete(propertyFile);
        }

        private static object Make(string type)
        {
            return Activator.CreateInstance(Library.GetType("Analysis." + type, true), true);
        }

        private static void Call(object target, string method, object argument)
        {
            target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == method && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument))
                .Invoke(target, new[] { argument });
        }

        private UltraGrid Attach(string type, string attach)
        {
            var grid = (UltraGrid)Make(type);
            // Its HyperLabels draw through gdi32, which Mono lacks: they draw with GDI+ here.
            foreach (FieldInfo field in grid.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(HyperLabel)))
            {
                ((HyperLabel)field.GetValue(grid)).UseGdiPlus = true;
            }
            // In the window a grid sits three controls below the panel of the analysis window (tab page, tabs, panel).
            var page = new Panel();
            var tabs = new Panel();
            tabs.Controls.Add(page);
            form.Controls.Add(tabs);
            page.Controls.Add(grid);
            Assert.NotEqual(IntPtr.Zero, grid.Handle);
            Call(service, attach, grid);
            return grid;
        }

        private static string[] Listed(UltraGrid grid)
        {
            return grid.Rows.GetAllNonGroupByRows().Select(row => ((IRule)row.ListObject).ID).OrderBy(id => id).ToArray();
        }

        private static RulesCollection Violations(params string[] ids)
        {
            var rules = new RulesCollection();
            foreach (string id in ids)
            {
                rules.Add(new RulesReportTests.Violation { ID = id, Title = "Rule " + id, Category = "Design", Severity = SeverityLevel.Error, Project = "App", File = id + ".cs", LineNumber = "3" });
            }
            return rules;
        }

        [Fact]
        public void TheViolationsGridListsTheViolationsItIsGiven()
        {
            UltraGrid grid = Attach("AnalysisGridPanel", "SolutionView");
            Call(service, "SetRules", Violations("CR0002", "CR0001", "CR0003"));
            Assert.Equal(new[] { "CR0001", "CR0002", "CR0003" }, Listed(grid));
        }

        // Copying the selected rows gives each row one tab-ended field per copied column, also for cells holding no text.
        [Fact]
        public void CopiedRowsKeepEachCellInItsColumn()
        {
            UltraGrid grid = Attach("AnalysisGridPanel", "SolutionView");
            Call(service, "SetRules", Violations("CR0001", "CR0002"));
            // The grid's own selection handler shows the rule in the analysis window's panel, which is not built here.
            grid.AfterSelectChange -= (AfterSelectChangeEventHandler)Delegate.CreateDelegate(typeof(AfterSelectChangeEventHandler), grid, "OnAfterSelectChange");
            foreach (UltraGridRow row in grid.Rows.GetAllNonGroupByRows())
            {
                row.Selected = true;
            }
            string text = (string)grid.GetType().GetMethod("BuildCorrectionText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, null);
            int columns = grid.DisplayLayout.Bands[0].Columns.Cast<UltraGridColumn>().Count(c => !c.Hidden && c.Key != "CorrectButton");
            string[] lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.All(lines, line => Assert.Equal(columns, line.Split('\t').Length - 1));
        }

        // With the violations grouped by file alone, choosing the file of the first group activates that group.
        [Fact]
        public void ChoosingAFileActivatesItsGroupAlsoWhenItIsTheFirstRow()
        {
            UltraGrid grid = Attach("AnalysisGridPanel", "SolutionView");
            Call(service, "SetRules", Violations("CR0001", "CR0002"));
            grid.DisplayLayout.Bands[0].SortedColumns.Clear();
            grid.DisplayLayout.Bands[0].SortedColumns.Add("File", false, true);
            grid.ActiveRow = grid.Rows[1];
            Call(service, "SetSolutionFilter", "CR0001.cs");
            Assert.Same(grid.Rows[0], grid.ActiveRow);
        }

        // Searching down from the first violation of the ungrouped list finds the one listed below it.
        [Fact]
        public void SearchingDownFindsTheViolationBelow()
        {
            UltraGrid grid = Attach("AnalysisGridPanel", "SolutionView");
            Call(service, "SetRules", Violations("CR0001", "CR0002"));
            grid.DisplayLayout.Bands[0].SortedColumns.Clear();
            grid.AfterSelectChange -= (AfterSelectChangeEventHandler)Delegate.CreateDelegate(typeof(AfterSelectChangeEventHandler), grid, "OnAfterSelectChange");
            UltraGridRow[] rows = grid.Rows.GetAllNonGroupByRows();
            grid.ActiveRow = rows[0];
            object options = grid.GetType().GetMethod("GetRowLayout").Invoke(grid, null);
            options.GetType().GetProperty("FindText").SetValue(options, ((IRule)rows[1].ListObject).ID);
            grid.GetType().GetMethod("FindViolation", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, null);
            Assert.Same(rows[1], grid.ActiveRow);
        }
    }
}
