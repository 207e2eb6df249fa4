using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Gui.Editors;
using Xunit;

namespace TalreLio.Tests
{
    // The documentation side's dialogs, opened as their openers open them and driven under Xvfb.
    [Collection("ServiceManager")]
    public class DocGuiTests : IDisposable
    {
        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // Runs the action on the first open form of type T once the modal loop shows it; the form is closed even if the action throws.
        private static Func<Exception> WhenShown<T>(Action<T> action) where T : Form
        {
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                try { action(form); } catch (Exception ex) { failure = ex; }
                if (form.Visible) form.Close();
            };
            timer.Start();
            return () => failure;
        }

        [Fact]
        public void StringListEditorAddsAWordToTheList()
        {
            IList words = new ArrayList { "beta" };
            var done = WhenShown<StringListEditorDialog>(dialog =>
            {
                var box = Get<StringListEditBox>(dialog, "stringListEditBox");
                Get<TextBox>(box, "c_edtNewItem").Text = "alpha";
                Get<Button>(box, "c_btnAddItem").PerformClick();
                dialog.DialogResult = DialogResult.OK;
            });
            new StringListEditor().EditValue(null, null, words);
            Assert.Null(done());
            Assert.Equal(new[] { "alpha", "beta" }, words.Cast<string>());
        }

        [Fact]
        public void AnalysisProgressCancelRaisesCancelPressed()
        {
            // A host before the themed ones (VS2010): the form keeps system colours.
            TalreLio.Core.Constants.Version = "10.0";
            ServiceManager.Services.AddService(new StatusBarService());
            ServiceManager.Services.InitializeServices();
            using (var form = new AnalysisProgressForm(SystemIcons.Application))
            {
                bool? cancelled = null;
                form.CancelPressed += (s, e) => cancelled = e.Cancel;
                form.EnableCancel = true;
                form.Show();
                Get<Button>(form, "CancelBtn").PerformClick();
                Assert.True(cancelled);
            }
        }
    }
}
