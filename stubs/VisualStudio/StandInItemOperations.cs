// Stand-in for Visual Studio's item operations (EnvDTE.ItemOperations, supplied by the IDE): a file opened in
// the stand-in editor, its window returned. Only the members the packages call; the rest throw.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInItemOperations : ItemOperations
    {
        private readonly StandInDte dte;

        internal StandInItemOperations(StandInDte dte)
        {
            this.dte = dte;
        }

        /// <summary>Opens the file (or activates it when already open) in the view asked for; the stand-in has one, the text view.</summary>
        public Window OpenFile(string FileName, string ViewKind)
        {
            return dte.Documents.Open(FileName, "Text", false).ActiveWindow;
        }

        // The interface's other members are not called by the packages.
        DTE ItemOperations.DTE { get { throw new NotSupportedException(); } }
        DTE ItemOperations.Parent { get { throw new NotSupportedException(); } }
        vsPromptResult ItemOperations.PromptToSave { get { throw new NotSupportedException(); } }
        Window ItemOperations.NewFile(string Item, string Name, string ViewKind) { throw new NotSupportedException(); }
        bool ItemOperations.IsFileOpen(string FileName, string ViewKind) { throw new NotSupportedException(); }
        ProjectItem ItemOperations.AddExistingItem(string FileName) { throw new NotSupportedException(); }
        ProjectItem ItemOperations.AddNewItem(string Item, string Name) { throw new NotSupportedException(); }
        Window ItemOperations.Navigate(string URL, vsNavigateOptions Options) { throw new NotSupportedException(); }
    }
}
