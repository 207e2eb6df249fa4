using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Thrown when a script (TypeScript) element finds no default rule to document it with.
    /// </summary>
    internal class ScriptCodeException : Exception
    {
        public ScriptCodeException(string message)
            : base(message)
        {
        }
    }
}
