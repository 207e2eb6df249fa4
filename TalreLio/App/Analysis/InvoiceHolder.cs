using System.Reflection;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class InvoiceHolder
    {
        internal static AssemblyName Invoke(Assembly assembly)
        {
            return assembly.GetName();
        }

        internal static AssemblyName Call(Assembly assembly)
        {
            return assembly.GetName();
        }
    }
}
