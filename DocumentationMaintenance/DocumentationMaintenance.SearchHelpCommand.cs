/*
 * Reuses the CheckSolutionFilesCommand behaviour unchanged and only sets its own command id in the
 * constructor.
 */
namespace DocumentationMaintenance
{
    using Microsoft.VisualStudio.OLE.Interop;
    using System.Runtime.CompilerServices;

    internal class SearchHelpCommand : CheckSolutionFilesCommand
    {
        public SearchHelpCommand()
        {
            commandId = 8219u;
        }
    }
}
