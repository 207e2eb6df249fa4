using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Win32Exception(errorCode).
    /// </summary>
    internal static class OptionGroup68
    {
        public static Win32Exception CreateInnerException(int errorCode)
        {
            return new Win32Exception(errorCode);
        }
    }
}
