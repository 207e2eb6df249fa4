using System;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.TextChanged += handler.
    /// </summary>
    internal static class EditorTextChangedSubscriber
    {
        public static void Add(SyntaxEditor editor, EventHandler<EditorSnapshotChangedEventArgs> handler)
        {
            editor.TextChanged += handler;
        }
    }
}
