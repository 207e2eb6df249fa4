/*
 * Supplies C# completion contexts for documents parsed into T4ParseData by mapping the caret back
 * to an offset in the original text. CreateContext first checks that the caret can be mapped, then
 * passes the same mapping to a TranslatingContextFactory to build the context.
 */
namespace DocumentationMaintenance;

internal class CSharpCompletionContextProvider : global::ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpCompletionProvider
{
    public CSharpCompletionContextProvider() : base()
    {
    }

    protected override global::ActiproSoftware.Text.Languages.DotNet.IDotNetContext CreateContext(global::ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView view)
    {
        if (view == null) {
            throw new global::System.ArgumentNullException("view");
        }
        // The as cast yields null both when the document has no parse data yet and when it holds
        // another type.
        global::DocumentationMaintenance.T4ParseData language = view.SyntaxEditor.Document.ParseData as global::DocumentationMaintenance.T4ParseData;
        if (language != null)
        {
            // A null result means the caret lies outside any mappable region, so no context is
            // built.
            global::ActiproSoftware.Text.TextSnapshotOffset? originalOffset = language.TranslateToOriginalOffset(view.Selection.EndSnapshotOffset);
            if (originalOffset.HasValue) {
                // The factory gets the untranslated caret offset together with the translation
                // method.
                return new global::DocumentationMaintenance.TranslatingContextFactory(new global::System.Func<global::ActiproSoftware.Text.TextSnapshotOffset, global::ActiproSoftware.Text.TextSnapshotOffset?>(language.TranslateToOriginalOffset)).CreateContext(view.Selection.EndSnapshotOffset, global::ActiproSoftware.Text.Languages.DotNet.DotNetContextKind.SelfAndSiblings);
            }
        }
        // Null when the parse data is not T4ParseData or the caret cannot be mapped.
        return null;
    }
}
