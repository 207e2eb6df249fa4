using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: a new, empty list of comments.
    /// </summary>
    internal static class NodeCluster
    {
        public static List<ScriptDirective> Create()
        {
            return new List<ScriptDirective>();
        }
    }
}
