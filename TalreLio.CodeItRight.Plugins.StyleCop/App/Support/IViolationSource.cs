/*
 * Declares an enabled flag, a violation query for one source file, settings file and project
 * folder, and Execute.
 */
using System.Collections.Generic;
using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;

namespace App.Support
{
    internal interface IViolationSource
    {
        bool IsEnabled { get; }

        IEnumerable<ViolationEventArgsAdapter> GetViolations(string sourceFile, string settingsFile, string projectFolder);

        void Execute();
    }
}
