using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using Moq;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // The spelling smart tagger as the editor's MEF host creates it (SmartTaggerProvider), on a text buffer and view of
        // the file that the test supplies (the editor is WPF), with spell checking on: GetTags over the misspelled comment
        // word (its entry from the program's spell check, its line marker as the editor's layer has it) gives one smart tag
        // on the word, offering the suggestions, then adding the word to the user's or the solution's dictionary; each
        // action moves the caret to the word and does its job.
        [Fact]
        public void SpellingSmartTagActionsRenameTheWordOrAddItToTheDictionaries()
        {
            string file = CheckMisspelled();
            object entry = SpellCheck(file).Single(e => Element(e).Word == "totl");
            string first = ((Word)entry.GetType().GetProperty("Word").GetValue(entry)).GetAlternateSpellings(Element(entry))[0];
            var caret = new List<int>();
            ITextView view = View(File.ReadAllText(file), file, caret);
            object provider = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.SmartTaggerProvider", true), true);
            Type tagType = pro.GetType("DocumentationMaintenance.SpellingSmartTag", true);
            object tagger = provider.GetType().GetMethod("CreateTagger").MakeGenericMethod(tagType).Invoke(provider, new object[] { view, view.TextBuffer });
            int at = Misspelled.IndexOf("totl");
            var word = new SnapshotSpan(view.TextSnapshot, at, 4);

            object service = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.SpellCheckerService", true));
            var kernel = (SourceSpellCheckKernel)service.GetType().GetProperty("SpellKernel", All).GetValue(service);
            List<TalreLio.Spelling.State.IgnoreWord> user = kernel.UserDictionary.ToList(), solution = kernel.SolutionDictionary.ToList();
            var properties = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
            bool spelling = properties.GetProperty("EnableSpellChecking", false);
            IDictionary layers = (IDictionary)Activate(file, entry);
            try
            {
                properties.SetProperty("EnableSpellChecking", bool.TrueString);
                ITagSpan<SmartTag> tagged = ((IEnumerable<ITagSpan<SmartTag>>)Call(tagger, null, "GetTags", new NormalizedSnapshotSpanCollection(word))).Single();
                Assert.Equal(word, tagged.Span);
                List<ISmartTagAction> actions = tagged.Tag.ActionSets.Single().Actions.ToList();
                Assert.Equal(first, actions[0].DisplayText);
                Assert.Equal(new[] { "Rename to...", "Add 'totl' to User Dictionary", "Add 'totl' to Solution Dictionary", "Ignore 'Calc.cs' file", "Ignore '.cs' extension" }, actions.Skip(actions.Count - 5).Select(a => a.DisplayText));

                actions[0].Invoke();
                Assert.Equal("    // Teh " + first + " of two numbers.", Saved().Split('\n')[2]);
                actions[actions.Count - 4].Invoke();
                Assert.Contains("totl", kernel.UserDictionary.Select(w => w.Word));
                Assert.DoesNotContain("totl", kernel.SolutionDictionary.Select(w => w.Word));
                Record.Exception(() => kernel.UserDictionary = user);
                actions[actions.Count - 3].Invoke();
                Assert.Contains("totl", kernel.SolutionDictionary.Select(w => w.Word));
                Assert.DoesNotContain("totl", kernel.UserDictionary.Select(w => w.Word));
                Assert.Equal(new[] { at, at, at }, caret);
            }
            finally
            {
                layers.Remove(file);
                properties.SetProperty("EnableSpellChecking", spelling.ToString());
                // The refresh of the open documents after each change stops at the MachineIdentity gate.
                Record.Exception(() => kernel.UserDictionary = user);
                Record.Exception(() => kernel.SolutionDictionary = solution);
            }
        }

        // The editor's view of the text (the host's, in WPF): its buffer knows its document's file, a tracking span keeps
        // its start, and the caret records where the actions move it.
        private static ITextView View(string text, string file, List<int> caret)
        {
            var buffer = new Mock<ITextBuffer>();
            var snapshot = new Mock<ITextSnapshot>();
            snapshot.Setup(s => s.Length).Returns(text.Length);
            snapshot.Setup(s => s.TextBuffer).Returns(buffer.Object);
            snapshot.Setup(s => s.GetLineFromLineNumber(It.IsAny<int>())).Returns<int>(number =>
            {
                var line = new Mock<ITextSnapshotLine>();
                line.Setup(l => l.Start).Returns(new SnapshotPoint(snapshot.Object, text.Split('\n').Take(number).Sum(l => l.Length + 1)));
                return line.Object;
            });
            snapshot.Setup(s => s.CreateTrackingSpan(It.IsAny<Span>(), It.IsAny<SpanTrackingMode>())).Returns<Span, SpanTrackingMode>((span, mode) =>
            {
                var tracking = new Mock<ITrackingSpan>();
                tracking.Setup(t => t.TextBuffer).Returns(buffer.Object);
                tracking.Setup(t => t.GetStartPoint(It.IsAny<ITextSnapshot>())).Returns<ITextSnapshot>(s => new SnapshotPoint(s, span.Start));
                return tracking.Object;
            });
            var document = new Mock<ITextDocument>();
            document.Setup(d => d.FilePath).Returns(file);
            document.Setup(d => d.TextBuffer).Returns(buffer.Object);
            var properties = new PropertyCollection();
            properties.AddProperty(typeof(ITextDocument), document.Object);
            buffer.Setup(b => b.CurrentSnapshot).Returns(snapshot.Object);
            buffer.Setup(b => b.Properties).Returns(properties);
            var model = new Mock<ITextDataModel>();
            model.Setup(m => m.DocumentBuffer).Returns(buffer.Object);
            var textCaret = new Mock<ITextCaret>();
            textCaret.Setup(c => c.MoveTo(It.IsAny<SnapshotPoint>())).Callback<SnapshotPoint>(p => caret.Add(p.Position));
            var view = new Mock<ITextView>();
            view.Setup(v => v.TextBuffer).Returns(buffer.Object);
            view.Setup(v => v.TextSnapshot).Returns(snapshot.Object);
            view.Setup(v => v.TextDataModel).Returns(model.Object);
            view.Setup(v => v.Caret).Returns(textCaret.Object);
            return view.Object;
        }
    }
}
