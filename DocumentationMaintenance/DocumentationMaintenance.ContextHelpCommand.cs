/*
 * Reuses the SpellCheckCommand behaviour unchanged and only assigns a different command id.
 */
namespace DocumentationMaintenance
{
    using Microsoft.VisualStudio.OLE.Interop;
    using System.Runtime.CompilerServices;

    internal class ContextHelpCommand : SpellCheckCommand
    {
        public ContextHelpCommand()
        {
            commandId = 0x201c;
        }
    }
}
