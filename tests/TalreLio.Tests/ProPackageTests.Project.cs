using System;
using System.Collections;
using System.IO;
using System.Linq;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Document Project (8247): behind the gate, the project's files (the stand-in lists Calc.cs, the SDK-style
        // project's one source) are documented with the status bar's progress, as the command's file loop does.
        [Fact]
        public void DocumentProjectWritesCommentsIntoTheProjectsFiles()
        {
            object selection, command = BehindGate(8247, 7, out selection);
            object monitor = ((IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService))).ProgressMonitor;
            foreach (object file in (IEnumerable)Call(command, null, "GetAllProjectFiles")) Call(command, null, "DocumentFile", file, monitor);
            AssertDocumented("namespace Demo", "public class Calc", "public int Total", "public int Add");
        }

        // Find missing documentation (8231) in its file scope: the members without comments fill the maintenance
        // window's list (the pane made as the IDE's FindToolWindow would; the framework's needs WPF, which Mono has not).
        [Fact]
        public void FindMissingDocumentationListsTheUndocumentedMembers()
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), File.ReadAllText(Path.Combine(dir, "Calc.cs")).Replace("        public int Total", "        /// <summary>By hand.</summary>\n        public int Total"));
            object selection, command = BehindGate(8231, 8, out selection);
            object panel = Collected(command, 1 | 2, "AddDocumentationItems");
            Assert.Equal(new[] { "Add", "Calc" }, ((UltraGrid)Field(panel, "secondaryGrid")).Rows.Cast<UltraGridRow>().Select(r => Name(r.ListObject)).OrderBy(n => n));
        }

        // Sync with member signature (8232): the stale <param> is found in the file scope and the window's Sync rewrites
        // the comment from the method rule's template (the shipped one writes each parameter's <param>). The item's position comes from the editor's WPF text view, which
        // Mono has not, so the test gives the item Add's line and column as the view would.
        [Fact]
        public void SyncWithMemberSignatureRewritesTheParameters()
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), File.ReadAllText(Path.Combine(dir, "Calc.cs")).Replace("        public int Add", "        /// <summary>Adds.</summary>\n        /// <param name=\"a\">The first.</param>\n        public int Add"));
            object selection, command = BehindGate(8232, 9, out selection);
            object panel = Collected(command, 4, "RemoveDocumentationItems");
            object item = ((UltraGrid)Field(panel, "tertiaryGrid")).Rows.Cast<UltraGridRow>().Single().ListObject;
            item.GetType().GetField("line", All).SetValue(item, 9);
            item.GetType().GetField("column", All).SetValue(item, 20);
            var items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(item.GetType()));
            items.Add(item);
            Call(panel, null, "SyncWithMemberSignature", items, null);
            Assert.Contains(AddComment, Saved());
            Assert.DoesNotContain("name=\"a\"", Saved());
        }

        // Add missing documentation for two members of the file at once (Calc and its Add below it): each comment lands
        // above its own member, though the first one written moves the lines below it. The items' positions come from the
        // editor's WPF text view, which Mono has not, so the test gives them the members' lines and columns.
        [Fact]
        public void AddMissingDocumentationDocumentsEachSelectedMember()
        {
            object selection, command = BehindGate(8231, 8, out selection);
            object panel = Collected(command, 1 | 2, "AddDocumentationItems");
            var items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(pro.GetType("TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem", true)));
            foreach (object item in ((UltraGrid)Field(panel, "secondaryGrid")).Rows.Cast<UltraGridRow>().Select(r => r.ListObject).OrderBy(Name))
            {
                item.GetType().GetField("line", All).SetValue(item, Name(item) == "Add" ? 7 : 3);
                item.GetType().GetField("column", All).SetValue(item, Name(item) == "Add" ? 20 : 18);
                items.Add(item);
            }
            Call(panel, null, "AddMissingDocs", items, null);
            AssertDocumented("public class Calc", "public int Add");
        }

        // The maintenance window's scope box names what the commands collect for each scope: the project (Paused) and
        // the open documents (Running).
        [Fact]
        public void MaintenanceWindowScopesNameTheCommandsCollections()
        {
            Load(7);
            object pane = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.DocumentationMaintenancePane", true), true);
            var box = (System.Windows.Forms.ComboBox)Field(Field(pane, "control"), "classComboEditor");
            Call(pane, null, "RunCommand", Enum.Parse(pro.GetType("Singletons.RunState", true), "Paused"));
            Assert.Equal("Current Project", box.SelectedItem);
            Call(pane, null, "RunCommand", Enum.Parse(pro.GetType("Singletons.RunState", true), "Running"));
            Assert.Equal("All Open Documents", box.SelectedItem);
        }

        // Find missing documentation over the solution (two files), cancelled while it scans the first file: no other file is
        // scanned after it; the next run scans them all again.
        [Fact]
        public void CancelledSolutionScanStopsAfterTheFileItIsIn()
        {
            File.WriteAllText(Path.Combine(dir, "Other.cs"), "namespace Demo\n{\n    public class Other\n    {\n        public int Count { get; set; }\n    }\n}\n");
            object selection, command = BehindGate(8231, 8, out selection);
            Call(command, null, "GetObjectUnderCursor", false, null);
            object service = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.DocumentationMaintenanceService", true));
            ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            object flags = Enum.ToObject(pro.GetType("DocumentationMaintenance.HolderFlags"), 1 | 2);
            bool cancel = true;
            var monitor = new Moq.Mock<IDoubleProgressMonitor>();
            monitor.Setup(m => m.Worked(Moq.It.IsAny<int>(), Moq.It.IsAny<int>())).Callback(() => { if (cancel) Call(service, null, "Cancel"); });
            Assert.Empty((IEnumerable)Call(service, null, "CollectFromSolution", solution, null, flags, monitor.Object));
            cancel = false;
            Assert.Equal(new[] { "Add", "Calc", "Count", "Other", "Total" }, ((IEnumerable)Call(service, null, "CollectFromSolution", solution, null, flags, monitor.Object)).Cast<object>().Select(Name).OrderBy(n => n));
        }

        // The command's collection in its file scope (the window's default), handed to the maintenance pane as the command does.
        private object Collected(object command, int flags, string show)
        {
            Call(command, null, "GetObjectUnderCursor", false, null);
            object file = pro.GetType("DocumentationMaintenance.ActiveCodeDocument").GetField("CurrentProjectFile", All).GetValue(null);
            object service = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.DocumentationMaintenanceService", true));
            var items = (IEnumerable)Call(service, null, "CollectFromFile", file, null, Enum.ToObject(pro.GetType("DocumentationMaintenance.HolderFlags"), flags), null);
            var list = (IList)Activator.CreateInstance(typeof(System.ComponentModel.BindingList<>).MakeGenericType(pro.GetType("TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem", true)));
            foreach (object item in items) list.Add(item);
            object pane = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.DocumentationMaintenancePane", true), true);
            Call(pane, null, show, file, list);
            return Field(pane, "control");
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, All).GetValue(target);
        }

        private static string Name(object item)
        {
            return (string)item.GetType().GetProperty("Name").GetValue(item);
        }
    }
}
