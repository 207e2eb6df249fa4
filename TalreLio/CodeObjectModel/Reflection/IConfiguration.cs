using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// One build configuration of a project.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// Gets the name of this <see cref="IConfiguration"/>.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the target platform (e.g. Any CPU, x86, x64, etc.).
        /// </summary>
        string PlatformName { get; }

        /// <summary>
        /// Gets the specified output path.
        /// </summary>
        string OutputPath { get; }

        /// <summary>
        /// Gets the preprocessor define constants (used with <c>#if .. #endif</c>).
        /// </summary>
        Hashtable DefineConstants { get; }
    }
}
