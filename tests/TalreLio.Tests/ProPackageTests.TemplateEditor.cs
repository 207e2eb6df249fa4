using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
using TalreLio.GhostDoc;
using Xunit;
using SyntaxEditor = ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // The configuration's rules page (RulesConfigurationPage) opens a rule's template in the template editor as the
        // user does (the rule tree's Edit): the editor's document is in the project's T4 language, with its classification
        // types and services (its tagger provider gives its classifying token tagger); the rule's shipped template parses
        // without error, and a block never closed gets T4Parser's error at the start of its code.
        [Fact]
        public void RuleTemplateEditorOpensInTheT4Language()
        {
            Load(7);
            object file = package.GetType().GetProperty("RuleConfigurationFile").GetValue(package);
            var page = (Control)System.Activator.CreateInstance(pro.GetType("DocumentationMaintenance.RulesConfigurationPage", true), true);
            page.GetType().GetProperty("Configuration").SetValue(page, file.GetType().GetProperty("Configuration").GetValue(file));
            string language = null, shippedErrors = null, unclosedErrors = null;
            string[] services = null;
            object tagger = null;
            using (var host = new Form())
            {
                host.Controls.Add(page);
                host.Show();
                Call(page, null, "Activate");
                object ruleTree = Field(page, "ruleTree");
                var tree = (TreeView)Field(ruleTree, "c_tvwRules");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Tag is Rule);
                var timer = AnswerModal(form =>
                {
                    var editor = (SyntaxEditor)Field(form, "Editor");
                    ISyntaxLanguage t4 = editor.Document.Language;
                    language = t4.GetType().Name;
                    services = t4.GetServices<object>().Select(s => s.GetType().Name).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
                    object provider = t4.GetServices<object>().First(s => s.GetType().Name == "ClassifyingTaggerProvider");
                    tagger = provider.GetType().GetMethod("GetTagger").MakeGenericMethod(typeof(ActiproSoftware.Text.Tagging.ITokenTag)).Invoke(provider, new object[] { editor.Document });
                    shippedErrors = Errors(editor);
                    editor.Text = "<#@ template language=\"C#\" #>\nHello <#= Name #>\n<# int count = 1;\n";
                    unclosedErrors = Errors(editor);
                    form.Close();
                });
                ((Button)Field(ruleTree, "cmdBtnEdit")).PerformClick();
                timer.Stop();
            }

            Assert.Equal("T4SyntaxLanguage", language);
            Assert.Equal(new[] { "CSharpCompletionContextProvider", "CSharpProjectAssembly", "ClassifyingTaggerProvider", "CodeDocumentTaggerProvider`1", "DynamicLexer", "ParameterInfoContextProvider", "QuickInfoContextProvider", "SquiggleTagQuickInfoProvider", "T4Parser", "XmlDocCompletionProvider" }, services);
            Assert.Equal("ClassifyingTokenTagger", tagger.GetType().Name);
            Assert.NotNull(AmbientHighlightingStyleRegistry.Instance.GetClassificationType("Keyword"));
            Assert.NotNull(AmbientHighlightingStyleRegistry.Instance.GetClassificationType("TransitionDelimiter"));
            Assert.Equal(string.Empty, shippedErrors);
            Assert.Equal("2:2 The block is not closed: '#>' expected.", unclosedErrors);
        }

        // The errors of the editor's parse data (T4ParseData), each as "line:character description".
        private static string Errors(SyntaxEditor editor)
        {
            object parseData = editor.Document.ParseData;
            var errors = (IEnumerable<IParseError>)parseData.GetType().GetProperty("Errors").GetValue(parseData);
            return string.Join("\n", errors.Select(e => e.PositionRange.StartPosition.Line + ":" + e.PositionRange.StartPosition.Character + " " + e.Description));
        }
    }
}
