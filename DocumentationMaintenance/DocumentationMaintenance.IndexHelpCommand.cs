/*
 * Reuses the SpellCheckProjectCommand behaviour, changing nothing but the command id it sets.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace DocumentationMaintenance
{
    internal class IndexHelpCommand : SpellCheckProjectCommand
    {
        public IndexHelpCommand()
        {
            commandId = 8218u;
        }
    }
}
