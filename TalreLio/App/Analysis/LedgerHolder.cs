using System.Reflection;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class LedgerHolder
    {
        internal static Assembly Call()
        {
            return Assembly.GetExecutingAssembly();
        }

        internal static Assembly Invoke()
        {
            return Assembly.GetExecutingAssembly();
        }
    }
}
