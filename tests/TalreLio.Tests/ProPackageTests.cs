using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using VisualStudio.StandIn;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    // The Pro documentation package (026, out/DocumentationMaintenance.dll) in the Visual Studio stand-in, created by path
    // (its VsPackage has the full name of the free edition's, which this project references), its commands run by their IDs.
    // Its singletons stay in the process after a test (the IDE has one package a process), so it runs after every other class.
    [Collection("ProPackage")]
    public partial class ProPackageTests : IDisposable
    {
        private static readonly Guid Group = new Guid("5aa8a2fd-a6ca-43ff-ab7b-79c4e55bcb68");
        private readonly string dir = Path.Combine(Path.GetTempPath(), "propkg" + Guid.NewGuid().ToString("N"));

        public ProPackageTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Demo.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
            File.WriteAllText(Path.Combine(dir, "Demo.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{9A19103F-16F7-4668-BE54-9A1E7A4F7556}\") = \"Demo\", \"Demo.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\nEndProject\nGlobal\nEndGlobal\n");
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), "namespace Demo\n{\n    public class Calc\n    {\n        public int Total { get; set; }\n\n        public int Add(int first, int second)\n        {\n            return first + second;\n        }\n    }\n}\n");
        }

        public void Dispose()
        {
            // The IDE closes the package at its end: its Dispose unloads the services and stops the configuration file's watch.
            ((IVsPackage)package)?.Close();
            Directory.Delete(dir, true);
        }

        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private Assembly pro;
        private StandInDte dte;
        private object package;

        // Creates the package as the host does, opens the solution (the IDE then reports its background load done), lets the
        // package's solution listener build the code model on the UI thread, then opens Calc.cs with the caret at the line.
        // The rules keep their default templates (TalreLio.dll's resources TalreLio.GhostDoc.T4.*.tt).
        private object Load(int line)
        {
            dte = new StandInDte();
            // The user's choice not to see the error report dialog, where the package's settings service reads it first (the
            // registry): what the stand-in lacks while the package loads (e.g. the shell's broadcast messages) is logged.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            TalreLio.Core.Utils.RegistryAccess.SetStringRegistryValue("ShowExceptionToUI", "False");
            package = VisualStudioHost.CreatePackage(RemoteLoaderTests.Out("DocumentationMaintenance.dll"), "TalreLio.GhostDoc.VsPackage", dte, new StandInShell());
            pro = package.GetType().Assembly;
            dte.Solution.Open(Path.Combine(dir, "Demo.sln"));
            ((StandInVsSolution)((System.IServiceProvider)package).GetService(typeof(SVsSolution))).RaiseAfterOpenSolution();
            object listener = Call(null, "SolutionEventListener", "GetInstance");
            PackageCommandTests.Until(() => !(bool)Call(listener, "SolutionEventListener", "IsLoadPending"), "the solution's load did not end");
            VisualStudioHost.OpenAt(dte, Path.Combine(dir, "Calc.cs") + ":" + line + ":20");
            // The package watches the user's configuration file, which other tests write: a reload of a half-written file
            // shows a message box from the watcher's thread (as DocPackageTests says), so the watch is turned off.
            object file = package.GetType().GetProperty("RuleConfigurationFile").GetValue(package);
            file.GetType().GetProperty("AutomaticRefreshEnabled").SetValue(file, false);
            // The rules as shipped (Configuration.gdc beside the package), whatever the user's file holds from other tests.
            ((RuleConfiguration)file.GetType().GetProperty("Configuration").GetValue(file)).Load(RemoteLoaderTests.Out(RuleConfigurationFile.RuleConfigurationFileName));
            return package;
        }

        // Calls the method of that name (on the object's type and its bases, or static on the named type of the package).
        private object Call(object target, string type, string name, params object[] arguments)
        {
            for (Type t = target?.GetType() ?? pro.GetType("DocumentationMaintenance." + type, true); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(All).FirstOrDefault(m => m.Name == name && m.DeclaringType == t && m.GetParameters().Length == arguments.Length);
                if (method != null) return method.Invoke(target, arguments);
            }
            throw new MissingMethodException(type, name);
        }

        private string Saved()
        {
            ((StandInDocuments)dte.Documents).SaveAll();
            return File.ReadAllText(Path.Combine(dir, "Calc.cs"));
        }

        // The package's command object of the ID, as its Exec finds it.
        private object Command(uint id)
        {
            Type registry = pro.GetType("DocumentationMaintenance.RuleService", true);
            return registry.GetMethod("FindItem").Invoke(ServiceManager.Services.GetService(registry), new object[] { id });
        }

        // Behind the command's licence gate (LookupTables.IsReady): the package is loaded, and the command takes the
        // mscorlib references and the selection in the active window, as it does after the gate.
        private object BehindGate(uint id, int line, out object selection)
        {
            Load(line);
            object command = Command(id);
            Call(command, null, "LoadMscorlibReferences");
            selection = Call(null, "CodeDomHelper", "GetCurrentTextSelection");
            return command;
        }

        private object UnderCursor()
        {
            return pro.GetType("DocumentationMaintenance.ActiveCodeDocument").GetField("ObjectUnderCursor", All).GetValue(null);
        }

        // What the shipped method template writes for Calc.Add (the other rules' templates write their summary line alone).
        private const string AddComment = "        /// <summary>The Add method.</summary>\n        /// <param name=\"first\">The first.</param>\n        /// <param name=\"second\">The second.</param>\n        /// <returns>The result of Add.</returns>\n        public int Add";

        // Each declaration has the default template's comment above it: "The <name> <kind>." as its summary, then its
        // <param>/<returns> lines where the element has them.
        private void AssertDocumented(params string[] declarations)
        {
            string[] lines = Saved().Split('\n');
            foreach (string declaration in declarations)
            {
                int at = Array.FindIndex(lines, l => l.Contains(declaration));
                while (lines[at - 1].Trim().StartsWith("/// <param") || lines[at - 1].Trim().StartsWith("/// <returns")) at--;
                string name = Regex.Match(declaration, @"(\w+)\s*(\(|$)").Groups[1].Value;
                Assert.Matches("^/// <summary>The " + name + @" \w+\.</summary>$", lines[at - 1].Trim());
            }
        }

        // Document File (8201): with the member under the caret taken, the parser path documents every member of the file.
        [Fact]
        public void DocumentFileWritesCommentsIntoTheFile()
        {
            object selection, command = BehindGate(8201, 7, out selection);
            Assert.True((bool)Call(command, null, "GetObjectUnderCursor", false, null));
            Call(command, null, "ExecuteWithoutCodeDOM", selection, UnderCursor(), CodeLanguage.CSharp);
            AssertDocumented("public class Calc", "public int Total", "public int Add");
            Assert.Contains(AddComment, Saved());
        }

        // Document Type (8208) with the caret in a method: the method's type and its members get comments.
        [Fact]
        public void DocumentTypeWritesCommentsForTheTypeAndItsMembers()
        {
            object selection, command = BehindGate(8208, 7, out selection);
            Assert.True((bool)Call(command, null, "TryGetSelection", dte, selection, CodeLanguage.CSharp, null, null, false));
            Call(command, null, "DocumentModelObject", selection, UnderCursor(), CodeLanguage.CSharp);
            AssertDocumented("public class Calc", "public int Total", "public int Add");
        }
    
        // The editor's colours as the IDE's Fonts and Colors give them (OLE colours, red in the low byte): plain text on the
        // dark theme's background (63, 63, 70) makes the package report the dark theme, and the colour it reads is opaque.
        [Fact]
        public void DarkEditorBackgroundIsReportedAsTheDarkTheme()
        {
            Load(7);
            var items = (EnvDTE.FontsAndColorsItems)dte.get_Properties("FontsAndColors", "TextEditor").Item("FontsAndColorsItems").Value;
            items.Item("Plain Text").Background = 0x463F3F;
            object theme = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.ThemeService", true));
            Assert.Equal("Dark", theme.GetType().GetProperty("LightOrDarkTheme").GetValue(theme));
            Assert.Equal(System.Drawing.Color.FromArgb(63, 63, 70).ToArgb(), ((System.Drawing.Color)Call(theme, null, "GetPlainTextBackColor")).ToArgb());
        }

        // File header (8246): the file rule's template is written at the top of the file, above the namespace; on a file that
        // has a header of two comment lines, the rule's text takes the old header's place whole (the user's choice not to be
        // asked first).
        [Theory]
        [InlineData("", 7)]
        [InlineData("// Old header line one.\n// Old header line two.\n", 9)]
        public void FileHeaderWritesTheFileRulesTextAtTheTop(string oldHeader, int line)
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), oldHeader + File.ReadAllText(Path.Combine(dir, "Calc.cs")));
            object selection, command = BehindGate(8246, line, out selection);
            ((PropertyService)ServiceManager.Services.GetService(typeof(PropertyService))).SetProperty("ShowExisingFileHeaderWarningMessage", "False");
            Assert.True((bool)Call(command, null, "TryGetSelection", dte, selection, CodeLanguage.CSharp, null, null, false));
            object file = pro.GetType("DocumentationMaintenance.ActiveCodeDocument").GetField("CurrentProjectFile", All).GetValue(null);
            object context = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ProjectFileContext", true), All, null, new[] { file }, null);
            Call(command, null, "DocumentMember", context, selection, file, CodeLanguage.CSharp, false);
            Assert.Equal(new[] { "//-----------------------------------------------------------------------", "// <copyright file=\"Calc.cs\" company=\"\">", "//     Copyright (c). All rights reserved.", "// </copyright>", "//-----------------------------------------------------------------------", "namespace Demo" }, Saved().Split('\n').Take(6));
        }
    
        // Remove default comments (8230) in its file scope: the maintenance window lists the comment that is the rule's text
        // (a default one), not the one written by hand.
        [Fact]
        public void RemoveDefaultCommentsFindsTheGeneratedCommentOnly()
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), "namespace Demo\n{\n    public class Calc\n    {\n        /// <summary>The total, by hand.</summary>\n        public int Total { get; set; }\n\n" + AddComment + "(int first, int second)\n        {\n            return first + second;\n        }\n    }\n}\n");
            object selection, command = BehindGate(8230, 12, out selection);
            object panel = Collected(command, 8 | 16, "UpdateDocumentationItems");
            object item = ((Infragistics.Win.UltraWinGrid.UltraGrid)Field(panel, "autoGeneratedGrid")).Rows.Cast<Infragistics.Win.UltraWinGrid.UltraGridRow>().Single().ListObject;
            Assert.Equal("Add|The Add method.", Name(item) + "|" + item.GetType().GetProperty("Comment").GetValue(item));
        }

        // The comment toggler's search for its empty-line marker in an editor where each search finds the one match above the
        // caret (at column 5 of line 2, away from the line's start): the search ends once it lands on the same spot again.
        [Fact]
        public void CommentTogglerStopsWhereItsSearchKeepsLanding()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            int line = 5, column = 1;
            var point = new Moq.Mock<EnvDTE.VirtualPoint>();
            point.Setup(p => p.Line).Returns(() => line);
            point.Setup(p => p.DisplayColumn).Returns(() => column);
            var selection = new Moq.Mock<EnvDTE.TextSelection>();
            selection.Setup(s => s.ActivePoint).Returns(point.Object);
            selection.Setup(s => s.FindPattern(Moq.It.IsAny<string>(), Moq.It.IsAny<int>(), ref Moq.It.Ref<EnvDTE.TextRanges>.IsAny)).Returns(() => { line = 2; column = 5; return true; });
            selection.Setup(s => s.CharLeft(Moq.It.IsAny<bool>(), Moq.It.IsAny<int>())).Callback(() => column--);
            selection.Setup(s => s.StartOfLine(Moq.It.IsAny<EnvDTE.vsStartOfLineOptions>(), Moq.It.IsAny<bool>())).Callback(() => column = 1);
            var toggle = System.Threading.Tasks.Task.Run(() => Call(null, "CommentToggler", "ToggleComment", selection.Object, false));
            Assert.True(toggle.Wait(TimeSpan.FromSeconds(30)), "the search for the empty line did not end");
            Assert.Equal("2:4", line + ":" + column);
        }
    
        // Configuration (8193), which has no licence gate, opens the options dialog from the package's command target.
        [Fact]
        public void ConfigurationOpensTheOptionsDialog()
        {
            var target = (IOleCommandTarget)Load(7);
            string shown = null;
            var timer = AnswerModal(form =>
            {
                shown = form?.GetType().Name;
                form?.Close();
            });
            Assert.Equal(0, VisualStudioHost.Invoke(target, Group, 8193));
            timer.Stop();
            Assert.Equal("OptionsDialog", shown);
        }

        // Runs the answer on the next modal form the command shows (on null once a minute has passed without one).
        private static System.Windows.Forms.Timer AnswerModal(Action<System.Windows.Forms.Form> answer)
        {
            DateTime limit = DateTime.Now.AddMinutes(1);
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && f.Modal);
                if (form == null && DateTime.Now < limit) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
            return timer;
        }
    }
}
