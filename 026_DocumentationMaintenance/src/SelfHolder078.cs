using System.Collections.Generic;
using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for enumerator.Current.
    /// </summary>
    internal static class SelfHolder078
    {
        public static CodeElement GetCurrent(IEnumerator<CodeElement> enumerator)
        {
            return enumerator.Current;
        }
    }
}
