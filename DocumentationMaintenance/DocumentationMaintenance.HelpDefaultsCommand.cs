/*
 * Subclass of DocumentThisCommand that only marks its feature flags enabled and assigns its own
 * command id.
 */
namespace DocumentationMaintenance
{
    using Microsoft.VisualStudio.OLE.Interop;
    using System;
    using System.Runtime.CompilerServices;

    internal class HelpDefaultsCommand : DocumentThisCommand
    {
        public HelpDefaultsCommand()
        {
            Flags = FeatureFlags.Enabled;
            commandId = 0x2003;
        }
    }
}
