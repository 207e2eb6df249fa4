using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: disposes the object.
    /// </summary>
    internal static class ExportPort
    {
        public static void Dispose(IDisposable value)
        {
            value.Dispose();
        }
    }
}
