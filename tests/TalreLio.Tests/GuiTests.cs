using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;
using Xunit;

namespace TalreLio.Tests
{
    // The analyser's Windows Forms screens, driven under Xvfb.
    [Collection("ServiceManager")]
    public partial class GuiTests : IDisposable
    {
        private readonly string propertyFile = Path.GetTempFileName();

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            File.Delete(propertyFile);
        }

        private static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private IPropertyService StartProperties()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            ServiceManager.Services.AddService(new PropertyService(propertyFile));
            ServiceManager.Services.InitializeServices();
            return (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
        }

        [Fact]
        public void HyperLabelParsesTheTitleAndLaysOutTheBody()
        {
            using (var form = new Form())
            using (var label = new HyperLabel { UseGdiPlus = true })
            {
                // Laid out on a parent without being shown: its paint handler copies the picture with BitBlt, which Mono lacks.
                form.Controls.Add(label);
                label.Html = "<html><head><title>About &amp; more</title></head><body><table><tr><td>a<td>b</tr></table><b>Version</b> 1<br><a href='exec::open'>open</a></body></html>";
                Assert.Equal("About & more", label.DocumentTitle);
                // Two lines laid out: the text line and the link line below the break.
                Assert.True(label.LastWrittenY > 2 * label.Font.Height, label.LastWrittenY.ToString());
                // A click on the link's line raises HyperlinkClick with the target after "exec::".
                string clicked = null;
                label.HyperlinkClick += (s, e) => clicked = e.HRef;
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Get<PictureBox>(label, "htmlPictureBox"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 6, label.LastWrittenY - 5, 0) });
                Assert.Equal("open", clicked);
            }
        }

        // Numeric entities of any character up to FFFF are decoded, a currency sign and a non-Latin letter among them.
        [Fact]
        public void HyperLabelDecodesNumericEntitiesOfHighCharacters()
        {
            using (var form = new Form())
            using (var label = new HyperLabel { UseGdiPlus = true })
            {
                form.Controls.Add(label);
                label.Html = "<html><head><title>&#65;&#8364;&#20013;</title></head><body>a</body></html>";
                Assert.Equal("A\u20ac\u4e2d", label.DocumentTitle);
            }
        }

        // The body's background image, which the LoadImage handler supplies, is tiled over the label.
        [Fact]
        public void HyperLabelTilesTheBackgroundImageItsHandlerSupplies()
        {
            using (var form = new Form())
            using (var label = new HyperLabel { UseGdiPlus = true, Size = new System.Drawing.Size(100, 100) })
            using (var tile = new System.Drawing.Bitmap(8, 8))
            using (var picture = new System.Drawing.Bitmap(100, 100))
            using (var graphics = System.Drawing.Graphics.FromImage(picture))
            {
                form.Controls.Add(label);
                using (var paint = System.Drawing.Graphics.FromImage(tile)) paint.Clear(System.Drawing.Color.Red);
                label.LoadImage += (s, e) => e.Image = tile;
                label.Html = "<html><body background='tile.png'>a</body></html>";
                object[] arguments = { false, graphics };
                typeof(HyperLabel).GetMethod("RenderContent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(label, arguments);
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), picture.GetPixel(90, 90).ToArgb());
            }
        }

        [Theory]
        [InlineData(OptionType.Profiles, "StatisticsPanel", "StatisticsCheckBox", "SendStatistics", true)]
        [InlineData(OptionType.Profiles, "WarningSettingsPanel", "ShowCorrectionLimitWarningCheckBox", "ShowCorrectionLimitWarning", false)]
        [InlineData(OptionType.Search, "StatisticsPanel", "StatisticsCheckBox", "SendStatistics", true)]
        public void OptionsDialogSavesAChangedOptionToThePropertyService(OptionType optionType, string pageName, string checkBox, string property, bool value)
        {
            // The services the package registers (its command line's console mode, no IDE).
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            new Analysis.ServiceRegistrar(true).Initialize(propertyFile);
            IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            properties.SetProperty("SendStatistics", "False");
            // The StyleCop page opens the SDK core by its file name in the program's folder.
            File.Copy(RemoteLoaderTests.Out("TalreLio.CodeItRight.Sdk.Core.dll"), Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.Core.dll"), true);
            // As the Options command opens it behind the access check (no admin pages, serial valid).
            using (var dialog = new TalreLio.CodeItRight.Gui.Dialogs.OptionsDialog(System.Drawing.SystemIcons.Application, optionType, false, true, new[] { "Default" }))
            {
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    if (!dialog.Visible) return;
                    timer.Stop();
                    var pages = Get<System.Collections.IList>(dialog, "controls").Cast<Control>().ToList();
                    var page = pages.Single(c => c.GetType().Name == pageName);
                    Get<CheckBox>(page, checkBox).Checked = value;
                    Get<Infragistics.Win.Misc.UltraButton>(dialog, "btnOK").PerformClick();
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
            Assert.Equal(value.ToString(), properties.GetProperty(property, (!value).ToString()));
        }

        [Fact]
        public void PerformancePageOpensOnTheStoredMemoryOptimization()
        {
            // The parser stores its optimization by name (OptimizeFor.Memory); the options' Performance page shows it checked alone.
            StartProperties().SetProperty("Optimization", OptimizeFor.Memory.ToString());
            using (var page = (UserControl)Activator.CreateInstance(typeof(T4DropDownEditorForm).Assembly.GetType("Support.PerformanceOptionsControl"), true))
            {
                Assert.True(Get<RadioButton>(page, "memoryUseRadioButton").Checked);
                Assert.False(Get<RadioButton>(page, "performanceRadioButton").Checked);
            }
        }

        [Fact]
        public void T4EditorFormReturnsTheSavedTemplate()
        {
            using (var form = new T4DropDownEditorForm("<#@ template language=\"C#\" #>", "default"))
            {
                form.Show();
                var editor = Get<T4DropDownEditor>(form, "editor");
                Assert.Equal(string.Empty, form.GetContent());
                Get<ActiproSoftware.SyntaxEditor.SyntaxEditor>(editor, "syntaxEditor").Text = "line1\nline2";
                Get<Infragistics.Win.Misc.UltraButton>(editor, "saveBtn").PerformClick();
                Assert.False(form.Visible);
                Assert.Equal("line1" + Environment.NewLine + "line2", form.GetContent());
            }
        }

        [Fact]
        public void T4EditorFormStaysOpenWhileTheTemplateFailsToCompile()
        {
            // Modal, as the StyleCop page opens it; the template names an undeclared value. Validate and OK show its errors
            // (the error box is closed) and leave the editor open; Cancel closes it.
            ServiceManager.Services.AddService(new TalreLio.CodeItRight.Sdk.T4.T4TransformationService());
            using (var form = new T4DropDownEditorForm("<#= Undeclared #>", "default"))
            {
                var editor = Get<T4DropDownEditor>(form, "editor");
                var clicks = new System.Collections.Generic.Queue<string>(new[] { "validateBtn", "saveBtn", "cancelBtn" });
                bool busy = false;
                var answer = new Timer { Interval = 100 };
                answer.Tick += (s, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "T4ErrorMessageBox")?.Close();
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    if (busy || !form.Visible || clicks.Count == 0) return;
                    busy = true;
                    Get<Infragistics.Win.Misc.UltraButton>(editor, clicks.Dequeue()).PerformClick();
                    busy = false;
                };
                answer.Start();
                timer.Start();
                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
                timer.Stop();
                answer.Stop();
                Assert.Empty(clicks);
            }
        }

        [Theory]
        [InlineData(true, false, MemberModifiers.Protected)]
        [InlineData(false, true, MemberModifiers.Internal)]
        public void EncapsulateFieldAppliesTheAccessPickedForAProtectedInternalProperty(bool isProtected, bool isInternal, MemberModifiers expected)
        {
            // The Encapsulate Field dialog's OK on a protected internal property; the flags read the modifiers as the code model's do.
            var property = new Moq.Mock<IVirtualProperty>();
            property.SetupProperty(p => p.Modifiers, MemberModifiers.Protected | MemberModifiers.Internal);
            property.SetupGet(p => p.IsPublic).Returns(() => (property.Object.Modifiers & MemberModifiers.Public) != 0);
            property.SetupGet(p => p.IsPrivate).Returns(() => (property.Object.Modifiers & MemberModifiers.Private) != 0);
            property.SetupGet(p => p.IsProtected).Returns(() => (property.Object.Modifiers & MemberModifiers.Protected) != 0);
            property.SetupGet(p => p.IsInternal).Returns(() => (property.Object.Modifiers & MemberModifiers.Internal) != 0);
            property.SetupGet(p => p.IsProtectedInternal).Returns(() => (property.Object.Modifiers & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal);
            typeof(TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility).GetMethod("ApplyAccessModifier", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { false, false, isProtected, isInternal, false, property.Object });
            Assert.Equal(expected, property.Object.Modifiers);
        }

        [Fact]
        public void RenameDialogRejectsAnInvalidIdentifier()
        {
            var messages = new Moq.Mock<IMessageService>();
            string shown = null;
            messages.Setup(m => m.ShowExclamation(Moq.It.IsAny<IWin32Window>(), Moq.It.IsAny<string>(), Moq.It.IsAny<string>())).Callback<IWin32Window, string, string>((o, text, c) => shown = text);
            ServiceManager.Services.AddService(messages.As<IService>().Object);
            ServiceManager.Services.AddService(new AmbienceAddInService());
            // The field as the parser gives it: class Widget { int count; }
            var projects = new Moq.Mock<IProjectService> { DefaultValue = Moq.DefaultValue.Mock };
            projects.SetupGet(p => p.AspNetSupportedExtensions).Returns(new System.Collections.Hashtable());
            projects.SetupGet(p => p.JavascriptSupportedExtensions).Returns(new System.Collections.Hashtable());
            projects.SetupGet(p => p.TypeScriptSupportedExtensions).Returns(new System.Collections.Hashtable());
            ServiceManager.Services.AddService(projects.As<IService>().Object);
            var parser = new TalreLio.Parser.Services.ParserService();
            ServiceManager.Services.AddService(parser);
            var project = new Moq.Mock<IProject> { DefaultValue = Moq.DefaultValue.Mock };
            project.SetupGet(p => p.Name).Returns("Shop");
            project.SetupGet(p => p.RootNamespace).Returns(string.Empty);
            project.SetupGet(p => p.Language).Returns(ProjectLanguage.CSharp);
            projects.SetupGet(p => p.CurrentOpenSolution.Projects).Returns(new ProjectListDictionary());
            projects.Setup(p => p.CurrentOpenSolution.GetProjectByProjectName("Shop")).Returns(project.Object);
            var file = new Moq.Mock<IProjectFile> { DefaultValue = Moq.DefaultValue.Mock };
            file.SetupGet(f => f.FullName).Returns(Path.Combine(Path.GetTempPath(), "Widget.cs"));
            file.SetupGet(f => f.Key).Returns("Widget.cs");
            file.SetupGet(f => f.Project).Returns(project.Object);
            file.Setup(f => f.GetText(Moq.It.IsAny<System.Text.StringBuilder>())).Callback<System.Text.StringBuilder>(text => text.Clear().Append("namespace Shop { class Widget { int count; } }")); // the file's text replaces the buffer's
            ServiceManager.Services.InitializeServices();
            IField field = ((IClassInterface)parser.ParseFile(file.Object).CompilationUnit.TypesTable[0]).Fields[0];
            // The analyser's rename correction asks through its dialog service (internal to the package).
            object service = Activator.CreateInstance(typeof(RenameForm).Assembly.GetType("Analysis.RenameDialogService"));
            bool? stillOpen = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                RenameForm form = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] as RenameForm : null;
                if (form == null || !form.Visible) return;
                timer.Stop();
                Get<FlatTextBox>(form, "txtNewName").TextBox.Text = "2 items";
                Get<Button>(form, "btnOK").PerformClick();
                stillOpen = form.Visible;
                form.Close();
            };
            timer.Start();
            object[] args = { "count", field, true, "count" };
            bool renamed = (bool)service.GetType().GetMethod("ShowRenameDialog").Invoke(service, args);
            Assert.True(stillOpen);
            Assert.Equal("The name you entered is invalid.", shown);
            Assert.False(renamed);
            Assert.Equal("count", args[3]);
        }
    }
}
