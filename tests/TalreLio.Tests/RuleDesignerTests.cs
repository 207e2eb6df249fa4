using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The rule designer's screens, opened as the program opens them and driven under Xvfb.
    [Collection("ServiceManager")]
    public class RuleDesignerTests : IDisposable
    {
        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // The package's services with the rule assemblies in the program's Rules folder and the default profile current.
        private static IProfileService Start()
        {
            string rules = Path.Combine(FileUtilityService.InstalledAppPath, "Rules");
            Directory.CreateDirectory(rules);
            foreach (string dll in Directory.GetFiles(RemoteLoaderTests.Out(string.Empty), "TalreLio.CodeItRight.Rules.*.dll"))
                File.Copy(dll, Path.Combine(rules, Path.GetFileName(dll)), true);
            new Analysis.ServiceRegistrar(true).Initialize(null);
            var profiles = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            profiles.SetCurrentProfile(0);
            return profiles;
        }

        // Runs the action on the first shown modal form of type T; the form is closed after it.
        private static Func<Exception> WhenShown<T>(Action<T> action) where T : Form
        {
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (form == null) return;
                timer.Stop();
                try { action(form); } catch (Exception ex) { failure = ex; }
                form.Close();
            };
            timer.Start();
            return () => failure;
        }

        // The editor as its command (ProfilesEditorCommand) opens it.
        private static void OpenEditor(Action<ProfilesEditorForm> action)
        {
            var done = WhenShown(action);
            new Analysis.ProfilesEditorCommand().ProcessMessage(IntPtr.Zero, IntPtr.Zero);
            Assert.Null(done());
        }

        [Fact]
        public void EditorShowsTheRulesOfTheCurrentProfile()
        {
            IProfileService profiles = Start();
            var expected = profiles.GetProfileRuleInstances(profiles.CurrentProfile.DisplayName).Cast<IRule>().Select(r => r.Name).Distinct().OrderBy(n => n).ToList();
            List<string> shown = null;
            OpenEditor(form =>
            {
                // Rule nodes under their category nodes (a rule of several categories stands under each).
                TreeView tree = Get<TalreLio.CodeItRight.Gui.FlatTreeView>(form, "profileTree").TreeView;
                shown = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).Select(n => n.Text).Distinct().OrderBy(n => n).ToList();
            });
            Assert.NotEmpty(expected);
            Assert.Equal(expected, shown);
        }
    }
}
