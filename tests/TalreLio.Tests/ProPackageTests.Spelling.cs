using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Moq;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        private const string Misspelled = "namespace Demo\n{\n    // Teh totl of two numbers.\n    public class Calc\n    {\n    }\n}\n";

        // Spell Check (8212) behind its licence gate: the spelling worker checks the active file; its
        // words are published to the adornment manager (the stand-in has no text views, so no line markers)
        // on another thread, which tells the manager's listeners once all are in.
        private List<object> SpellCheck(string file, TalreLio.CodeObjectModel.Reflection.RegionCollection regions = null)
        {
            object manager = Call(null, "SpellingAdornmentManager", "Instance");
            var pending = (IDictionary)manager.GetType().GetProperty("PendingWords", All).GetValue(manager);
            pending.Remove(file);
            var published = new System.Threading.ManualResetEvent(false);
            EventHandler told = (s, e) => published.Set();
            EventInfo changed = manager.GetType().GetEvent("AdornmentsChanged", All);
            object[] listener = { Delegate.CreateDelegate(changed.EventHandlerType, told.Target, told.Method) };
            changed.GetAddMethod(true).Invoke(manager, listener);
            try
            {
                Call(Activator.CreateInstance(pro.GetType("DocumentationMaintenance.SpellingWorker", true), All, null, regions == null ? new object[] { file } : new object[] { file, regions }, null), null, "RunSafely");
                PackageCommandTests.Until(() => published.WaitOne(0), "the spelling worker did not publish its words");
            }
            finally
            {
                changed.GetRemoveMethod(true).Invoke(manager, listener);
            }
            return pending.Contains(file) ? ((IEnumerable)pending[file]).Cast<object>().ToList() : new List<object>();
        }

        private static WordElement Element(object entry)
        {
            return (WordElement)entry.GetType().GetProperty("WordElement").GetValue(entry);
        }

        private string CheckMisspelled()
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), Misspelled);
            Load(3);
            return (string)Call(Command(8212), null, "GetCurrentDocumentFullFileName");
        }

        // The editor's spelling layer of the file with the word's entry active (as hovering the word makes
        // it), its line marker spanning the word: the WPF text view it is built on has no stand-in.
        private object Activate(string file, object entry)
        {
            TalreLio.Spelling.TextSpan span = ((SourceElement)Element(entry)).OnSpan;
            var marker = new Mock<IVsTextLineMarker>();
            marker.Setup(m => m.GetCurrentSpan(It.IsAny<Microsoft.VisualStudio.TextManager.Interop.TextSpan[]>())).Callback<Microsoft.VisualStudio.TextManager.Interop.TextSpan[]>(s => s[0] = new Microsoft.VisualStudio.TextManager.Interop.TextSpan { iStartLine = (int)span.Start.Line, iStartIndex = (int)span.Start.Column, iEndLine = (int)span.End.Line, iEndIndex = (int)span.End.Column }).Returns(0);
            entry.GetType().GetProperty("TextMarker").SetValue(entry, marker.Object);
            object layer = FormatterServices.GetUninitializedObject(pro.GetType("DocumentationMaintenance.SpellingFileAdornment", true));
            Call(layer, null, "SetActiveEntry", entry);
            object manager = Call(null, "SpellingAdornmentManager", "Instance");
            var layers = (IDictionary)manager.GetType().GetProperty("FileAdornments", All).GetValue(manager);
            layers[file] = layer;
            return layers;
        }

        // Spell check of the current file (8212): the comment's misspelled word (and the unknown
        // identifier, as the code checks names too) get entries, and the report window lists them.
        [Fact]
        public void SpellCheckMarksTheMisspelledWordsAndReportsThem()
        {
            string file = CheckMisspelled();
            Assert.Contains("totl", SpellCheck(file).Select(e => Element(e).Word));
            // The package's FindToolWindow needs WPF, which Mono lacks: the window is made as it would make it.
            object window = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.SpellingReportWindow"), true);
            var list = (ListView)Call(window.GetType().GetProperty("Window").GetValue(window), null, "GetErrorListView");
            ListViewItem item = list.Items.Cast<ListViewItem>().First();
            Assert.Equal("totl|3|    // Teh totl of two numbers.", ((WordElement)Call(item, null, "Element")).Word + "|" + item.Text + "|" + item.SubItems[1].Text);
        }

        // A worker given an empty region list checks the whole file, as with no list: its words get entries too.
        [Fact]
        public void SpellCheckWithAnEmptyRegionListMarksTheWholeFile()
        {
            string file = CheckMisspelled();
            Assert.Contains("totl", SpellCheck(file, new TalreLio.CodeObjectModel.Reflection.RegionCollection()).Select(e => Element(e).Word));
        }

        // The spelling options page shown a second time (the options dialog activates it on each visit): a change of one
        // option tells the dialog once.
        [Fact]
        public void SpellingOptionsPageTellsEachChangeOnceWhenShownAgain()
        {
            Load(7);
            using (var page = (Control)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.SpellCheckOptionsPanel", true), true))
            {
                int told = 0;
                page.GetType().GetEvent("ContentChanged").AddEventHandler(page, new EventHandler((s, e) => told++));
                Call(page, null, "Activate");
                Call(page, null, "Activate");
                var box = (CheckBox)Field(page, "ignoreUrlsCheckBox");
                box.Checked = !box.Checked;
                Assert.Equal(1, told);
            }
        }

        // The file list of the spelling excludes: a file inserted into the empty list, then at the front of the full list
        // (five files), keeps every file in order.
        [Fact]
        public void ExcludedFileListInsertKeepsEveryFile()
        {
            pro = Assembly.LoadFrom(RemoteLoaderTests.Out("DocumentationMaintenance.dll"));
            var files = (IList)Activator.CreateInstance(pro.GetType("TalreLio.GhostDoc.Gui.Dialogs.FileCollection", true));
            files.Insert(0, "a.cs");
            foreach (string name in new[] { "b.cs", "c.cs", "d.cs", "e.cs" }) files.Add(name);
            files.Insert(0, "z.cs");
            Assert.Equal("z.cs a.cs b.cs c.cs d.cs e.cs", string.Join(" ", files.Cast<object>().Select(f => f.GetType().GetProperty("FileName").GetValue(f))));
        }

        // Correct spelling (10245, the first suggestion), which has no licence gate, from its ID in the
        // package's Exec: the word under the active entry is replaced in the document.
        [Fact]
        public void CorrectSpellingReplacesTheWordWithTheFirstSuggestion()
        {
            string file = CheckMisspelled();
            object entry = SpellCheck(file).Single(e => Element(e).Word == "totl");
            string first = ((Word)entry.GetType().GetProperty("Word").GetValue(entry)).GetAlternateSpellings(Element(entry))[0];
            IDictionary layers = (IDictionary)Activate(file, entry);
            try
            {
                Assert.Equal(0, VisualStudioHost.Invoke((IOleCommandTarget)package, Group, 10245));
            }
            finally
            {
                layers.Remove(file);
            }
            Assert.Equal("    // Teh " + first + " of two numbers.", Saved().Split('\n')[2]);
        }

        // Add to user dictionary (10241), no licence gate either: the word goes into user.dic and the
        // next check no longer reports it.
        [Fact]
        public void AddToUserDictionaryStopsReportingTheWord()
        {
            string file = CheckMisspelled();
            object entry = SpellCheck(file).Single(e => Element(e).Word == "totl");
            object service = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.SpellCheckerService", true));
            var kernel = (SourceSpellCheckKernel)service.GetType().GetProperty("SpellKernel", All).GetValue(service);
            List<TalreLio.Spelling.State.IgnoreWord> before = kernel.UserDictionary.ToList();
            IDictionary layers = (IDictionary)Activate(file, entry);
            try
            {
                Assert.Equal(0, VisualStudioHost.Invoke((IOleCommandTarget)package, Group, 10241));
                string userDic = Path.Combine(Path.GetDirectoryName(TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName), "user.dic");
                Assert.Contains("totl", File.ReadAllLines(userDic));
                Assert.DoesNotContain("totl", SpellCheck(file).Select(e => Element(e).Word));
            }
            finally
            {
                layers.Remove(file);
                // The refresh of the open documents after the change stops at the MachineIdentity gate.
                Record.Exception(() => kernel.UserDictionary = before);
            }
        }

        // The spell checker's options page lays itself out at its font: the designed positions (for a 6 x 13 font) are scaled
        // by the font it is shown with, so the fields' column starts at 210 scaled by the font's width.
        [Fact]
        public void SpellCheckerOptionsPageScalesItsLayoutToItsFont()
        {
            Load(7);
            using (var page = (ContainerControl)Activator.CreateInstance(pro.GetType("DocumentationMaintenance.SpellCheckerOptionsPanel", true), true))
            {
                Assert.Equal((int)Math.Round(210 * page.CurrentAutoScaleDimensions.Width / 6F), ((Control)Field(page, "maxErrorsPerDocumentNumericUpDown")).Left);
            }
        }
    }
}
