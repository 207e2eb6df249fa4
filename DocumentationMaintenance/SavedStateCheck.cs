using System;
using System.Collections;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.CheckSavedState: whether the state holds a value under the name.
    /// </summary>
    internal static class SavedStateCheck
    {
        public static readonly Func<UpdateInstaller, IDictionary, string, bool> HasValue = (installer, savedState, name) =>
            savedState != null && savedState.Contains(name) && !string.IsNullOrEmpty(savedState[name] as string);
    }
}
