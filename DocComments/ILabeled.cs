/*
 * Declares an internal contract for objects that return a string label and can be refreshed.
 */
namespace DocComments {
    using Microsoft.VisualStudio.Shell.Interop;

    internal interface ILabeled {

        [System.Runtime.CompilerServices.SpecialName]
        string GetLabel();

        void Refresh();
    }
}
