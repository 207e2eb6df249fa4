using System;

namespace App.Analysis
{
    /// <summary>
    /// Carries a string argument that the constructor ignores; applying it records nothing.
    /// </summary>
    public class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
