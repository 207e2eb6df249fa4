namespace TalreLio.Core.Utils
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Short forms of framework calls the core writes as extension methods.
    /// </summary>
    public static class CoreExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string GetFileNameWithoutExtension(this string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// The file the assembly was loaded from, also when the runtime shadow-copied it.
        /// </summary>
        public static string GetAssemblyNeutralBinaryPath(this Assembly assembly)
        {
            return new Uri(assembly.CodeBase).LocalPath;
        }
    }
}
